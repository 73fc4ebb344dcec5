/*
 * Gathers everything that goes into one generated outline file and writes it out as .apl text,
 * optionally compiling it afterward. The contents are global functions, classes, external
 * libraries, enums, constants, global variables, file includes and a documentation text. Callers
 * fill the lists through the Add methods and then call Save. Save opens a single StreamWriter and
 * calls one private section writer per outline section in a fixed order. Some sections are fixed
 * boilerplate; others hand each collected object the writer and a nesting level so it can save
 * itself. When a dynalib is requested, the finished file is passed to an external compiler through
 * a command shell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace SalCDK
{
    public class CSalFile
    {
        /// <summary>
        /// Process name searched for among running processes when building the compile command,
        /// compared case-insensitively. It is also used as the bare command when no such process is
        /// running.
        /// </summary>
        const string CUR_TD_EXE = "CBI61";

        #region Private variables

        /// <summary>
        /// Each of these lists keeps insertion order, which is the order items are written. None is
        /// checked for duplicates.
        /// </summary>
        private List<CSalFunction> globalFunctions = new List<CSalFunction>();
        private List<CSalClass> myClasses = new List<CSalClass>();
        private List<CSalExternalLibrary> myExternalLibraries = new List<CSalExternalLibrary>();
        private List<CSalEnum> myEnums = new List<CSalEnum>();
        private List<CSalConstant> mConstants = new List<CSalConstant>();
        private List<CSalVariable> mGlobalVars = new List<CSalVariable>();
        /// <summary>
        /// Stays null until the first AddFileInclude call. SaveLibraries treats null as "no
        /// includes" and writes an empty Libraries heading.
        /// </summary>
        private List<string> m_fileIncludes = null;
        /// <summary>
        /// Replaced, not appended, by AddDocumentation. An empty value makes SaveAppDescription
        /// write the default template line instead.
        /// </summary>
        private string m_documentation = string.Empty;

        #endregion

        #region Private file level fields

        /// <summary>
        /// Holds the writer opened by the current Save. The enum, external library and class
        /// section writers hand this field, rather than their parameter, to nested Save calls;
        /// during a Save the two are the same writer.
        /// </summary>
        private StreamWriter myWriter;
        /// <summary>
        /// Static, so it is shared by all CSalFile instances. Each Save overwrites it, and
        /// SaveAsDynalib reports the mode of the most recent Save on any instance.
        /// </summary>
        private static Boolean m_saveAsDynalib = false;

        #endregion

        #region AssemblySymbolFile

        private string assemblySymbolFile;
        /// <summary>
        /// Optional. It is written as a design-time setting only when it is neither null nor empty.
        /// </summary>
        public string AssemblySymbolFile
        {
            get { return assemblySymbolFile; }
            set { assemblySymbolFile = value; }
        }
        #endregion

        /// <summary>
        /// Indicates if we are saving a dynalib. Used on the class to determine if we need a wrapper class
        ///  or strip out the public
        /// </summary>
        /// <returns></returns>
        internal static Boolean SaveAsDynalib()
        {
            return m_saveAsDynalib;
        }

        public void AddFunction(CSalFunction salfunc)
        {
            globalFunctions.Add(salfunc);
        }

        public void AddClass(CSalClass salClass)
        {
            myClasses.Add(salClass);
        }

        public void AddExternalLibrary(CSalExternalLibrary salLibrary)
        {
            myExternalLibraries.Add(salLibrary);
        }

        public void AddEnum(CSalEnum salEnum)
        {
            myEnums.Add(salEnum);
        }

        public void AddConstant(CSalConstant constant)
        {
            mConstants.Add(constant);
        }

        public void AddVariable(CSalVariable variable)
        {
            mGlobalVars.Add(variable);
        }

        /// <summary>
        /// Duplicate names are kept, and each one becomes its own File Include line, in call order.
        /// </summary>
        public void AddFileInclude(string fileName)
        {
            if (m_fileIncludes == null)
            {
                m_fileIncludes = new List<string>();
            }

            m_fileIncludes.Add(fileName);
        }

        public void AddDocumentation(string doc)
        {
            // A later call replaces an earlier text. The text is written verbatim as the line
            // after the description heading, so any line breaks inside it go into the file as they
            // are.
            m_documentation = doc;
        }

        public void Save(string strPath)
        {
            // Writes the file without compiling it.
            Save(strPath, false);
        }
        public void Save(string strPath, bool saveAsDynalib)
        {
            try
            {
                // Set before anything is written, so SaveAsDynalib reports this call's mode while
                // the sections below are saved.
                m_saveAsDynalib = saveAsDynalib;

                // Passing false replaces any existing file at strPath instead of appending to it.
                myWriter = new StreamWriter(strPath, false);

                // The call order is the section order of the outline file. Reordering these calls
                // moves sections in the output.
                SaveAppDescription(myWriter);
                SaveDesignTimeSettings(myWriter);
                SaveLibraries(myWriter);
                // Global Declarations is a level-1 heading, and every section written after it
                // uses level 2 or deeper, so they all nest beneath it.
                myWriter.WriteLine(".head 1 +  Global Declarations");
                SaveWindowDefaults(myWriter);
                SaveFormats(myWriter);
                SaveExternalLibraryDefinitions(myWriter);
                SaveConstants(myWriter);
                // Must stay directly after SaveConstants: its level-3 Enumerations heading lands
                // under the level-2 Constants heading written just before.
                SaveEnumDefinitions(myWriter);
                SaveResources(myWriter);
                SaveVariables(myWriter);
                SaveInternalFunctions(myWriter);
                SaveNamedMenus(myWriter);
                SaveClassDefinitions(myWriter);
                SaveDefaultClasses(myWriter);
                SaveApplicationActions(myWriter);

                // Closing flushes all buffered text to disk before the compiler is started on the
                // file.
                myWriter.Close();
                
                if (saveAsDynalib)
                {
                    // Compiling runs only after a successful write. If any section throws, control
                    // jumps to the catch and no compile is attempted.
                    CompileDynalib(strPath);
                }
            }
            catch (Exception e)
            {
                // A CSalException from a section writer keeps its own message and source tags.
                // Anything else is wrapped with a generic file-writing message, including errors
                // from sections with no handler of their own (constants, resources, variables).
                if (e is CSalException)
                    throw e;
                else
                {
                    CSalException sale = new CSalException(e, "Error writing to file.");

                    sale.SourceClass = "CSalFile";
                    sale.SourceFcn = "Save";

                    throw sale;
                }
            }
        }

        private void CompileDynalib(string strAplPath)
        {
            try
            {
                // The check is a substring test, so any path containing ".apl" passes, not only
                // one ending in it.
                if (strAplPath.Contains(".apl"))
                {
                    // Path is quoted so that spaces and shell characters are taken literally.
                    strAplPath = "\"" + strAplPath + "\"";

                    Process p = new Process();
                    // Starts the command interpreter named by the COMSPEC environment variable,
                    // with no window and all three standard streams redirected. The commands below
                    // are then typed into its standard input.
                    p.StartInfo.FileName = Environment.GetEnvironmentVariable("COMSPEC");
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.ErrorDialog = false;
                    p.Start();
                    // Switches off command echo in the shell before the compile command is sent.
                    p.StandardInput.WriteLine("echo off");

                    string strEXEpath = GetEXEpath();
                    // Builds the compile command from the executable path, -m and the quoted file
                    // path. For example, with no matching process running it is CBI61 -m "C:\My
                    // Apps\a.apl".
                    p.StandardInput.WriteLine(strEXEpath + " -m " + strAplPath);
                    // The shell gets one second and is then told to exit. If it has not exited by
                    // the check below, it is killed. The redirected output and error streams are
                    // never read, so the compile result is not checked here.
                    Thread.Sleep(1000);
                    p.StandardInput.WriteLine("exit");
                    if (!p.HasExited) p.Kill();
                }
                else
                {
                    // File must have a .apl extension to compile as a dynalib.
                    MessageBox.Show("To save as Dynalib, the file must have an .apl extension.");
                }
            }
            catch (Exception e)
            {
                // Any failure while starting or driving the shell is wrapped here. That includes a
                // CSalException from GetEXEpath, which is wrapped a second time under this
                // method's message.
                CSalException sale = new CSalException(e, "Error compiling .apl file as a Dynalib.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "CompileDynalib";

                throw sale;
            }
        }

        private string GetEXEpath()
        {
            try
            {
                Process[] allProcesses = Process.GetProcesses();
                // Takes the first running process whose name equals CUR_TD_EXE, ignoring case. If
                // several match, which one comes first depends on the order GetProcesses returns.
                Process tdProcess = allProcesses.FirstOrDefault(proc => proc.ProcessName.ToLower() == CUR_TD_EXE.ToLower());

                if (tdProcess != null)
                {
                    // The full path of the matching process's executable, so the compile uses the
                    // same executable that is already running.
                    string strEXEpath = tdProcess.MainModule.FileName;

                    // Path to open file may have spaces, need to add escape quotes.
                    if (strEXEpath.Contains(" "))
                    {
                        // A path like C:\Program Files\App\cbi61.exe becomes "C:\Program
                        // Files\App\cbi61.exe", so the shell does not split it at the space.
                        strEXEpath = "\"" + strEXEpath + "\"";
                    }

                    return strEXEpath;
                }
                else
                {
                    return CUR_TD_EXE; // Is in environment path.
                }
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error getting path to Team Developer.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "GetEXEpath";

                throw sale;
            }
        }

        private void SaveAppDescription(StreamWriter writer)
        {
            try
            {
                // The description heading is level 0. The outline version line below is level 1
                // and comes before any other section.
                writer.WriteLine(".head 0 +  Application Description: Unify SQLWindows");
                // An empty documentation string falls back to a fixed template line; otherwise the
                // stored text is written as given.
                if (m_documentation == string.Empty)
                    writer.WriteLine("Standard Application Template");
                else
                    writer.WriteLine(m_documentation);
                writer.WriteLine(".head 1 -  Outline Version - 4.0.37");
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing application Description to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveAppDescription";

                throw sale;
            }
        }

        private void SaveDesignTimeSettings(StreamWriter writer)
        {
            try
            {
                // Writes fixed editor layout settings. The .data blocks are hex rows written
                // verbatim and are not built from any field of this class.
                writer.WriteLine(".head 1 +  Design-time Settings");
                writer.WriteLine(".data VIEWINFO");
                writer.WriteLine("0000: 6F00000001000000 FFFF01000D004347 5458566965775374 6174650400010000");
                writer.WriteLine("0020: 0000000000A50000 002C000000020000 0003000000FFFFFF FFFFFFFFFFFCFFFF");
                writer.WriteLine("0040: FFE2FFFFFFFFFFFF FF000000007C0200 004D010000010000 0001000000010000");
                writer.WriteLine("0060: 00FFFEFF0F410070 0070006C00690063 006100740069006F 006E004900740065");
                writer.WriteLine("0080: 006D0000000000");
                writer.WriteLine(".enddata");
                writer.WriteLine(".head 2 -  Outline Window State: Normal");
                writer.WriteLine(".head 2 +  Outline Window Location and Size");
                writer.WriteLine(".data VIEWINFO");
                writer.WriteLine("0000: 6600040003002D00 0000000000000000 0000B71E5D0E0500 1D00FFFF4D61696E");
                writer.WriteLine("0020: 0000000000000000 0000000000000000 0000003B00010000 00000000000000E9");
                writer.WriteLine("0040: 1E800A00008600FF FF496E7465726E61 6C2046756E637469 6F6E730000000000");
                writer.WriteLine("0060: 0000000000000000 0000000000003200 0100000000000000 0000E91E800A0000");
                writer.WriteLine("0080: DF00FFFF56617269 61626C6573000000 0000000000000000 0000000000000000");
                writer.WriteLine("00A0: 3000010000000000 00000000F51E100D 0000F400FFFF436C 6173736573000000");
                writer.WriteLine("00C0: 0000000000000000 0000000000000000");
                writer.WriteLine(".enddata");
                writer.WriteLine(".data VIEWSIZE");
                writer.WriteLine("0000: D000");
                writer.WriteLine(".enddata");
                // Window positions and sizes are written as inch values with an escaped double
                // quote after each number.
                writer.WriteLine(".head 3 -  Left: 0.0\"");
                writer.WriteLine(".head 3 -  Top: 0.0\"");
                writer.WriteLine(".head 3 -  Width:  8.013\"");
                writer.WriteLine(".head 3 -  Height: 4.969\"");
                writer.WriteLine(".head 2 +  Options Box Location");
                writer.WriteLine(".data VIEWINFO");
                writer.WriteLine("0000: D4180909B80B1A00");
                writer.WriteLine(".enddata");
                writer.WriteLine(".data VIEWSIZE");
                writer.WriteLine("0000: 0800");
                writer.WriteLine(".enddata");
                writer.WriteLine(".head 3 -  Visible? Yes");
                writer.WriteLine(".head 3 -  Left: 4.15\"");
                writer.WriteLine(".head 3 -  Top: 1.885\"");
                writer.WriteLine(".head 3 -  Width:  3.8\"");
                writer.WriteLine(".head 3 -  Height: 2.073\"");
                writer.WriteLine(".head 2 +  Class Editor Location");
                writer.WriteLine(".head 3 -  Visible? No");
                writer.WriteLine(".head 3 -  Left: 0.575\"");
                writer.WriteLine(".head 3 -  Top: 0.094\"");
                writer.WriteLine(".head 3 -  Width:  5.063\"");
                writer.WriteLine(".head 3 -  Height: 2.719\"");
                writer.WriteLine(".head 2 +  Tool Palette Location");
                writer.WriteLine(".head 3 -  Visible? No");
                writer.WriteLine(".head 3 -  Left: 6.388\"");
                writer.WriteLine(".head 3 -  Top: 0.729\"");
                writer.WriteLine(".head 2 -  Fully Qualified External References? Yes");
                writer.WriteLine(".head 2 -  Reject Multiple Window Instances? No");
                writer.WriteLine(".head 2 -  Enable Runtime Checks Of External References? Yes");
                writer.WriteLine(".head 2 -  Use Release 4.0 Scope Rules? No");
                writer.WriteLine(".head 2 -  Edit Fields Read Only On Disable? No");
                // The Assembly Symbol File line appears only when AssemblySymbolFile is set;
                // otherwise the setting is left out entirely.
                if (!string.IsNullOrEmpty(AssemblySymbolFile))
                {
                    writer.WriteLine(".head 2 -  Assembly Symbol File: " + AssemblySymbolFile);
                }
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing Design-Time Settings section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveDesignTimeSettings";

                throw sale;
            }
        }
        private void SaveLibraries(StreamWriter writer)
        {
            try
            {
                // With at least one include, writes a "+" heading followed by one level-2 File
                // Include line per name. With none, writes a bare "-" heading.
                if (m_fileIncludes != null)
                {
                    writer.WriteLine(".head 1 +  Libraries");
                    foreach (string name in m_fileIncludes)
                    {
                        writer.WriteLine(".head 2 -  File Include: " + name);
                    }
                }
                else
                {
                    writer.WriteLine(".head 1 -  Libraries");
                }
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing Libraries section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveLibraries";

                throw sale;
            }
        }
        private void SaveWindowDefaults(StreamWriter writer)
        {
            try
            {
                // Fixed default styling for each window and control type, at levels 2 to 4 under
                // Global Declarations. Nothing here depends on the collected items.
                writer.WriteLine(".head 2 +  Window Defaults");
                writer.WriteLine(".head 3 +  Tool Bar");
                writer.WriteLine(".head 4 -  Display Style? Etched");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Form Window");
                writer.WriteLine(".head 4 -  Display Style? Etched");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Dialog Box");
                writer.WriteLine(".head 4 -  Display Style? Etched");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Top Level Table Window");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Data Field");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Multiline Field");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Spin Field");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Background Text");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Pushbutton");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 3 +  Radio Button");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Check Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Option Button");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 3 +  Group Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Child Table Window");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  List Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Combo Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Line");
                writer.WriteLine(".head 4 -  Line Color: Use Parent");
                writer.WriteLine(".head 3 +  Frame");
                writer.WriteLine(".head 4 -  Border Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Picture");
                writer.WriteLine(".head 4 -  Border Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Date Time Picker");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Child Grid Window");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing WindowDefaults section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveWindowDefaults";

                throw sale;
            }
        }
        private void SaveFormats(StreamWriter writer)
        {
            try
            {
                // Number and date/time display formats, written verbatim. The control characters
                // inside the number strings are part of the stored format text and are written as
                // they are.
                writer.WriteLine(".head 2 +  Formats");
                writer.WriteLine(".head 3 -  Number: \u000f0\u0010'%'");
                writer.WriteLine(".head 3 -  Number: \u000f#0\u0010");
                writer.WriteLine(".head 3 -  Number: \u000f#\u0001##0\u000200\u0010");
                writer.WriteLine(".head 3 -  Number: \u0003\u000f#\u0001##0\u000200\u0010;" + "'($'\u000f#\u0001##0\u000200\u0010')'");
                writer.WriteLine(".head 3 -  Date/Time: hh:mm:ss AMPM");
                writer.WriteLine(".head 3 -  Date/Time: M/d/yy");
                writer.WriteLine(".head 3 -  Date/Time: MM-dd-yy");
                writer.WriteLine(".head 3 -  Date/Time: dd-MMM-yyyy");
                writer.WriteLine(".head 3 -  Date/Time: MMM d, yyyy");
                writer.WriteLine(".head 3 -  Date/Time: MMM d, yyyy hh:mm AMPM");
                writer.WriteLine(".head 3 -  Date/Time: MMMM d, yyyy hh:mm AMPM");
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing Formats section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveFormats";

                throw sale;
            }
        }
        private void SaveConstants(StreamWriter writer)
        {
            // Writes a fixed header and .data blocks, then the System and User subheadings. Each
            // constant's Save receives level 3. There is no handler here, so a failure reaches
            // Save, and anything other than a CSalException gets the generic file-writing message.
            writer.WriteLine(".head 2 +  Constants");
            writer.WriteLine(".data CCDATA");
            writer.WriteLine("0000: 3000000000000000 0000000000000000 00000000");
            writer.WriteLine(".enddata");
            writer.WriteLine(".data CCSIZE");
            writer.WriteLine("0000: 1400");
            writer.WriteLine(".enddata");
            writer.WriteLine(".head 3 -  System");
            writer.WriteLine(".head 3 -  User");
            foreach (CSalConstant constant in mConstants)
            {
                constant.Save(writer, 3);
            }
        }
        private void SaveResources(StreamWriter writer)
        {
            // Always an empty "-" heading with nothing beneath it.
            writer.WriteLine(".head 2 -  Resources");
        }
        private void SaveVariables(StreamWriter writer)
        {
            // The Variables heading is written with "-" even when variables follow. Each
            // variable's Save receives level 2, in insertion order, and failures go straight up to
            // Save.
            writer.WriteLine(".head 2 -  Variables");
            foreach (CSalVariable variable in mGlobalVars)
            {
                variable.Save(writer, 2);
            }
        }
        private void SaveInternalFunctions(StreamWriter writer)
        {
            try
            {
                // Uses "+" when functions follow and "-" when there are none. Each function's Save
                // receives level 3 and true, whereas external library functions receive false.
                if (globalFunctions.Count > 0)
                {
                    writer.WriteLine(".head 2 +  Internal Functions");
                    foreach (CSalFunction func in globalFunctions)
                    {
                        func.Save(writer, 3, true);
                    }
                }
                else
                {
                    writer.WriteLine(".head 2 -  Internal Functions");
                }
            }
            catch (Exception e)
            {
                // Every exception is wrapped here, including a CSalException from a function's
                // Save. The enum, library and class sections instead pass those through unchanged.
                CSalException sale = new CSalException(e, "Error writing Internal Functions section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveInternalFunctions";

                throw sale;
            }
        }
        private void SaveNamedMenus(StreamWriter writer)
        {
            try
            {
                // Named Menus is always written as an empty heading.
                writer.WriteLine(".head 2 -  Named Menus");
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing Named Menus section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveNamedMenus";

                throw sale;
            }
        }
        private void SaveEnumDefinitions(StreamWriter writer)
        {
            try
            {
                // For each enum, the trace is Enumerations at 3, then through CSalEnum.Save the
                // enum line at 4, Attributes at 5, GUID and help lines at 6, and items at 5. The
                // same "+" heading line is written whether or not enums exist.
                if (myEnums.Count > 0)
                {
                    writer.WriteLine(".head 3 +  Enumerations");
                    foreach (CSalEnum myEnum in myEnums)
                    {
                        myEnum.Save(myWriter, 3);
                    }
                }
                else
                {
                    writer.WriteLine(".head 3 +  Enumerations");
                }
            }
            catch (Exception e)
            {
                if (e is CSalException)
                    throw e;
                else
                {
                    CSalException sale = new CSalException(e, "Error writing Enum Definitions section to .apl file.");

                    sale.SourceClass = "CSalFile";
                    sale.SourceFcn = "SaveEnumDefinitions";

                    throw sale;
                }
            }
        }
        private void SaveExternalLibraryDefinitions(StreamWriter writer)
        {
            try
            {
                // Each library's Save receives level 2, which puts its Library name line at 3 and
                // its ThreadSafe line and functions at 4, under the External Functions heading.
                if (myExternalLibraries.Count > 0)
                {
                    writer.WriteLine(".head 2 -  External Functions");
                    foreach (CSalExternalLibrary myLibrary in myExternalLibraries)
                    {
                        myLibrary.Save(myWriter, 2);
                    }
                }
                else
                {
                    writer.WriteLine(".head 2 -  External Functions");
                }
            }
            catch (Exception e)
            {
                if (e is CSalException)
                    throw e;
                else
                {
                    CSalException sale = new CSalException(e, "Error writing External Library Definitions section to .apl file.");

                    sale.SourceClass = "CSalFile";
                    sale.SourceFcn = "SaveExternalLibraryDefinitions";

                    throw sale;
                }
            }
        }

        private void SaveClassDefinitions(StreamWriter writer)
        {
            try
            {
                // Uses "+" and then each class's Save at level 3 when classes exist, and a bare
                // "-" heading otherwise. Classes are written in the order they were added.
                if (myClasses.Count > 0)
                {
                    writer.WriteLine(".head 2 +  Class Definitions");

                    foreach (CSalClass myClass in myClasses)
                    {
                        myClass.Save(myWriter, 3);
                    }
                }
                else
                {
                    writer.WriteLine(".head 2 -  Class Definitions");
                }
            }
            catch (Exception e)
            {
                // Passes a CSalException from a class's Save through unchanged, so the caller sees
                // the class-level message and source tags rather than this section's.
                if (e is CSalException)
                    throw e;
                else
                {
                    CSalException sale = new CSalException(e, "Error writing Class Definitions section to .apl file.");

                    sale.SourceClass = "CSalFile";
                    sale.SourceFcn = "SaveClassDefinitions";

                    throw sale;
                }
            }
        }

        private void SaveDefaultClasses(StreamWriter writer)
        {
            try
            {
                // A fixed list of window types with their default class. Only MDI Window and Quest
                // Child Window name a class; every other entry is left blank after the colon.
                writer.WriteLine(".head 2 +  Default Classes");
                writer.WriteLine(".head 3 -  MDI Window: cBaseMDI");
                writer.WriteLine(".head 3 -  Form Window:");
                writer.WriteLine(".head 3 -  Dialog Box:");
                writer.WriteLine(".head 3 -  Table Window:");
                writer.WriteLine(".head 3 -  Quest Window:");
                writer.WriteLine(".head 3 -  Data Field:");
                writer.WriteLine(".head 3 -  Spin Field:");
                writer.WriteLine(".head 3 -  Multiline Field:");
                writer.WriteLine(".head 3 -  Pushbutton:");
                writer.WriteLine(".head 3 -  Radio Button:");
                writer.WriteLine(".head 3 -  Option Button:");
                writer.WriteLine(".head 3 -  Child Grid:");
                writer.WriteLine(".head 3 -  Check Box:");
                writer.WriteLine(".head 3 -  Child Table:");
                writer.WriteLine(".head 3 -  Quest Child Window: cQuickDatabase");
                writer.WriteLine(".head 3 -  List Box:");
                writer.WriteLine(".head 3 -  Combo Box:");
                writer.WriteLine(".head 3 -  Picture:");
                writer.WriteLine(".head 3 -  Vertical Scroll Bar:");
                writer.WriteLine(".head 3 -  Horizontal Scroll Bar:");
                writer.WriteLine(".head 3 -  Column:");
                writer.WriteLine(".head 3 -  Background Text:");
                writer.WriteLine(".head 3 -  Group Box:");
                writer.WriteLine(".head 3 -  Line:");
                writer.WriteLine(".head 3 -  Frame:");
                writer.WriteLine(".head 3 -  Custom Control:");
                writer.WriteLine(".head 3 -  ActiveX:");
                writer.WriteLine(".head 3 -  Date Picker:");
                writer.WriteLine(".head 3 -  Date Time Picker:");
                writer.WriteLine(".head 3 -  Tab Bar:");
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing Default Classes section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveDefaultClasses";

                throw sale;
            }
        }
        private void SaveApplicationActions(StreamWriter writer)
        {
            try
            {
                // The last section written. Save closes the writer right after this, so nothing
                // follows it in the file.
                writer.WriteLine(".head 2 -  Application Actions");
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error writing Application Actions section to .apl file.");

                sale.SourceClass = "CSalFile";
                sale.SourceFcn = "SaveApplicationActions";

                throw sale;
            }
        }
    }
}
