#region Using Directives

using Portal.Api.Contract;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    public class SolutionProperty : Property, ISolutionProperty, INotifyPropertyChanged
    {
        #region Constructors

        #region Public

        public SolutionProperty()
        {
        }

        #endregion

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Should a prefix according to the SolutionNamePrefixSetting be appended before the property name
        /// when being translated into a solution constant variable.
        /// </summary>
        [XmlAttribute]
        public bool AppendPrefix { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Explicit members forward to the base Name and Type, so both views read and write one
        /// value.
        /// </summary>
        string ISolutionProperty.Name { get => base.Name; set => base.Name = value; }
        string ISolutionProperty.Type { get => base.Type; set => base.Type = value; }

        #endregion

        #endregion
    }
}
