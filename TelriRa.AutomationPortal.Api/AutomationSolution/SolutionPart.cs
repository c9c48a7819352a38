#region Using Directives

using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.Common.ComponentModel;
using Microsoft.Practices.ServiceLocation;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Represents a Solution Part. Solution Parts are represented in an Automation Solution definition file.
    /// A Solution Part instructs the Automation Portal on what commands are required to implement the
    /// Automation Solution for the device in question.
    /// </summary>
    /// <remarks>This is not a PortalObject, since no workspace will be created from it, hence it has no visibility in the workspace.</remarks>
    [Serializable]
    public class SolutionPart : NotifyPropertyChanged, ISolutionPart
    {
        #region Fields

        private bool m_IsDeleted;
        private string m_Id;

        #endregion

        #region Constructors

        #region Public

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionPart"/> class.
        /// </summary>
        public SolutionPart()
        {
            Members = new List<SolutionPartMember>();
            VariableTypes = new List<Portal.Api.Contract.VariableType>();

            // The handler is attached to this instance only; assigning a new collection to
            // Properties drops it.
            Properties = new ItemsChangeObservableCollection<SolutionProperty>();
            Properties.CollectionChanged += OnPropertiesCollectionChanged;

            Variables = new ItemsChangeObservableCollection<Variable>();
            // Variables shares the handler, so adding a variable also retries linking and raises
            // the Properties change.
            Variables.CollectionChanged += OnPropertiesCollectionChanged;
            Files = new List<SolutionFile>();
            RelativeScriptSourcePaths = new List<string>();
            GeneratedScriptActions = new List<ScriptActionInfo>();
        }

        #endregion

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// A Id identifying the Solution Part. This Id is used to create references from Members in other
        /// SolutionParts. Thus, it must be unique amoongst other Solution Parts in the same solution.
        /// </summary>
        public string Id
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string DisplayName { get; set; }

        public string Target { get; set; }

        public bool SupportsHeadless { get; set; }

        public List<SolutionPartMember> Members { get; set; }

        /// <summary>
        /// Script
        /// </summary>
        public string Script { get; set; }

        /// <summary>
        /// Each path is written as its own File element inside the list element.
        /// </summary>
        [XmlArrayItem(Type = typeof(string), ElementName = "File")]
        public List<string> RelativeScriptSourcePaths { get; set; }

        /// <summary>
        /// Indicates whether the SolutionPart is Deleted.
        /// </summary>
        public bool IsDeleted
        {
            // Raises the change on every set, even when the value is unchanged.
            get { return m_IsDeleted; }
            set
            {
                m_IsDeleted = value;
                FirePropertyChanged("IsDeleted");
            }
        }

        public ItemsChangeObservableCollection<SolutionProperty> Properties { get; set; }

        public CustomUiInfo SettingsUI { get; set; }

        public ItemsChangeObservableCollection<Variable> Variables { get; set; }

        public List<SolutionFile> Files { get; set; }

        public List<VariableType> VariableTypes { get; set; }

        public List<ScriptActionInfo> GeneratedScriptActions { get; set; }

        /// <summary>
        /// Getter-only, so XmlSerializer skips it; gives an empty string, never null, while no
        /// parent is set.
        /// </summary>
        public string SolutionTypeName => ParentSolutionObject == null ? string.Empty : ParentSolutionObject.SolutionTypeName;

        /// <summary>
        /// Not serialized; it must be set again after loading, or SolutionTypeName stays empty.
        /// </summary>
        [XmlIgnore]
        public SolutionPortalObject ParentSolutionObject { get; set; }


        /// <summary>
        /// When set to true it means that the solution has already been built. This is
        /// used to not run solution parts the are already built multiple times.
        /// This is set to true after the main solution has been built.
        /// </summary>
        public bool IsBuilt { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Checks so that all the SolutionProperties set the reference to their instances in all Variables.
        /// </summary>
        /// <remarks>This is required due to the possiblity of a developer to add a SolutionProperty manually that
        /// has not yet been added to the VariablesCollection. The Portal uses Indexer Binding when binding the editor
        /// for SolutionProperty sub objects, so it will not "see" when a new SolutionProperty has been added.</remarks>
        private void ValidateReferencesInVariables()
        {
            // Materialized first so the loop works on a fixed set; only unlinked variables are
            // visited.
            var orphanVariables = (from variable in Variables where variable.SolutionProperty == null select variable).ToList();
            foreach (var variable in orphanVariables)
            {
                // Names match exactly and case-sensitively; with duplicate names the first wins,
                // and a variable with no match stays unlinked.
                var foundProperty = (from SolutionProperty property in Properties where property.Name == variable.SolutionPropertyReferenceName select property).FirstOrDefault();
                if (foundProperty != null)
                {
                    variable.SolutionProperty = foundProperty;
                }
            }
        }

        private void OnPropertiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Relinks before notifying so listeners already see variables bound to their
            // properties.
            ValidateReferencesInVariables();
            FirePropertyChanged(() => Properties);
        }

        #endregion

        public IPortalObject Device
        {
            get
            {
                // Looked up through the service locator on every read, not cached;
                // ServiceLocator.Current must be set first.
                var solutionsService = ServiceLocator.Current.GetInstance<ISolutionsService>();
                return solutionsService.GetDeviceFromSolutionPart(this);
            }
        }

        #endregion
    }
}
