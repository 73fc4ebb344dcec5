using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SalCDK
{
    /// <summary>
    /// This class is an external function
    /// </summary>
    public class CSalExternalFunction
    {
        private const int MAX_LINE_LENGTH = 200;

        private string m_funcName;
        /// <summary>
        /// Parameters are written in the order they were added.
        /// </summary>
        private List<CSalVariable> m_params = new List<CSalVariable>();
        private CSalVariable m_returnValue;
        private string m_funcDescription = String.Empty;

        /// <summary>
        /// CSalExternalFunction class ctor
        /// pre:    Valid return property
        /// post:   This function will be readied for saving
        /// </summary>
        /// <param name="returnValue">CSalVariable representing a return type</param>
        public CSalExternalFunction(string funcName, CSalVariable returnValue)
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
                exe.SourceClass = "CSalExternalFunction";
                exe.SourceFcn = "AddParameter";
                throw exe;
            }
        }

        /// <summary>
        /// Add description to the external function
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
            CSalException ex;

            try
            {
                // The & operator evaluates both operands, so SaveAsDynalib is called even for
                // non-global functions. Only global functions get the "! __exported" marker, and
                // only when SaveAsDynalib returns true.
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

                // A null return value writes Returns as an empty leaf.
                if (m_returnValue == null)
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Returns");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Returns");
                    level++;
                    writer.WriteLine(".head " + level.ToString() + " -  " + m_returnValue.GetReturnType());
                    // The type is recognised by its label, so this text must match what
                    // Utils.SalTypeToString returns for FunctionalVar.
                    if ((m_returnValue.GetReturnType() == "FunctionalVar: ") &&
                        (m_returnValue.GetClassName() != string.Empty))
                    {
                        // Written at level + 1 without changing level. With Returns at 2, the type
                        // line is at 3 and the class line at 4.
                        writer.WriteLine(".head " + (level + 1) + " -  Class: " + m_returnValue.GetClassName());
                    }
                    // Restored so that Parameters aligns with Returns.
                    level--;
                }

                // Nothing follows Parameters: no variables or Actions are written for an external
                // function.
                if (m_params.Count > 0)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Parameters");
                    foreach (CSalVariable param in m_params)
                    {
                        // Each parameter's Save adds one level, which nests it under the
                        // Parameters header.
                        param.Save(writer, level);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Parameters");
                }
            }

            catch (Exception exp)
            {
                // A CSalException passes through unwrapped; other failures are wrapped with this
                // function's name.
                if (exp is CSalException)
                    throw exp;
                else
                {
                    ex = new CSalException(exp, "Error writing function " + m_funcName + " to .apl file.");
                    ex.SourceClass = "CSalExternalFunction";
                    ex.SourceFcn = "Save";
                    throw ex;
                }
            }

            
        }

    }
}
