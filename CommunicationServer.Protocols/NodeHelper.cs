/*
 * Wraps an XmlDocument so derived classes can read and write elements found by their attribute
 * values. RootNode caches the document element on first read, and most lookups and inserts start
 * from it, so a helper made with the parameterless constructor has no root until a derived class
 * fills the fields. Lookups build XPath strings and return an empty string or null when the root
 * or a match is missing. AddNode and SetNodeAttribute find or create, so repeated calls with the
 * same key return the existing element.
 */
using System.Xml;

namespace CommunicationServer.Protocols
{
    public abstract class NodeHelper
    {
        public const string ElementAttributeValueXPath = "{0}[@{1}=\"{2}\"]";
        public const string TypeXPath = "//*[@Type='{0}']";
        
        #region Variables
        protected XmlDocument m_XmlDocument;
        protected XmlElement m_RootNode;
        #endregion
        
        #region Constructor

        /// <summary>
        /// Create a nodehelper without a XmlDocument. Use this constructor if we should not use an existing one.
        /// </summary>
        public NodeHelper()
        {
        }
        
        /// <summary>
        /// Create a nodehelper with an existing XmlDocument. When this constructor is used the RootNode element will point to the 
        /// first node in the document. This could be the start element or another node.
        /// </summary>
        /// <param name="xmlDocument">xmlDocument</param>
        public NodeHelper(ref XmlDocument xmlDocument)
        {
            m_XmlDocument = xmlDocument;
        }

        #endregion

        /// <summary>
        /// Once cached, the root stays fixed even if the document's root element is later replaced.
        /// </summary>
        public virtual XmlElement RootNode
        {
            get
            {
                if (m_XmlDocument != null && m_RootNode == null)
                {
                    m_RootNode = m_XmlDocument.DocumentElement;
                }
                return m_RootNode;
            }
        }

        /// <summary>
        /// Follows FirstChild links down to the deepest node, or returns the root when it has no
        /// children. For &lt;Root&gt;&lt;A&gt;&lt;B&gt;text&lt;/B&gt;&lt;/A&gt;&lt;/Root&gt; the
        /// descent ends on the text node, which is not an XmlElement, so the result is null.
        /// </summary>
        protected XmlElement LastChild
        {
            get
            {
                while (m_XmlDocument != null && RootNode != null)
                {
                    while (RootNode.HasChildNodes)
                    {
                        XmlNode lastChildNode = RootNode.FirstChild;
                        while (lastChildNode.HasChildNodes)
                        {
                            lastChildNode = lastChildNode.FirstChild;
                        }
                        return lastChildNode as XmlElement;
                    }
                    return RootNode;
                }
                return null;
            }
        }
        
        /// <summary>
        /// A missing element and a missing attribute both give an empty string, because
        /// GetAttribute also returns empty for an absent attribute.
        /// </summary>
        protected virtual string GetNodeAttribute(string nodeType, string attributeName)
        {
            while (RootNode == null)
            {
                return string.Empty;
            }
            XmlElement element = GetSingleNode(nodeType);
            while (element == null)
            {
                return string.Empty;
            }
            return element.GetAttribute(attributeName);
        }
        protected virtual XmlElement GetSingleNode(string nodeType)
        {
            // The leading // searches the whole document from its root, not just below RootNode,
            // and the first match in document order wins.
            return RootNode.SelectSingleNode(string.Format("//*[@Type='{0}']", nodeType)) as XmlElement;
        }
        
        public virtual string GetNodeAttributeFromName(string nodeName, string attributeName)
        {
            while (RootNode == null)
            {
                return string.Empty;
            }
            // Searches the whole document by the Name attribute, like GetSingleNode does by Type.
            XmlElement element = RootNode.SelectSingleNode(string.Format("//*[@Name='{0}']", nodeName)) as XmlElement;
            while (element == null)
            {
                return string.Empty;
            }
            return element.GetAttribute(attributeName);
        }
        
