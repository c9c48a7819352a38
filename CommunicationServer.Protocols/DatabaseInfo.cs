/*
 * Reads back a database description from an XML element. The name is taken from one XPath, and the
 * schema and data versions from the row-count attributes of system-table value nodes with fixed
 * ids. The versions are looked up only when the name is found. A missing or unparsable version
 * leaves -1, and a missing name leaves an empty string.
 */
using System.Xml;

namespace CommunicationServer.Protocols
{
    public class DatabaseInfo
    {
        public long SchemaVersion { get; private set; }
        public long DataVersion { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// The defaults are set before Parse, so any value it cannot find keeps -1 or an empty
        /// string.
        /// </summary>
        internal DatabaseInfo(XmlElement e)
        {
            SchemaVersion = -1;
            DataVersion = -1;
            Name = string.Empty;
            Parse(e);            
        }

        private void Parse(XmlElement e)
        {
            // When no name node exists, neither version is read, so both stay -1.
            if (TryGetElementValue(e))
            {
                TryGetElementSchemaVersionValue(e);
                TryGetElementDataVersionValue(e);
            }
        }

        private bool TryGetElementValue(XmlElement e)
        {
            XmlNode selectedNode = e.SelectSingleNode(Resources.Strings.DatabaseNameXPath);

            if (selectedNode == null)
            { 
                return false; 
            }
            else
            {
                // XmlNode.Value is null for element nodes, so this relies on the XPath selecting
                // an attribute or text node.
                Name = selectedNode.Value;
                return true;
            }
        }

        private bool TryGetElementSchemaVersionValue(XmlElement e)
        {
            XmlNode selectedNode = e.SelectSingleNode(string.Format(Resources.Strings.SystemTableValueXPath, Resources.Strings.SchemaVersionTableId, Resources.Strings.RowCountColumn));

            if ((selectedNode == null))
            {
                return false;
            }
            else
            {
                // A value such as "12" gives 12; "abc" or an overflowing number is swallowed,
                // leaving -1 while the method still returns true.
                try
                {
                    this.SchemaVersion = long.Parse(selectedNode.Value);
                }
                catch
                {

                }
                return true;
            }

        }

        private bool TryGetElementDataVersionValue(XmlElement e)
        {
            XmlNode selectedNode = e.SelectSingleNode(string.Format(Resources.Strings.SystemTableValueXPath, Resources.Strings.DataVersionTableId, Resources.Strings.RowCountColumn));

            if ((selectedNode == null))
            {
                return false;
            }
            else
            {
                // Same handling as the schema version: parse failures keep -1. Parse ignores the
                // returned flag.
                try
                {
                    this.DataVersion = long.Parse(selectedNode.Value);
                }
                catch
                {

                    
                }
                return true;
            }
        }
    }
}
