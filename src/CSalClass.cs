using System;
using System.Collections.Generic;
using System.IO;

namespace SalCDK
{
    /// <summary>
    /// This class is a functional class w/ variables and functions
    /// </summary>
    public class CSalClass
    {
        private string m_className = string.Empty;
        /// <summary>
        /// Null until the first AddDerivedFrom. Save checks null, not Count, to choose the header
        /// marker.
        /// </summary>
        private List<String> m_baseClasses;
        /// <summary>
        /// Created up front, so Save tests Count rather than null.
        /// </summary>
        private List<CSalFunction> m_Functions = new List<CSalFunction>();
        /// <summary>
        /// Null until the first AddLocalVariable. Save uses null to write an empty Instance
        /// Variables leaf.
        /// </summary>
        private List<CSalVariable> m_localVars;
        private string m_classDescription = String.Empty;

        /// <summary>
        /// CSalClass class ctor
        /// pre:    Valid name
        /// post:   This class is readied for saving
        /// </summary>
        /// <param name="className"></param>
        public CSalClass(string className)
        {
            m_className = className;
        }

        /// <summary>
        /// Return the number of functions added to this class
        /// </summary>
        public int NumberOfFunctions
        {
            get { return m_Functions.Count; }
        }

        /// <summary>
        /// Return the name of this class
        /// </summary>
        public string Name
        {
            get { return m_className; }
        }

        /// <summary>
        /// Add CSalFunction of this class
        /// pre:    Valid function object
        /// post:   The function has been added to the list
        /// </summary>
        /// <param name="salFunc">CSalFunction to add</param>
        public void AddFunction(CSalFunction salFunc)
        {
            try
            {
                m_Functions.Add(salFunc);
            }
            catch (Exception exp)
            {
                // Any failure is rethrown as CSalException tagged with the class and method names,
                // so callers catch a single exception type.
                CSalException exe =
                    new CSalException(exp, "Error adding function to list for class " + m_className + ".");
                exe.SourceClass = "CSalClass";
                exe.SourceFcn = "AddFunctions";
                throw exe;
            }
        }

        /// <summary>
        /// Add CSalVariable
        /// pre:    Valid variable object
        /// post:   The variable has been added to the list
        /// </summary>
        /// <param name="var">CSalVariable to add</param>
        public void AddLocalVariable(CSalVariable var)
        {
            try
            {
                if (m_localVars == null)
                {
                    m_localVars = new List<CSalVariable>();
                }
                m_localVars.Add(var);
            }
            catch (Exception exp)
            {
                CSalException exe =
                    new CSalException(exp, "Error adding local variable to list for class " + m_className + ".");
                exe.SourceClass = "CSalClass";
                exe.SourceFcn = "AddLocalVariable";
                throw exe;
            }
        }

        /// <summary>
        /// Add base class to "derived from" information
        /// pre:   Valid base class
        /// post:  The class will show it is derived from the base class
        /// </summary>
        /// <param name="baseClass">Base class to add</param>
        public void AddDerivedFrom(string baseClass)
        {
            try
            {
                if (m_baseClasses == null)
                {
                    m_baseClasses = new List<string>();
                }
                m_baseClasses.Add(baseClass);
            }
            catch (Exception exp)
            {
                CSalException exe =
                    new CSalException(exp, "Error adding base class to list for class " + m_className + ".");
                exe.SourceClass = "CSalClass";
                exe.SourceFcn = "AddDerivedFrom";
                throw exe;
            }
        }

        /// <summary>
        /// Add documentation description for this Class
        /// pre:   Valid .Net string
        /// post:  This class description will be set
        /// </summary>
        /// <param name="description">.Net string</param>
        public void AddDescription(string description)
        {
            m_classDescription = description;
        }

        /// <summary>
        /// Save class variables to output file
        /// pre:   Valid output writer and level
        /// post:  This class and related members will be written to file
        /// </summary>
        /// <param name="writer">Output writer</param>
        /// <param name="level">Indentation level</param>
        internal void Save(StreamWriter writer, int level)
        {
            try
            {
                // Every output line is ".head N" followed by "+" when child lines follow, or "-"
                // for a leaf. A class saved at level 1 writes its children at level 2.
                writer.WriteLine(".head " + level.ToString() + " +  Functional Class: " + m_className);
                level++;
                // An empty description still writes the Description header, with nothing after the
                // colon.
                if (m_classDescription == string.Empty)
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Description:");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Description:  " + m_classDescription);
                }

                // Derived From becomes a "+" header only once AddDerivedFrom has created the list.
                // Base class lines go one level deeper, and level is restored so the later headers
                // stay siblings.
                if (m_baseClasses != null)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Derived From");
                    level++;
                    foreach (string baseClassName in m_baseClasses)
                    {
                        writer.WriteLine(".head " + level.ToString() + " -  Class: " + baseClassName);
                    }
                    level--;
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Derived From");
                }

                // Class variables are never collected here, so this is always an empty leaf.
                writer.WriteLine(".head " + level.ToString() + " -  Class Variables");

                if (m_localVars != null)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Instance Variables");
                    // Each variable's Save adds one level, which places it under the Instance
                    // Variables header.
                    foreach (CSalVariable var in m_localVars)
                    {
                        var.Save(writer, level);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Instance Variables");
                }

                if (m_Functions.Count > 0)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Functions");
                    // Functions are written one level below the Functions header. Level is not
                    // restored because nothing follows.
                    level++;
                    foreach (CSalFunction func in m_Functions)
                    {
                        // Save function as not Global
                        func.Save(writer, level, false);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Functions");
                }
            }
            catch (Exception exp)
            {
                // A CSalException raised by a nested Save passes through unwrapped so its own
                // context is kept. Anything else is wrapped with this class name.
                if (exp is CSalException)
                    throw exp;
                else
                {
                    CSalException exe =
                        new CSalException(exp, "Error writing class " + m_className + " to .apl file.");
                    exe.SourceClass = "CSalClass";
                    exe.SourceFcn = "Save";
                    throw exe;
                }
            }
        }
    }
}
