/*
 * Builds and reads an XML command document whose root element carries the command and response
 * types as attributes and holds one child element per command. Each command element is found again
 * through a resource XPath format filled with the command's enum name, and holds either attributes
 * or nested child nodes. The parameterless constructor starts from a fresh document with a
 * declaration and an empty root; the other wraps a document passed by reference. Writes create the
 * command element on demand under LastChild before setting its data. A TerminalInfo is built over
 * the same document, using an object made by the factory.
 */
using System;
using System.Xml;

namespace CommunicationServer.Protocols
{
    public class CommandParser : NodeHelper
    {
        private const string c_ElementCommand = "Type";
        private const string c_ElementResponseType = "ResponseType";
        private const string c_ElementRoot = "CommandRoot";
        private const string c_ElementSuccess = "SuccessMessage";
        private const string c_ElementError = "ErrorMessage";

        private TerminalInfo m_TerminalInfo;
        /// <summary>
        /// Initialised before either constructor body runs, so both constructors can call Create on
        /// it.
        /// </summary>
        private BeHwApiProvider.IBeHwApiFactory m_BeHwApiProvider = new BeHwApiProvider.BeHwApiFactory();

        public CommandParser()
        {
            // The document must be assigned before TerminalInfo is built, so that TerminalInfo is
            // given this new document rather than an unset field.
            m_XmlDocument = CreateCommandDocument();
            m_TerminalInfo = new TerminalInfo(ref m_XmlDocument, m_BeHwApiProvider.Create());
        }

        public CommandParser(ref XmlDocument xmlDocument)
            : base(ref xmlDocument)
        {
            m_TerminalInfo = new TerminalInfo(ref m_XmlDocument, m_BeHwApiProvider.Create());

        }

        /// <summary>
        /// InsertBefore is given the still-null DocumentElement, which places the declaration at
        /// the end of the empty child list. The root appended afterwards therefore follows the
        /// declaration.
        /// </summary>
        private XmlDocument CreateCommandDocument()
        {
            XmlDeclaration xmldecl;
            XmlElement commandRoot;

            XmlDocument xmlDocument = new XmlDocument();

            // Crear la nueva raíz.
            commandRoot = xmlDocument.CreateElement(c_ElementRoot);
            xmldecl = xmlDocument.CreateXmlDeclaration(Resources.Strings.XmlDeclarationVersion, Resources.Strings.XmlDeclarationEncoding, null);

            xmlDocument.InsertBefore(xmldecl, xmlDocument.DocumentElement);

            // Añadir la nueva raíz.
            xmlDocument.AppendChild(commandRoot);

            return xmlDocument;
        }

        public XmlDocument GetCommandDocument()
        {
            return m_XmlDocument;
        }

        /// <summary>
        /// Stored as the Type attribute on the root element. A missing root or an empty attribute
        /// reads as CommandTypes.None.
        /// </summary>
        public CommandTypes CommandType
        {
            get { return GetCommandTypeAttribute(c_ElementCommand); }
            set { SetCommandTypeAttribute(c_ElementCommand, value); }
        }

        public CommandTypes ResponseType
        {
            get { return GetCommandTypeAttribute(c_ElementResponseType); }
            set { SetCommandTypeAttribute(c_ElementResponseType, value); }
        }

        public TerminalInfo TerminalInfo
        {
            get { return m_TerminalInfo; }
        }

        /// <summary>
        /// Stored as an attribute on the element for CommandEnum.Success, which AddCommand creates
        /// if it is absent.
        /// </summary>
        public string Success
        {
            get { return GetCommand(CommandEnum.Success, Resources.Strings.SuccessMessageAttribute); }
            set { AddCommand(CommandEnum.Success, CommandDataType.Attribute, Resources.Strings.SuccessMessageAttribute, value); }
        }

        public string Error
        {
            get { return GetCommand(CommandEnum.Error, Resources.Strings.ErrorMessageAttribute); }
            set { AddCommand(CommandEnum.Error, CommandDataType.Attribute, Resources.Strings.ErrorMessageAttribute, value); }
        }

