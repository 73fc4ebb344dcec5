/*
 * Collects named enumeration items, each with an optional integer value, and writes them as one
 * enum block in the outline text that CSalFile produces. CSalEnum keeps the items in a list of
 * CEnumItem structs. Save writes the enum header, an attributes block with a freshly generated
 * GUID, and then one line per item. Any failure that is not already a CSalException is wrapped in
 * one tagged with this class and method.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SalCDK
{
    /// <summary>
    /// The value is stored as text so that an empty string can mean "no value". An explicit 0
    /// becomes "0", so it is still written.
    /// </summary>
    struct CEnumItem
    {
        public string mItemName;  // Item name
        public string mItemValue; // Item value, empty if none assigned

        public CEnumItem(string itemName)
        {
            mItemName = itemName;
            mItemValue = "";
        }
        public CEnumItem(string itemName, int itemValue)
        {
            mItemName = itemName;
            mItemValue = itemValue.ToString();
        }
    }
    public class CSalEnum
    {
        private string m_enumName = string.Empty;
        /// <summary>
        /// Items stay in insertion order, and duplicate names are not checked. Save writes them in
        /// exactly this order.
        /// </summary>
        private List<CEnumItem> m_Items = new List<CEnumItem>();

        public CSalEnum(string enumName)
        {
            m_enumName = enumName;
        }

        public void AddItem(string itemName)
        {
            try
            {
                m_Items.Add(new CEnumItem(itemName));
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error adding item to list for enum. " + m_enumName + ".");

                sale.SourceClass = "CSalEnum";
                sale.SourceFcn = "AddItem";

                throw sale;
            }
        }
        public void AddItem(string itemName, int value)
        {
            try
            {
                m_Items.Add(new CEnumItem(itemName, value));
            }
            catch (Exception e)
            {
                CSalException sale = new CSalException(e, "Error adding item to list for enum. " + m_enumName + ".");

                sale.SourceClass = "CSalEnum";
                sale.SourceFcn = "AddItem";

                throw sale;
            }
        }
        internal void Save(StreamWriter writer, int level)
        {
            try
            {
                // Each ++ nests one outline level deeper. With level 3 passed in, the enum line is
                // at 4, Attributes is at 5, and the GUID and help lines are at 6.
                level++;    
                writer.WriteLine(".head " + level + " +  Enum: " + m_enumName);
                level ++;
                writer.WriteLine(".head " + level + " +  Attributes");
                level ++;
                // A new GUID is generated on every call, so saving the same enum twice gives
                // different text.
                writer.WriteLine(".head " + level + " -  GUID: {" + System.Guid.NewGuid().ToString() + "}");
                writer.WriteLine(".head " + level + " -  Help String: ");
                writer.WriteLine(".head " + level + " -  Help Context: 0");
                if (m_Items.Count > 0)
                {
                    // Steps back to the Attributes level so items sit beside it rather than inside
                    // it. With level 3 passed in, items go at level 5, for example "Item: Red =
                    // 2", or "Item: Blue" when no value was given.
                    level--;
                    foreach (CEnumItem item in m_Items)
                    {
                        string strItemStatement = ".head " + level + " -  Item: " + item.mItemName;
                        if (!string.IsNullOrEmpty(item.mItemValue))
                            strItemStatement = strItemStatement + " = " + item.mItemValue;
                        writer.WriteLine(strItemStatement);
                    }
                }
            }
            catch (Exception e)
            {
                if (e is CSalException)
                    throw e;
                else
                {
                    CSalException sale = new CSalException(e, "Error writing enum " + m_enumName + " to .apl file.");

                    sale.SourceClass = "CSalEnum";
                    sale.SourceFcn = "Save";

                    throw sale;
                }
            }
        }
    }
} // end of namespace SalCDK
