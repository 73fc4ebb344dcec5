using System;
using System.IO;
using System.Windows.Forms;

namespace SalCDK
{
    /// <summary>
    /// This class is a constant
    /// </summary>
    public class CSalConstant
    {
        private string mConstName;
        private SalDataType mConstType;
        private string mConstValue;

        /// <summary>
        /// CSalConstant class ctor
        /// pre:    Valid string and type
        /// post:   Constant will be readied for saving
        /// </summary>
        public CSalConstant(string constName, string constValue, SalDataType dataType)
        {
            this.mConstName = constName;
            this.mConstValue = constValue;
            this.mConstType = dataType;
        }

        /// <summary>
        /// Get the name of this constant
        /// </summary>
        public string Name
        {
            get { return mConstName; }
        }

        /// <summary>
        /// Get the value of this constant
        /// </summary>
        public string Value
        {
            get { return mConstValue; }
        }

        /// <summary>
        /// Get the type of this constant
        /// </summary>
        public SalDataType Type
        {
            get { return mConstType; }
        }


        /// <summary>
        /// Save constant information to output file
        /// pre:   Valid output writer and level
        /// post:  This constnat and related members will be written to file
        /// </summary>
        /// <param name="writer">Output writer</param>
        /// <param name="level">Indentation level</param>
        internal void Save(StreamWriter writer, long level)
        {
            // Level is incremented before it is written, so a constant saved with level 3 appears
            // as ".head 4".
            writer.Write(".head ");
            writer.Write(++level);
            writer.Write(" -  ");
            // The type label ends with ": ", so the name follows it directly.
            writer.Write(Utils.SalTypeToString(mConstType));
            writer.Write(mConstName);
            writer.Write(" = ");
            // Only String constants are wrapped in quotes; other values are written verbatim.
            // Example: a String constant MSG with value Hi gives String: MSG = "Hi".
            if (mConstType == SalDataType.String)
            {
                writer.Write("\"");
            }
            writer.Write(mConstValue);
            if (mConstType == SalDataType.String)
            {
                writer.Write("\"");
            }
            writer.WriteLine();
        }
    }
}
