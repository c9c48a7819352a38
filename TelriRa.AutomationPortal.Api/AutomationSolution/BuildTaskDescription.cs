#region Using Directives

using System;
using System.Xml.Serialization;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Serialized under the XML element name BuildTask, so renaming the class does not change
    /// stored files.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "BuildTask")]
    public abstract class BuildTaskDescription : IBuildTaskDescription
    {
        #region Properties

        #region Public

        public string Description { get; set; }

        /// <summary>
        /// The script that will produce the custom source code when the script is built.
        /// </summary>
        public string Script { get; set; }

        #endregion

        #endregion
    }
}