        public virtual XmlElement GetNode(string valueType, string valueID, string value, bool isValueCaseSensitive)
        {
            while (RootNode == null)
            {
                return null;
            }
            return GetNode(RootNode, valueType, valueID, value, isValueCaseSensitive);
        }
        public virtual XmlElement GetNode(XmlElement parentElement, string valueType, string valueID, string value, bool isValueCaseSensitive)
        {
            while (parentElement != null)
            {
                // When not case-sensitive the value is lowercased, so it only matches values
                // stored in lowercase, as AddNode stores them. A null value throws here in that
                // case.
                string caseSensitiveValue = isValueCaseSensitive ? value : value.ToLower();
                return parentElement.SelectSingleNode(string.Format("{0}[@{1}=\"{2}\"]", valueType, valueID, caseSensitiveValue)) as XmlElement;
            }
            return null;
        }
        
        public virtual XmlElement AddNode(string parentType, string parentID, string parentValue, string valueType, string valueID, string value, bool isValueCaseSensitive)
        {
            while (RootNode != null)
            {
                // parentValue is not lowercased and only direct children of RootNode are searched.
                // If nothing matches, parentElement is null and the other overload appends under
                // RootNode instead.
                XmlElement parentElement = RootNode.SelectSingleNode(string.Format("{0}[@{1}=\"{2}\"]", parentType, parentID, parentValue)) as XmlElement;
                return AddNode(parentElement, valueType, valueID, value, isValueCaseSensitive);
            }
            return null;
        }
        public virtual XmlElement AddNode(XmlElement parentElement, string valueType, string valueID, string value, bool isValueCaseSensitive)
        {
            string caseSensitiveValue = isValueCaseSensitive ? value : value.ToLower();
            XmlElement xmlElement = null;
            parentElement = parentElement ?? RootNode;
            while (parentElement != null)
            {
                XmlElement element = parentElement.SelectSingleNode(string.Format("{0}[@{1}=\"{2}\"]", valueType, valueID, caseSensitiveValue)) as XmlElement;
                while (element == null)
                {
                    // Needs m_XmlDocument to be set, and the new element must come from the
                    // document that owns parentElement.
                    element = m_XmlDocument.CreateElement(valueType);
                    element.SetAttribute(valueID, caseSensitiveValue);
                    parentElement.AppendChild(element);
                }
                xmlElement = element;
                break;
            }
            return xmlElement;
        }
        
        protected virtual void SetNodeAttribute(string nodeType, string attributeName, string value)
        {
            while (RootNode != null)
            {
                // When no element has this Type, one is appended under RootNode. For example
                // ("Port", "Baud", "9600") on an empty root yields <Port Type="Port"
                // Baud="9600"/>, which later calls then find.
                XmlElement element = RootNode.SelectSingleNode(string.Format("//*[@Type='{0}']", nodeType)) as XmlElement;
                while (element == null)
                {
                    element = m_XmlDocument.CreateElement(nodeType);
                    element.SetAttribute("Type", nodeType);
                    RootNode.AppendChild(element);
                }
                element.SetAttribute(attributeName, value);
                break;
            }
        }
        
        protected virtual void AddNodeAttribute(string valueType, string valueID, string value, string attributeId, string attributeValue)
        {
            // Needs a non-null RootNode. The value is used as given, not lowercased, and nothing
            // happens when no direct child matches.
            XmlElement element = RootNode.SelectSingleNode(string.Format("{0}[@{1}=\"{2}\"]", valueType, valueID, value)) as XmlElement;
            while (element != null)
            {
                element.SetAttribute(attributeId, attributeValue);
                break;
            }
        }
        
        protected virtual void AddNodeAttribute(XmlElement parentElement, string attributeId, string attributeValue)
        {
            // A null element is ignored.
            while (parentElement != null)
            {
                parentElement.SetAttribute(attributeId, attributeValue);
                break;
            }
        }
        
    }
}
