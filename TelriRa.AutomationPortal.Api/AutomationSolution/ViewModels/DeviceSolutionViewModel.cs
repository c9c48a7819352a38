/*
 * Presents one solution portal object for display next to a related portal object. It exposes the
 * solution's name, parts and properties, plus commands to show documentation, open the settings UI
 * and delete. The flags HasHmiPart, HasPlcPart and IsDeleted are kept in step with the view
 * model's own parts collection. They are recomputed whenever that collection or one of its items
 * changes. The shared repository is watched for renames and for connection objects being added or
 * removed, and the matching properties are re-announced. Those repository subscriptions are
 * dropped once the repository no longer holds an entity with the related object's Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Data.Private;
using TelriRa.Common.ComponentModel;
using TelriRa.Common.Mvvm;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using PixelLab.Common;

namespace TelriRa.AutomationPortal.Api.AutomationSolution.ViewModels
{
    public class DeviceSolutionViewModel : TelriRa.Common.Mvvm.ViewModelBase, IPortalObjectOwner
    {
        /// <summary>
        /// The related object: it is left out of AssociatedPortalObjectNames, and its Id decides
        /// when the repository handlers are detached.
        /// </summary>
        private readonly IPortalObject portalObject;
        private readonly IGlobalCommands globalCommands;
        private readonly IRepository<IPortalObject> portalObjectRepository;
        private readonly ISolutionsService solutionsService;
        private readonly IMessageBoxService messageBoxService;
        private bool isSelected;
        private SolutionPortalObject solutionPortalObject;
        /// <summary>
        /// Starts empty and is separate from SolutionPortalObject.SolutionParts. The flags and
        /// IsConnectedToAllParts read this collection, while names, properties and settings read
        /// the model's list.
        /// </summary>
        private ItemsChangeObservableCollection<SolutionPart> solutionParts;
        private DelegateCommand showSettingsUICommand;

        public DeviceSolutionViewModel(SolutionPortalObject solutionPortalObject, IPortalObject portalObject, IGlobalCommands globalCommands, IRepository<IPortalObject> portalObjectRepository, ISolutionsService solutionsService, IMessageBoxService messageBoxService)
        {
            this.portalObject = portalObject;
            this.globalCommands = globalCommands;
            this.portalObjectRepository = portalObjectRepository;
            this.solutionsService = solutionsService;
            this.messageBoxService = messageBoxService;
            this.SolutionPortalObject = solutionPortalObject;
            this.SolutionParts = new ItemsChangeObservableCollection<SolutionPart>();

            ((ObservableCollection<SolutionPart>)this.SolutionParts).CollectionChanged += this.OnSolutionPartsChanged;
            this.SolutionParts.ItemPropertyChanged += OnSolutionPartItemPropertyChanged;
            // These two repository subscriptions are the ones OnRepositoryCollectionChanged
            // removes later.
            this.portalObjectRepository.CollectionChanged += OnRepositoryCollectionChanged;
            this.portalObjectRepository.EntityPropertyChanged += this.OnEntityPropertyChanged;

            // CanExecute looks up the custom UI service each time it is queried, so it reflects
            // the service's current answer for the model's parts.
            this.ShowSettingsUICommand = new DelegateCommand(this.ShowAssociatedSettingsUI, this.IsAbleToExecuteShowSettings);
        }

        public SolutionPortalObject SolutionPortalObject
        {
            get { return this.solutionPortalObject; }
            set { this.solutionPortalObject = value; }
        }

        public ItemsChangeObservableCollection<SolutionPart> SolutionParts
        {
            get { return this.solutionParts; }
            set { this.solutionParts = value; }
        }

        public DelegateCommand ShowSettingsUICommand
        {
            get { return this.showSettingsUICommand; }
            private set { this.showSettingsUICommand = value; }
        }

        public ICommand ShowDocumentationCommand 
        {
            // A fresh command is built on every read of this property.
            get { return new DelegateCommand(this.ShowDocumentation); }
        }

        private void ShowDocumentation()
        {
            try
            {
                // A local file at the absolute path wins; only when no such file exists is
                // DocumentationPath treated as a web address.
                if (File.Exists(this.SolutionPortalObject.Device.AbsoluteDocumentationPath))
                {
                    Process.Start(this.SolutionPortalObject.Device.AbsoluteDocumentationPath);
                }
                else if (!string.IsNullOrEmpty(this.SolutionPortalObject.Device.DocumentationPath))
                {
                    string weblink = this.SolutionPortalObject.Device.DocumentationPath;
                                                
                    if (!weblink.StartsWith("http://") && !weblink.StartsWith("https://"))
                    {
                        weblink = "http://" + weblink;
                    }
                       
                    Process.Start(weblink);
                }
            }
            catch (Exception)
            {
                // The message always shows the absolute path, even when the failure came from
                // opening the web address.
                this.messageBoxService.ShowError(string.Format(Texts.Texts.DeviceSolutionViewModel_ShowDocumentation_Exception, this.SolutionPortalObject.Device.AbsoluteDocumentationPath));
            }
        }

        public bool IsDocumentationAvailable
        {
            // Depends only on DocumentationPath being non-empty; it does not check that the file
            // or page exists.
            get { return !string.IsNullOrEmpty(this.SolutionPortalObject.Device.DocumentationPath); }
        }

        private void OnEntityPropertyChanged(object sender, EntityPropertyChangedEventHandler<IPortalObject> e)
        {
            // Any repository entity being renamed raises both notifications, not only renames of
            // this solution or its members.
            if (e.PropertyChangedEventArgs.PropertyName == "Name")
            {
                this.FirePropertyChanged(() => this.Name);
                this.FirePropertyChanged(() => this.AssociatedPortalObjectNames);
            }
        }

        private void OnSolutionPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The flags are rebuilt from scratch on each change. Targets are compared by exact
            // string, so a part whose target is neither "Hmi" nor "Plc" sets neither flag.
            this.HasHmiPart = this.SolutionParts.Any(x => x.Target == "Hmi");
            this.HasPlcPart = this.SolutionParts.Any(x => x.Target == "Plc");
            // True as soon as at least one part is marked deleted; an empty collection gives
            // false.
            this.IsDeleted = this.SolutionParts.Any(x => x.IsDeleted);
        }

        private void OnSolutionPartItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsDeleted is refreshed on item changes; HasHmiPart and HasPlcPart update only
            // when the collection itself changes.
            this.IsDeleted = this.SolutionParts.Any(x => x.IsDeleted);
        }
       
        private void OnRepositoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing a connection object can change whether the parts count as
            // connected, so that property is re-announced.
            if ((e.NewItems != null && e.NewItems.OfType<IConnectionObject>().Any())
                || (e.OldItems != null && e.OldItems.OfType<IConnectionObject>().Any()))
            {
                this.FirePropertyChanged(() => this.IsConnectedToAllParts);
            }
            else if (this.portalObjectRepository.Get(x => this.IsRelatedWithRepresentedSolutionPart(x)).IsEmpty())
            {
                this.portalObjectRepository.CollectionChanged -= OnRepositoryCollectionChanged;
                this.portalObjectRepository.EntityPropertyChanged -= this.OnEntityPropertyChanged;
            }
        }

        public string Name
        {
            get { return this.SolutionPortalObject.Name; }
            set
            {
                this.SolutionPortalObject.Name = value;
                // Writes straight through to the model and notifies even when the value is
                // unchanged.
                this.FirePropertyChanged("Name");
            }
        }

        public string AssociatedPortalObjectNames
        {
            get
            {
               // Resolves the first member of each part in SolutionPortalObject.SolutionParts
               // against the repository.
               var associatedPortalObjects = this.GetPortalObjects();

               if (!associatedPortalObjects.Any())
               {
                   return string.Empty;
               }

                string format = Texts.Texts.SolutionViewModel_AssociatedPortalObjectNames;
                string separator = ", ";
                // Uses default equality. For example, parts resolving to A, B and the related
                // object yield "A, B" inside the format. If every part resolves to the related
                // object, the format is filled with an empty list rather than returning empty.
                var objs = associatedPortalObjects.Except(new[] { this.portalObject });

                return string.Format(format, string.Join(separator, objs.Select(d => d.Name)));
            }
        }

        public bool HasHmiPart
        {
            get { return this.GetValue<bool>("HasHmiPart"); }
            set { this.SetValue(value, "HasHmiPart"); }
        }

        public bool HasPlcPart
        {
            get { return this.GetValue<bool>("HasPlcPart"); }
            set { this.SetValue(value, "HasPlcPart"); }
        }

        public bool IsDeleted
        {
            get { return this.GetValue<bool>("IsDeleted"); }
            set { this.SetValue(value, "IsDeleted"); }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // Notifies only on a real change, unlike Name.
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.FirePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsConnectedToAllParts
        {
            // All returns true for an empty collection, so a view model with no parts reports
            // itself as connected.
            get { return this.SolutionParts.All(this.IsAbleToConnect); }
        }

        private bool IsRelatedWithRepresentedSolutionPart(IPortalObject portalObject)
        {
            return this.portalObject.Id == portalObject.Id;
        }

        private bool IsAbleToConnect(SolutionPart d)
        {
            return this.solutionsService.AreAllSolutionPartsConnected(d);
        }

        public List<SolutionProperty> SolutionProperties
        {
            get 
            {
                var result = new List<SolutionProperty>();

                // Concatenates each part's properties in part order; duplicates across parts are
                // kept.
                foreach(var part in this.SolutionPortalObject.SolutionParts)
                {
                    result.AddRange(part.Properties);
                }

                return result;
            }
        }

        public IPortalObject PortalObject
        {
            // Returns the solution object, not the related portal object passed to the
            // constructor.
            get { return this.SolutionPortalObject; }
        }

        public ICommand DeleteCommand
        {
            get { return this.globalCommands.Delete; }
        }

        private bool IsAbleToExecuteShowSettings()
        {
            var customUIService = ServiceLocator.Current.GetInstance<ICustomUIService>();
            return customUIService.CanShow(this.SolutionPortalObject.SolutionParts);
        }

        private void ShowAssociatedSettingsUI()
        {
            var customUIService = ServiceLocator.Current.GetInstance<ICustomUIService>();
            customUIService.Show(this.SolutionPortalObject.Name, this.SolutionPortalObject.SolutionParts, false);
        }

        private IPortalObject[] GetPortalObjects()
        {
            // Despite the variable's name, this holds portal objects. Distinct collapses parts
            // whose first member is the same object.
            var portalobjectIds = this.SolutionPortalObject.SolutionParts.Select(this.GetMemberPortalObject).Distinct().ToArray();
            return portalobjectIds;
        }

        private IPortalObject GetMemberPortalObject(SolutionPart solutionPart)
        {
            // Only the part's first member counts. First throws if the part has no members or the
            // repository has no entity with that Id.
            return this.portalObjectRepository.Get(x => x.Id == solutionPart.Members.First().MemberId).First();
        }
    }
}
