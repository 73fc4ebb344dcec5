using System;
using System.IO;
using System.Windows.Forms;

namespace SalCDK
{
    /// <summary>
    /// Enumeration of Sal Data Types
    /// </summary>
    public enum SalDataType
    {
        Boolean,
        DateTime,
        FileHandle,
        Number,
        SessionHandle,
        SqlHandle,
        String,
        WindowHandle,
        FunctionalVar,
        Binary,
        Any
    };

    /// <summary>
    /// This class is a Sal variable
    /// </summary>
    public class CSalVariable
    {
        private string m_varName;
        private SalDataType m_varType;
        private bool m_byRef;
        private string m_className;
        private bool m_isArray;
        /// <summary>
        /// Stays 0 unless SetIndexRange is called; 0 or less is written as "*".
        /// </summary>
        private int m_indexRange;

        /// <summary>
        /// Defaults to an empty class name and a non-array variable.
        /// </summary>
        public CSalVariable(string varName, SalDataType varType, bool byRef)
            : this(varName, varType, byRef, string.Empty)
        {
        }

        public CSalVariable(string varName, SalDataType varType, bool byRef, string className)
            : this(varName, varType, byRef, className, false)
        {
        }

        /// <summary>
        /// CSalVariable class ctor
        /// pre:    Valid string and type
        /// post:   Variable will be readied for saving
        /// </summary>
        public CSalVariable(string varName, SalDataType varType, bool byRef, string className, bool isArray)
        {
            m_varName = varName;
            m_varType = varType;
            m_byRef = byRef;
            m_className = className;
            m_isArray = isArray;
        }

        /// <summary>
        /// This property returns the data type of the variable.
        /// </summary>
        public SalDataType DataType
        {
            get { return m_varType; }
        }

        /// <summary>
        /// This procedure sets the indexing range of the variable.
        /// pre: the variable is an array of any type
        ///      the len hasn't been set before.
        /// post: the length of the array in its range is set.
        /// If len = 0, the compiler will assume the default of *
        /// </summary>
        /// <param name="len">int range of the index</param>
        public void SetIndexRange(int len)
        {
            // No check is made here; the value is only written when the variable was constructed
            // as an array.
            m_indexRange = len;
        }

        /// <summary>
        /// Save variable information to output file
        /// pre:   Valid output writer and level
        /// post:  This variable and related members will be written to file
        /// </summary>
        /// <param name="writer">Output writer</param>
        /// <param name="level">Indentation level</param>
        internal void Save(StreamWriter writer, int level)
        {
            try
            {
                // Written one level below the level passed in, so callers pass their own header's
                // level.
                level++;
                // so the format for the .apl file is
                // .head level - Receive DataType: VarName [ range ]
                string spec;
                spec = ".head " + level.ToString() + " -  ";

                // functional class in/out parameters do not get Receive.
                if ((m_byRef) && (m_varType != SalDataType.FunctionalVar))
                    spec = spec + "Receive ";

                // The type label already ends with ": ", so the name follows directly. Example: a
                // byRef Number named nCount at level 3 gives ".head 4 -  Receive Number: nCount".
                spec = spec + GetReturnType();
                spec = spec + m_varName;
                // No space separates the name from the bracket. A range of 10 gives "sNames[ 10
                // ]", and an unset range gives "sNames[ * ]".
                if (m_isArray)
                {
                    spec = spec + "[ ";
                    if (m_indexRange > 0)
                        spec = spec + m_indexRange.ToString();
                    else
                        spec = spec + "*";
                    spec = spec + " ]";
                }

                writer.WriteLine(spec);

                // The class name goes one level below the variable line, and only for a
                // FunctionalVar with a non-empty class name.
                if ((m_varType == SalDataType.FunctionalVar) && (m_className != string.Empty))
                {
                    level++;
                    writer.WriteLine(".head " + level.ToString() + " -  Class: " + m_className);
                }
            }
            catch (Exception exp)
            {
                CSalException exe =
                    new CSalException(exp, "Error writing variable " + m_varName + " to .apl file.");
                exe.SourceClass = "CSalVariable";
                exe.SourceFcn = "Save";
                throw exe;
            }
        }

        /// <summary>
        /// Get the variable's data type
        /// pre:   Variable created
        /// post:  Returning appropriate Sal type string
        /// </summary>
        /// <returns>Sal Type string</returns>
        internal string GetReturnType()
        {
            return Utils.SalTypeToString(m_varType);
        }

        /// <summary>
        /// Get the variable's class name
        /// pre:   Variable created
        /// post:  Returning appropriate Sal FunctionalVar type string
        /// </summary>
        /// <returns>Sal class name string</returns>
        internal string GetClassName()
        {
            return m_className;
        }

        /// <summary>
        /// Return the variables name
        /// pre:   None
        /// post:  The name of the variable is returned
        /// </summary>
        /// <returns></returns>
        internal string GetName()
        {
            return m_varName;
        }
    }

    /// <summary>
    /// Utility methods
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// Convert a Sal data type to a string
        /// pre:    Valid Sal data type
        /// post:   Sal type string returned
        /// </summary>
        /// <param name="dType">Sal data type</param>
        /// <returns>String</returns>
        internal static string SalTypeToString(SalDataType dType)
        {
            // Every label ends with ": " because callers append the name right after it. The
            // function Save methods compare against "FunctionalVar: " literally, so that label
            // must stay in step with them.
            switch (dType)
            {
                case (SalDataType.Boolean):
                    return "Boolean: ";

                case (SalDataType.DateTime):
                    return "Date/Time: ";

                case (SalDataType.FileHandle):
                    return "File Handle: ";

                case (SalDataType.Number):
                    return "Number: ";

                case (SalDataType.SessionHandle):
                    return "Session Handle: ";

                case (SalDataType.SqlHandle):
                    return "Sql Handle: ";

                case (SalDataType.String):
                    return "String: ";

                case (SalDataType.WindowHandle):
                    return "Window Handle: ";

                case (SalDataType.FunctionalVar):
                    return "FunctionalVar: ";

                case (SalDataType.Binary):
                    return "Binary: ";

                // Any has no label of its own and is written as String.
                case (SalDataType.Any):
                    return "String: ";

                default:
                    // Reached only for values outside the enum; the name is then written with no
                    // type prefix.
                    return String.Empty;
            }
        }
    }

    /// <summary>
    /// Temporary class holding a line of code for later indentation determination
    /// </summary>
    internal class LineOfCode
    {
        internal string Text;
        /// <summary>
        /// Relative to the function's Actions header, not an absolute .head level.
        /// </summary>
        internal long IndentLevel;
        /// <summary>
        /// Set by CSalFunction.Save when the next line is indented deeper; it selects the "+"
        /// marker.
        /// </summary>
        internal bool hasChildLines;

        internal LineOfCode(string pText, int pIndentlevel)
        {
            Text = pText;
            IndentLevel = pIndentlevel;
            hasChildLines = false;
        }

        internal void SetChildLines(bool bSet)
        {
            hasChildLines = bSet;
        }
    }
}
