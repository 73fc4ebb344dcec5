/*
 * Checks that CSalFile turns an in-memory model into ".head N" outline lines in a fixed order:
 * includes, constants, enums, variables, external and internal functions, and classes. Each test
 * builds a model, saves it through SaveLines to a unique temp file, and compares the lines read
 * back. AssertRun checks that an expected run of lines appears together. As the expected lines
 * show, a heading carries "+" when children follow it and "-" when it has none. The dynalib test
 * changes the process-wide COMSPEC and PATH and puts both back in its finally block.
 */
using System;
using System.IO;
using System.Linq;
using SalCDK;
using Xunit;

// CSalFile's dynalib flag is static: tests that save must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SalCDK.Tests
{
    public class CSalFileTests
    {
        /// <summary>
        /// The "N" Guid format gives 32 hex digits with no hyphens, so parallel or repeated runs
        /// never share a file.
        /// </summary>
        private static string[] SaveLines(CSalFile file)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".apl");
            // The finally block deletes the file even when Save or the read throws, so a Save
            // exception still reaches the caller. File.Delete does not throw when Save never
            // created the file.
            try
            {
                file.Save(path);
                return File.ReadAllLines(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Asserts that the lines of run stand one after the other in lines.</summary>
        private static void AssertRun(string[] lines, params string[] run)
        {
            // IndexOf finds only the first occurrence of the run's first line, so that line must
            // be unique in the output. If the run passes the end of lines, Take returns fewer
            // lines and the Equal check fails.
            int start = Array.IndexOf(lines, run[0]);
            Assert.True(start >= 0, "missing: " + run[0]);
            Assert.Equal(run, lines.Skip(start).Take(run.Length).ToArray());
        }

        private static CSalFile FileWith(CSalFunction func)
        {
            CSalFile file = new CSalFile();
            file.AddFunction(func);
            return file;
        }

        [Fact]
        public void SaveWritesTheSectionsInOrder()
        {
            CSalFile file = new CSalFile();
            file.AddDocumentation("Order entry helpers");
            file.AddFileInclude("qckttip.apl");
            file.AddFileInclude("vt.apl");
            file.AssemblySymbolFile = "orders.dll";

            string[] lines = SaveLines(file);

            // The documentation text replaces the template text on the line right under the
            // description heading.
            AssertRun(lines, ".head 0 +  Application Description: Unify SQLWindows", "Order entry helpers",
                ".head 1 -  Outline Version - 4.0.37");
            AssertRun(lines, ".head 1 +  Libraries", ".head 2 -  File Include: qckttip.apl",
                ".head 2 -  File Include: vt.apl", ".head 1 +  Global Declarations");
            Assert.Contains(".head 2 -  Assembly Symbol File: orders.dll", lines);
            string[] sections =
            {
                ".head 0 +  Application Description: Unify SQLWindows", ".head 1 +  Design-time Settings",
                ".head 1 +  Libraries", ".head 1 +  Global Declarations", ".head 2 +  Window Defaults",
                ".head 2 +  Formats", ".head 2 -  External Functions", ".head 2 +  Constants",
                ".head 3 +  Enumerations", ".head 2 -  Resources", ".head 2 -  Variables",
                ".head 2 -  Internal Functions", ".head 2 -  Named Menus", ".head 2 -  Class Definitions",
                ".head 2 +  Default Classes", ".head 2 -  Application Actions"
            };
            // Holds each heading's position; -1 means missing. If any heading is out of place,
            // sorting changes the array and the equality fails.
            int[] at = sections.Select(s => Array.IndexOf(lines, s)).ToArray();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
            // Application Actions must close the file with nothing written after it.
            Assert.Equal(".head 2 -  Application Actions", lines.Last());
        }

        [Fact]
        public void EmptyFileKeepsTheTemplateTextAndNoLibraries()
        {
            string[] lines = SaveLines(new CSalFile());

            // lines[1] is the line right under the description heading, where an empty model keeps
            // the template text.
            Assert.Equal("Standard Application Template", lines[1]);
            // With no includes, Libraries takes "-" and Global Declarations follows straight after
            // it.
            AssertRun(lines, ".head 1 -  Libraries", ".head 1 +  Global Declarations");
            Assert.DoesNotContain(lines, l => l.Contains("Assembly Symbol File"));
        }

        [Fact]
        public void ConstantsStandUnderUser()
        {
            CSalFile file = new CSalFile();
            // A Number constant is written bare, while a String constant is written inside double
            // quotes.
            file.AddConstant(new CSalConstant("MAX_ROWS", "250", SalDataType.Number));
            file.AddConstant(new CSalConstant("APP_TITLE", "Orders", SalDataType.String));

            AssertRun(SaveLines(file), ".head 3 -  User", ".head 4 -  Number: MAX_ROWS = 250",
                ".head 4 -  String: APP_TITLE = \"Orders\"");
        }

        [Fact]
        public void EnumerationWritesAttributesThenItems()
        {
            CSalEnum direction = new CSalEnum("eDirection");
            direction.AddItem("North");
            direction.AddItem("South", 7);
            CSalFile file = new CSalFile();
            file.AddEnum(direction);

            string[] lines = SaveLines(file);

            // The following asserts check the lines at fixed offsets from the enum heading.
            int at = Array.IndexOf(lines, ".head 4 +  Enum: eDirection");
            Assert.Equal(".head 3 +  Enumerations", lines[at - 1]);
            Assert.Equal(".head 5 +  Attributes", lines[at + 1]);
            // The GUID is lowercase hex in braced 8-4-4-4-12 groups. It differs on every save, so
            // only its shape is checked.
            Assert.Matches(@"^\.head 6 -  GUID: \{[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}\}$", lines[at + 2]);
            // An item added without a value has no "=" part, and South shows its value as "= 7".
            // The Help String line keeps its trailing space. Resources follows directly after the
            // last item.
            Assert.Equal(new[]
            {
                ".head 6 -  Help String: ", ".head 6 -  Help Context: 0",
                ".head 5 -  Item: North", ".head 5 -  Item: South = 7", ".head 2 -  Resources"
            }, lines.Skip(at + 3).Take(5).ToArray());
        }

        [Fact]
        public void GlobalVariablesWriteArraysAndFunctionalVarClass()
        {
            CSalFile file = new CSalFile();
            // An array given an index range of 12 writes "[ 12 ]", and one with no range (nIds)
            // writes "[ * ]".
            CSalVariable names = new CSalVariable("sNames", SalDataType.String, false, string.Empty, true);
            names.SetIndexRange(12);
            file.AddVariable(names);
            file.AddVariable(new CSalVariable("nIds", SalDataType.Number, false, string.Empty, true));
            // For a FunctionalVar the class name goes on its own "Class:" child line, one level
            // deeper.
            file.AddVariable(new CSalVariable("oOrder", SalDataType.FunctionalVar, false, "fcOrder"));

            AssertRun(SaveLines(file), ".head 2 -  Variables", ".head 3 -  String: sNames[ 12 ]",
                ".head 3 -  Number: nIds[ * ]", ".head 3 -  FunctionalVar: oOrder", ".head 4 -  Class: fcOrder",
                ".head 2 -  Internal Functions");
        }

        [Fact]
        public void ExternalLibraryWritesItsFunctions()
        {
            // Only the return variable's type is written; "Number: " keeps a trailing space with
            // no name.
            CSalExternalFunction func =
                new CSalExternalFunction("GetWindowTextA", new CSalVariable("nLen", SalDataType.Number, false));
            func.AddParameter(new CSalVariable("hWnd", SalDataType.WindowHandle, false));
            // The third constructor argument true yields "Receive" before the type. The
            // WindowHandle type is spelled "Window Handle".
            func.AddParameter(new CSalVariable("sText", SalDataType.String, true));
            CSalExternalLibrary library = new CSalExternalLibrary("USER32.DLL");
            library.AddFunction(func);
            CSalFile file = new CSalFile();
            file.AddExternalLibrary(library);

            AssertRun(SaveLines(file), ".head 2 -  External Functions", ".head 3 +  Library name: USER32.DLL",
                ".head 4 +  ThreadSafe: No", ".head 4 +  Function: GetWindowTextA", ".head 5 -  Description:",
                ".head 5 +  Returns", ".head 6 -  Number: ", ".head 5 +  Parameters",
                ".head 6 -  Window Handle: hWnd", ".head 6 -  Receive String: sText", ".head 2 +  Constants");
        }

        [Fact]
        public void InternalFunctionWritesItsParts()
        {
            // The description is written after two spaces on the heading line itself.
            CSalFunction func = new CSalFunction("CountOrders", new CSalVariable("nCount", SalDataType.Number, false));
            func.AddDescription("Counts the open orders");
            func.AddParameter(new CSalVariable("sCustomer", SalDataType.String, false));
            func.AddParameter(new CSalVariable("nTotal", SalDataType.Number, true));
            func.AddParameter(new CSalVariable("oOrder", SalDataType.FunctionalVar, true, "fcOrder"));
            func.AddLocalVariable(new CSalVariable("nIndex", SalDataType.Number, false));
            // This duplicate name with another type is expected to be dropped: only "Number:
            // nIndex" appears under Local variables.
            func.AddLocalVariable(new CSalVariable("nIndex", SalDataType.String, false));
            // An indent level k is written at head 5+k. A line takes "+" when the next line is
            // deeper, so "While" gets "+" and "Return" gets "-".
            func.AddLine("Set nTotal = 0", 0);
            func.AddLine("While nIndex < 10", 0);
            func.AddLine("If nIndex > 2", 1);
            func.AddLine("Set nTotal = nTotal + 1", 2);
            func.AddLine("Set nIndex = nIndex + 1", 1);
            func.AddLine("Return nTotal", 0);

            AssertRun(SaveLines(FileWith(func)), ".head 2 +  Internal Functions", ".head 3 +  Function: CountOrders",
                ".head 4 -  Description:  Counts the open orders", ".head 4 +  Returns", ".head 5 -  Number: ",
                ".head 4 +  Parameters", ".head 5 -  String: sCustomer", ".head 5 -  Receive Number: nTotal",
                ".head 5 -  FunctionalVar: oOrder", ".head 6 -  Class: fcOrder", ".head 4 -  Static Variables",
                ".head 4 +  Local variables", ".head 5 -  Number: nIndex", ".head 4 +  Actions",
                ".head 5 -  Set nTotal = 0", ".head 5 +  While nIndex < 10", ".head 6 +  If nIndex > 2",
                ".head 7 -  Set nTotal = nTotal + 1", ".head 6 -  Set nIndex = nIndex + 1",
                ".head 5 -  Return nTotal", ".head 2 -  Named Menus");
        }

        [Fact]
        public void FunctionWithoutPartsAndFunctionalVarReturn()
        {
            // With no description, parameters, variables or actions, every part heading is still
            // written, with "-".
            CSalFunction func =
                new CSalFunction("NewOrder", new CSalVariable("oOrder", SalDataType.FunctionalVar, false, "fcOrder"));

            AssertRun(SaveLines(FileWith(func)), ".head 3 +  Function: NewOrder", ".head 4 -  Description:",
                ".head 4 +  Returns", ".head 5 -  FunctionalVar: ", ".head 6 -  Class: fcOrder",
                ".head 4 -  Parameters", ".head 4 -  Static Variables", ".head 4 -  Local variables",
                ".head 4 -  Actions", ".head 2 -  Named Menus");
        }

        [Theory]
        [InlineData(' ')]
        [InlineData(',')]
        public void LongActionLineIsBrokenOntoContinuationLines(char separator)
        {
            // Builds 80 names, sPart0 to sPart79 (10×6 + 70×7 = 550 chars). With 79 separators,
            // "Call SalStrCat(" and ")", the line is 645 chars, more than three 201-char pieces
            // can hold.
            string line = "Call SalStrCat(" + string.Join(separator.ToString(),
                Enumerable.Range(0, 80).Select(i => "sPart" + i)) + ")";
            // A null return type is allowed and gives a Returns heading with no child.
            CSalFunction func = new CSalFunction("Build", null);
            func.AddLine(line, 0);

            string[] lines = SaveLines(FileWith(func));

            int at = Array.IndexOf(lines, ".head 4 +  Actions") + 1;
            int end = Array.IndexOf(lines, ".head 2 -  Named Menus");
            // Takes every line between the Actions heading and Named Menus, meaning the first
            // piece plus its continuation lines.
            string[] parts = lines.Skip(at).Take(end - at).ToArray();
            Assert.StartsWith(".head 5 -  Call SalStrCat(sPart0", parts[0]);
            Assert.True(parts.Length > 2);
            // Continuation lines carry no ".head" prefix of their own.
            Assert.All(parts.Skip(1), p => Assert.False(p.StartsWith(".head")));
            Assert.All(parts.Skip(1), p => Assert.InRange(p.Length, 1, 201));
            // ".head 5 -  " is 11 chars, so the first piece may have up to 212.
            Assert.InRange(parts[0].Length, 1, ".head 5 -  ".Length + 201);
            // Joining the pieces with nothing between them gives back the exact line. The break
            // neither drops nor adds characters, separators included.
            Assert.Equal(line, string.Concat(parts).Substring(".head 5 -  ".Length));
        }

        [Fact]
        public void FunctionalClassWritesItsParts()
        {
            // The class test checks the whole functional-class layout in one run.
            CSalClass order = new CSalClass("fcOrder");
            order.AddDescription("An order");
            order.AddDerivedFrom("fcRecord");
            order.AddDerivedFrom("fcPrintable");
            // Local variables of a class are written under Instance Variables, while Class
            // Variables stays empty with "-".
            order.AddLocalVariable(new CSalVariable("nNumber", SalDataType.Number, false));
            CSalFunction getNumber = new CSalFunction("GetNumber", null);
            getNumber.AddLine("Return nNumber", 0);
            // A member function is written two levels deeper than a global one (head 5 rather than
            // head 3).
            order.AddFunction(getNumber);
            CSalFile file = new CSalFile();
            file.AddClass(order);

            AssertRun(SaveLines(file), ".head 2 +  Class Definitions", ".head 3 +  Functional Class: fcOrder",
                ".head 4 -  Description:  An order", ".head 4 +  Derived From", ".head 5 -  Class: fcRecord",
                ".head 5 -  Class: fcPrintable", ".head 4 -  Class Variables", ".head 4 +  Instance Variables",
                ".head 5 -  Number: nNumber", ".head 4 +  Functions", ".head 5 +  Function: GetNumber",
                ".head 6 -  Description:", ".head 6 -  Returns", ".head 6 -  Parameters",
                ".head 6 -  Static Variables", ".head 6 -  Local variables", ".head 6 +  Actions",
                ".head 7 -  Return nNumber", ".head 2 +  Default Classes");
        }

        [Fact]
        public void SaveErrorsAreCSalExceptions()
        {
            // The Guid folder is never created, so the write fails with an IOException subtype.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "app.apl");
            // Save wraps that failure in a CSalException naming CSalFile.Save and keeps the
            // IOException as InnerException.
            CSalException e = Assert.Throws<CSalException>(() => new CSalFile().Save(missing));
            Assert.Equal("Error writing to file.", e.Message);
            Assert.Equal("CSalFile", e.SourceClass);
            Assert.Equal("Save", e.SourceFcn);
            Assert.IsAssignableFrom<IOException>(e.InnerException);

            // A part's own CSalException reaches the caller as it is.
            CSalClass broken = new CSalClass("fcBroken");
            // A null function makes the class's own save throw.
            broken.AddFunction(null);
            CSalFile file = new CSalFile();
            file.AddClass(broken);
            e = Assert.Throws<CSalException>(() => SaveLines(file));
            // The class's exception is not wrapped again, so its message and source still name
            // CSalClass.
            Assert.Equal("Error writing class fcBroken to .apl file.", e.Message);
            Assert.Equal("CSalClass", e.SourceClass);
            Assert.Equal("Save", e.SourceFcn);
        }

        [Fact]
        public void SaveAsDynalibExportsGlobalFunctionsAndCompiles()
        {
            // The stubs folder is reached four levels up from the test's output folder.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "stubs"));
            // Both variables are process-wide, so their values are kept here for the finally block
            // to restore.
            string comspec = Environment.GetEnvironmentVariable("COMSPEC");
            string path = Environment.GetEnvironmentVariable("PATH");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The space in the file name checks that paths containing spaces survive the compile
            // step.
            string apl = Path.Combine(folder, "my app.apl");
            Directory.CreateDirectory(folder);
            try
            {
                Environment.SetEnvironmentVariable("COMSPEC", "/bin/sh");
                // Putting stubs first on PATH means its commands are found before any others with
                // the same names.
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
                CSalClass order = new CSalClass("fcOrder");
                order.AddFunction(new CSalFunction("GetNumber", null));
                CSalFile file = FileWith(new CSalFunction("CountOrders", null));
                file.AddClass(order);

                file.Save(apl, true);

                string[] lines = File.ReadAllLines(apl);
                // Only the global function gets the "! __exported" marker. The class's GetNumber
                // stays unmarked, as the next assert shows.
                Assert.Equal(new[] { ".head 3 +  Function: CountOrders   ! __exported" },
                    lines.Where(l => l.Contains("__exported")).ToArray());
                Assert.Contains(".head 5 +  Function: GetNumber", lines);
                // The .apd file sits beside the .apl with the same base name and is expected to
                // list CountOrders alone.
                Assert.Equal(new[] { "CountOrders" }, File.ReadAllLines(Path.Combine(folder, "my app.apd")));

                // A later save without the flag must drop the marker, so the flag does not carry
                // over between saves.
                file.Save(apl);
                Assert.DoesNotContain(File.ReadAllLines(apl), l => l.Contains("__exported"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("COMSPEC", comspec);
                Environment.SetEnvironmentVariable("PATH", path);
                // The recursive delete removes both the .apl and the .apd.
                Directory.Delete(folder, true);
            }
        }
    }
}
