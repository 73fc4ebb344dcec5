using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SalCDK
{
    /// <summary>
    /// This class is a functional function w/ parameters and code
    /// </summary>
    public class CSalFunction
    {
        /// <summary>
        /// Lines longer than this are split by BreakupLineOfCode when they are added.
        /// </summary>
        private const int MAX_LINE_LENGTH = 200;

        private string m_funcName;
        private List<CSalVariable> m_params = new List<CSalVariable>();
        /// <summary>
        /// Kept in insertion order. Each line's IndentLevel is relative to the Actions header.
        /// </summary>
        private List<LineOfCode> m_lines = new List<LineOfCode>();
        private CSalVariable m_returnValue;
        private List<CSalVariable> m_localVars;
        private string m_funcDescription = String.Empty;

        /// <summary>
        /// CSalFunction class ctor
        /// pre:    Valid return property
        /// post:   This function will be readied for saving
        /// </summary>
        /// <param name="returnValue">CSalVariable representing a return type</param>
        public CSalFunction(string funcName, CSalVariable returnValue)
        {
            m_funcName = funcName;
            m_returnValue = returnValue;
        }

        /// <summary>
        /// Add parameter to the function
        /// pre:    Valid variable object
        /// post:   The variable objcet has been added to this function
        /// </summary>
        /// <param name="param">CSalVariable to add</param>
        public void AddParameter(CSalVariable param)
        {
            try
            {
                m_params.Add(param);
            }
            catch (Exception exp)
            {
                CSalException exe =
                    new CSalException(exp, "Error adding parameter to list for function " + m_funcName + ".");
                exe.SourceClass = "CSalFunction";
                exe.SourceFcn = "AddParameter";
                throw exe;
            }
        }

        /// <summary>
        /// Add a line of Sal code
        /// pre:    Valid string of Sal code and valid indentation level
        /// post:   New LineOfCode object has been added to this function's list of LinesOfCode
        /// </summary>
        /// <param name="pLineOfCode">Sal code to add</param>
        /// <param name="pLevel">Indentation level</param>
        public void AddLine(string pLineOfCode, int pLevel)
        {
            try
            {
                // Only lines over 200 characters are split. The split text keeps its newlines, so
                // when saved, every piece after the first is written without its own .head prefix.
                if (pLineOfCode.Length > MAX_LINE_LENGTH)
                {
                    BreakupLineOfCode(ref pLineOfCode);
                }
                LineOfCode line = new LineOfCode(pLineOfCode, pLevel);
                m_lines.Add(line);
            }
            catch (Exception exp)
            {
                // A CSalException from BreakupLineOfCode is rethrown as is so its own context is
                // kept.
                if (exp is CSalException)
                    throw exp;
                else
                {
                    CSalException exe =
                        new CSalException(exp, "Error adding line of code to list for function " + m_funcName + ".");
                    exe.SourceClass = "CSalFunction";
                    exe.SourceFcn = "AddLine";
                    throw exe;
                }
            }
        }

        /// <summary>
        /// Add variable to the list of local variables
        /// pre:    Valid CSalVariable
        /// post:   If the given variable is not already in the list, this variable has been added to the function's list of local variables
        /// </summary>
        /// <param name="var"></param>
        public void AddLocalVariable(CSalVariable var)
        {
            try
            {
                if (m_localVars == null)
                {
                    m_localVars = new List<CSalVariable>();
                }

                // Variables must be unique in a block
                foreach (CSalVariable v in m_localVars)
                {
                    // The name comparison is ordinal and case-sensitive. A second variable with
                    // the same name is dropped silently, and the first one's type is kept.
                    if (v.GetName() == var.GetName())
                        return;
                }

                m_localVars.Add(var);
            }
            catch (Exception exp)
            {
                CSalException exe =
                    new CSalException(exp, "Error adding local variable to list for function " + m_funcName + ".");
                exe.SourceClass = "CSalFunction";
                exe.SourceFcn = "AddLocalVariable";
                throw exe;
            }
        }

        /// <summary>
        /// Add description to the function
        /// pre:  Valid string
        /// post: The class will have the given description
        /// </summary>
        /// <param name="description">string to be added as the description</param>
        public void AddDescription(string description)
        {
            m_funcDescription = description;
        }

        /// <summary>
        /// Save function to output file
        /// pre:   Valid output writer and level
        /// post:  This function and related members will be written to file
        /// </summary>
        /// <param name="writer">Output writer</param>
        /// <param name="level">Indentation level</param>
        internal void Save(StreamWriter writer, int level, bool isGlobal)
        {
            long previousIndent;
            int i;
            long lineLevel;
            string headLine;

            CSalException ex;

            try
            {
                // The & operator still calls SaveAsDynalib when isGlobal is false. The "!
                // __exported" marker is added only to global functions when SaveAsDynalib returns
                // true.
                if (CSalFile.SaveAsDynalib() & isGlobal)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Function: " + m_funcName + "   ! __exported");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Function: " + m_funcName);
                }
                level++;
                if (m_funcDescription == string.Empty)
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Description:");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Description:  " + m_funcDescription);
                }

                if (m_returnValue == null)
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Returns");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Returns");
                    level++;
                    writer.WriteLine(".head " + level.ToString() + " -  " + m_returnValue.GetReturnType());
                    if ((m_returnValue.GetReturnType() == "FunctionalVar: ") &&
                        (m_returnValue.GetClassName() != string.Empty))
                    {
                        // The class name line goes one level below the return type line. Both
                        // increments are undone before Parameters, so Parameters aligns with
                        // Returns.
                        level++;
                        writer.WriteLine(".head " + level.ToString() + " -  Class: " + m_returnValue.GetClassName());
                        level--;
                    }
                    level--;
                }

                if (m_params.Count > 0)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Parameters");
                    foreach (CSalVariable param in m_params)
                    {
                        param.Save(writer, level);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Parameters");
                }

                // Static variables are never collected, so this header is always an empty leaf.
                writer.WriteLine(".head " + level.ToString() + " -  Static Variables");

                // Null means AddLocalVariable was never called. Variables are saved at this level,
                // and each one's Save adds one level to nest it under the header.
                if (m_localVars == null)
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Local variables");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Local variables");
                    foreach (CSalVariable var in m_localVars)
                    {
                        var.Save(writer, level);
                    }
                }

                // Actions is written as a "-" leaf header when the function has no lines.
                if (m_lines.Count > 0)
                {
                    // A line gets the "+" marker when the line right after it is indented deeper,
                    // meaning it has children. Example: indents 0, 1, 1, 0 mark only the first
                    // line "+".
                    previousIndent = m_lines[0].IndentLevel;
                    for (i = 1; i < m_lines.Count; i++)  // index 0 is skipped since code lines never start above zero indent.
                    {
                        if (m_lines[i].IndentLevel > previousIndent)
                        {
                            // The flag is stored on the line object and is only ever set to true
                            // here, so repeated saves give the same markers.
                            m_lines[i - 1].SetChildLines(true);
                        }
                        previousIndent = m_lines[i].IndentLevel;
                    }
                    writer.WriteLine(".head " + level.ToString() + " +  Actions");
                    level++;
                    foreach (LineOfCode line in m_lines)
                    {
                        // indent them an extra space per the file format.
                        lineLevel = level + line.IndentLevel;
                        // With the Actions header at level 2, level is 3 here, so a line with
                        // indent 1 is written at .head 4.
                        headLine = ".head " + lineLevel.ToString();
                        if (line.hasChildLines)
                        {
                            headLine = headLine + " +  ";
                        }
                        else
                        {
                            headLine = headLine + " -  ";
                        }
                        headLine = headLine + line.Text;
                        writer.WriteLine(headLine);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Actions");
                }
            }
            catch (Exception exp)
            {
                // A CSalException from nested saves passes through unwrapped; anything else is
                // wrapped with this function's name.
                if (exp is CSalException)
                    throw exp;
                else
                {
                    ex = new CSalException(exp, "Error writing function " + m_funcName + " to .apl file.");
                    ex.SourceClass = "CSalFunction";
                    ex.SourceFcn = "Save";
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Break up lines into smaller lines
        /// pre:    Valid line to break up
        /// post:   The line has been parsed
        /// </summary>
        /// <param name="line">Sal line to break</param>
        private void BreakupLineOfCode(ref string line)
        {
            // Splits a line at spaces so each piece stays within MAX_LINE_LENGTH where possible,
            // and joins the pieces with Environment.NewLine. startP holds the position just after
            // the last space that still fits. When the next space (or the end) lies past the
            // limit, the text before startP becomes one piece. Example: a 250-character line with
            // spaces at 150 and 210 yields a 151-character piece, a newline, then the remaining 99
            // characters.
            string remainder = line;
            string newLines = string.Empty;
            int spacePos = 0;
            int startP = 0;
            bool lastLine = false;

            try
            {

                while (spacePos > -1)
                {
                    spacePos = remainder.IndexOf(" ", startP);
                    if (spacePos == -1)
                    {
                        lastLine = true;
                        spacePos = remainder.Length;
                    }
                    if (spacePos > MAX_LINE_LENGTH)
                    {
                        // When no usable space was found in the first 20 characters, cut just
                        // after the last comma at or before index 200, or cut hard at 200 if there
                        // is no comma.
                        if (startP < 20)
                        {
                            if (remainder.LastIndexOf(",", MAX_LINE_LENGTH) > 0)
                            {
                                startP = remainder.LastIndexOf(",", MAX_LINE_LENGTH) + 1;
                            }
                            else
                            {
                                startP = MAX_LINE_LENGTH;
                            }
                        }
                        newLines += remainder.Substring(0, startP) + Environment.NewLine;
                        remainder = remainder.Substring(startP);

                        // A remainder that already fits ends the loop; otherwise scanning restarts
                        // from the start of the new remainder.
                        if (remainder.Length <= MAX_LINE_LENGTH)
                        {
                            newLines += remainder;
                            spacePos = -1;
                            break;
                        }
                        else
                        {
                            spacePos = 0;
                            startP = 0;
                        }

                    }
                    else
                    {
                        if (lastLine)
                        {
                            newLines += remainder;
                            break;
                        }
                        startP = spacePos + 1;
                    }
                }
                // The caller's string is replaced through ref, so AddLine stores the joined text
                // as a single LineOfCode.
                line = newLines;
            }
            catch (Exception exp)
            {
                CSalException exe =
                    new CSalException(exp, "Error breaking up too-large line of code for function " + m_funcName + ".");
                exe.SourceClass = "CSalFunction";
                exe.SourceFcn = "BreakupLineOfCode";
                throw exe;
            }
        }
    }
}