        /// <summary>
        /// Does nothing without a root. The element is reused when found, so a repeated command
        /// never gets a second element, though each ChildNode call still appends one more child to
        /// it.
        /// </summary>
        public void AddCommand(CommandEnum command, CommandDataType dataType, string name, string value)
        {
            if (RootNode == null)
                return;

            string cmdName = command.ToString();
            XmlElement cmdElement = GetXmlElement(cmdName);

            if (cmdElement == null)
            {
                cmdElement = m_XmlDocument.CreateElement(cmdName);
                // The identifier attribute holds the enum name, and GetXmlElement's XPath lookup
                // depends on it to find this element later.
                cmdElement.SetAttribute(Resources.Strings.CommandIdentifierAttribute, cmdName);
                LastChild.AppendChild(cmdElement);
            }

            SetCommand(command, dataType, name, value);
        }

        /// <summary>
        /// Attribute mode returns that attribute, or an empty string when it is absent. ChildNode
        /// mode returns the command element's whole InnerXml. Any other data type, or a missing
        /// root or element, yields an empty string.
        /// </summary>
        public string GetCommand(CommandEnum command, CommandDataType dataType, string attribute)
        {
            if (RootNode == null)
                return string.Empty;

            XmlElement returnElement = GetXmlElement(command.ToString());
            if (returnElement == null)
                return string.Empty;

            if (dataType == CommandDataType.Attribute)
                return returnElement.GetAttribute(attribute);
            else if (dataType == CommandDataType.ChildNode)
                return returnElement.InnerXml;

            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetXmlElement, but takes a raw identifier string instead of a
        /// CommandEnum.
        /// </summary>
        public string GetCommandAttribute(string identifier, string name)
        {
            if (RootNode != null)
            {
                XmlElement element = RootNode.SelectSingleNode(string.Format(Resources.Strings.CommandPartXPath, identifier)) as XmlElement;

                if (element != null)
                    return element.GetAttribute(name);
            }

            return "";

        }

        /// <summary>
        /// Returns an empty string when GetNode finds no matching element.
        /// </summary>
        public string GetNodeAttribute(XmlElement xmlElement, string nodeType, string nodeID, string nodeValue, string attributeName)
        {
            XmlElement ele = GetNode(xmlElement, nodeType, nodeID, nodeValue, true);

            if (ele != null)
            {
                return ele.GetAttribute(attributeName);
            }
            return string.Empty;
        }

        private CommandTypes GetCommandTypeAttribute(string attribute)
        {
            if (RootNode == null)
                return CommandTypes.None;

            string value = RootNode.GetAttribute(attribute);
            if (string.IsNullOrEmpty(value))
                return CommandTypes.None;

            // The parse is case-sensitive, so a stored value that names no CommandTypes member
            // throws ArgumentException.
            return (CommandTypes)Enum.Parse(typeof(CommandTypes), value, false);
        }

        private void SetCommandTypeAttribute(string attribute, CommandTypes value)
        {
            if (RootNode == null)
                return;

            RootNode.SetAttribute(attribute, value.ToString());
        }

        /// <summary>
        /// Unlike the public overload, this one always reads an attribute and does not check
        /// RootNode first.
        /// </summary>
        private string GetCommand(CommandEnum command, string attribute)
        {
            XmlElement returnElement = GetXmlElement(command.ToString());

            if (returnElement == null)
                return string.Empty;

            return returnElement.GetAttribute(attribute);
        }

        private XmlElement GetXmlElement(string elementName)
        {
            // The as cast turns a non-element match into null. SelectSingleNode returns only the
            // first match.
            return RootNode.SelectSingleNode(string.Format(Resources.Strings.CommandPartXPath, elementName)) as XmlElement;
        }

        /// <summary>
        /// Only Attribute and ChildNode are handled; any other data type leaves the element
        /// unchanged.
        /// </summary>
        private void SetCommand(CommandEnum command, CommandDataType dataType, string name, string value)
        {
            if ((dataType == CommandDataType.Attribute))
            { SetNodeAttribute(command.ToString(), name, value); }
            else if (dataType == CommandDataType.ChildNode)
            {
                SetChildNode(command.ToString(), name, value);
            }

        }

        /// <summary>
        /// Each call adds a new child and never replaces an existing one. If the parent command
        /// element is missing, the child is created but never attached.
        /// </summary>
        private void SetChildNode(string parent, string childName, string childValue)
        {
            if (RootNode == null) return;

            XmlElement parentElement = GetXmlElement(parent);

            XmlElement childElement = m_XmlDocument.CreateElement(childName);

            // InnerXml parses the value as markup, so it must be a well-formed XML fragment or an
            // XmlException is thrown.
            childElement.InnerXml = childValue;

            childElement.SetAttribute(Resources.Strings.ChildNameAttribute, childName);

            if (parentElement != null) parentElement.AppendChild(childElement);

        }

    }
}
