/*
 * Holds the functions of one external library and writes them as a library block in the outline
 * text. Save writes the library name one level below the caller's level and the ThreadSafe line
 * one level further down. Each added function then saves itself at that deeper level; if no
 * functions were added, an empty Functions heading is written instead.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SalCDK
{
    public class CSalExternalLibrary
    {
        string m_libraryName = string.Empty;
        List<string> m_Items = new List<string>();
        List<CSalExternalFunction> m_Functions = new List<CSalExternalFunction>();

        public CSalExternalLibrary(string libraryName)
        {
            m_libraryName = libraryName;
        }
        public int NumberOfFunctions
        {
            get { return m_Functions.Count;}
        }
        public void AddFunction(CSalExternalFunction salFunc)
        {
            try
            {
                m_Functions.Add(salFunc);
            }
            catch(Exception e)
            {
                CSalException sale = new CSalException(e, "Error adding function to list for library " + m_libraryName + ".");

                sale.SourceClass = "CSalExternalLibrary";
                sale.SourceFcn = "AddFunctions";

                throw sale;
            }
        }
        internal void Save(StreamWriter writer,int level)
        {
            try
            {
                level++;
                 
                writer.WriteLine(".head " + level + " +  Library name: " + m_libraryName);
                level ++;
                writer.WriteLine(".head " + level + " +  ThreadSafe: No");
                // With level 2 passed in, the library line is at 3, and both the ThreadSafe line
                // and each function's output start at 4. Every function receives false as its
                // third argument.
                if (m_Functions.Count > 0)
                {
                    foreach (CSalExternalFunction func in m_Functions)
                    {
                        func.Save(writer,level,false);
                    }
                }
                else
                    writer.WriteLine(".head " + level + " +  Functions");
            }
            catch (Exception e)
            {
                // A CSalException from a function's Save passes up unchanged, keeping its own
                // source tags. Any other error is wrapped once here.
                if (e is CSalException)
                    throw e;
                else
                {
                    CSalException sale = new CSalException(e, "Error writing library " + m_libraryName + " to .apl file.");

                    sale.SourceClass = "CSalExternalLibrary";
                    sale.SourceFcn = "Save";

                    throw sale;
                }
            }
        }
    }
} // end of namespace SalCDK
