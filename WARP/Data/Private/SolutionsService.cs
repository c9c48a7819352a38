/*
 * Adds solution definitions from a device to the portal repository, and keeps the solution parts,
 * the device references to them and their build and regenerate flags consistent.
 * AddSolutionsToDevicePortalObject copies each part of a definition, fills its properties and
 * variables, and lets the user adjust the parts and pick a device for each one. It then links each
 * part to its device through a member and a SolutionPartReference, stores the solution in the
 * repository and only afterwards raises SolutionPartAdded. Later lookups go the other way: from a
 * device's references to the solution object with that Id, and then to the part inside it.
 * Repository change events, which the constructor subscribes to, mark the members of affected
 * parts as needing regeneration.
 */
using ActiproSoftware.Windows.Extensions;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Solutions;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.Common.ComponentModel;
using TelriRa.CoDeSysDeviceTypePlugin.AutomationSolution;
using Cinch;
using Microsoft.Practices.Prism.Logging;
using Portal.Api.Contract;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace TelriRa.AutomationPortal.Data.Private
{
   /// <summary>
   /// Exported through MEF as the ISolutionsService; all state lives in the shared repository and
   /// in the two event delegates below.
   /// </summary>
   [Export(typeof(ISolutionsService))]
   internal class SolutionsService : ISolutionsService
   {
      private readonly ILoggerFacade _Logger;
      /// <summary>
      /// Every lookup by Id goes through this repository: solutions, devices and the devices named
      /// by part members.
      /// </summary>
      private readonly IRepository<IPortalObject> _PortalObjectRepository;
      private readonly IDeviceResourceService _DeviceResourceService;
      private readonly IVariableService _VariableService;
      private readonly IMessageBoxService _MessageBoxService;
      private readonly ICustomUIService _CustomUIService;
      /// <summary>
      /// Decides which devices a solution or a part may be placed on, and asks the user when more
      /// than one device fits.
      /// </summary>
      private readonly ISolutionPartTargetSelectorService _SolutionPartTargetSelectorService;
      private readonly IConnectionsService _ConnectionsService;
      private readonly IProjectPropertiesService _ProjectPropertiesService;


      #region SolutionPartAdded
      /// <summary>
      /// Backing delegate for SolutionPartAdded; it is raised only by
      /// AddSolutionsToDevicePortalObject.
      /// </summary>
      private EventHandler<SolutionPartEventArgs> _SolutionPartAdded;
      public event EventHandler<SolutionPartEventArgs> SolutionPartAdded
      {
         add
         {
            EventHandler<SolutionPartEventArgs> oldSolutionPartAdded;
            EventHandler<SolutionPartEventArgs> newSolutionPartAdded;
            // Lock-free subscribe: the field is read, a new combined delegate is built, and the
            // swap only succeeds if no other thread changed the field in the meantime; otherwise
            // the loop retries, so a concurrent subscription is never lost.
            do
            {
               oldSolutionPartAdded = _SolutionPartAdded;
               newSolutionPartAdded = (EventHandler<SolutionPartEventArgs>)Delegate.Combine(oldSolutionPartAdded, value);
            }
            while (Interlocked.CompareExchange(ref _SolutionPartAdded, newSolutionPartAdded, oldSolutionPartAdded) != oldSolutionPartAdded);
         }
         remove
         {
            EventHandler<SolutionPartEventArgs> oldSolutionPartAdded;
            EventHandler<SolutionPartEventArgs> newSolutionPartAdded;
            // Same compare-exchange retry as in add, with Delegate.Remove building the shortened
            // delegate.
            do
            {
               oldSolutionPartAdded = _SolutionPartAdded;
               newSolutionPartAdded = (EventHandler<SolutionPartEventArgs>)Delegate.Remove(oldSolutionPartAdded, value);
            }
            while (Interlocked.CompareExchange(ref _SolutionPartAdded, newSolutionPartAdded, oldSolutionPartAdded) != oldSolutionPartAdded);
         }
      }
      #endregion


      #region SolutionPartRemoved
      /// <summary>
      /// Backing delegate for SolutionPartRemoved, raised by Remove for parts that were never
      /// built; add and remove use the same compare-exchange loop as SolutionPartAdded.
      /// </summary>
      private EventHandler<SolutionPartEventArgs> _SolutionPartRemoved;
      public event EventHandler<SolutionPartEventArgs> SolutionPartRemoved
      {
         add
         {
            EventHandler<SolutionPartEventArgs> oldSolutionPartRemoved;
            EventHandler<SolutionPartEventArgs> newSolutionPartRemoved;
            do
            {
               oldSolutionPartRemoved = _SolutionPartRemoved;
               newSolutionPartRemoved = (EventHandler<SolutionPartEventArgs>)Delegate.Combine(oldSolutionPartRemoved, value);
            }
            while (Interlocked.CompareExchange(ref _SolutionPartRemoved, newSolutionPartRemoved, oldSolutionPartRemoved) != oldSolutionPartRemoved);
         }
         remove
         {
            EventHandler<SolutionPartEventArgs> oldSolutionPartRemoved;
            EventHandler<SolutionPartEventArgs> newSolutionPartRemoved;
            do
            {
               oldSolutionPartRemoved = _SolutionPartRemoved;
               newSolutionPartRemoved = (EventHandler<SolutionPartEventArgs>)Delegate.Remove(oldSolutionPartRemoved, value);
            }
            while (Interlocked.CompareExchange(ref _SolutionPartRemoved, newSolutionPartRemoved, oldSolutionPartRemoved) != oldSolutionPartRemoved);
         }
      }
      #endregion


      /// <summary>
      /// Constructed by MEF with all dependencies, so the repository handlers are attached as soon
      /// as the service exists.
      /// </summary>
      [ImportingConstructor]
      public SolutionsService(ILoggerFacade logger,
                              IRepository<IPortalObject> portalObjectRepository,
                              IDeviceResourceService deviceResourceService,
                              IVariableService variableService,
                              IMessageBoxService messageBoxService,
                              ICustomUIService customUIService,
                              ISolutionPartTargetSelectorService solutionPartTargetSelectorService,
                              IConnectionsService connectionsService,
                              IProjectPropertiesService projectPropertiesService)
      {
         _Logger = logger;
         _PortalObjectRepository = portalObjectRepository;
         _DeviceResourceService = deviceResourceService;
         _VariableService = variableService;
         _MessageBoxService = messageBoxService;
         _CustomUIService = customUIService;
         _SolutionPartTargetSelectorService = solutionPartTargetSelectorService;
         _ConnectionsService = connectionsService;
         _ProjectPropertiesService = projectPropertiesService;

         // Property changes and collection changes in the repository drive the RequiresRegenerate
         // flags; see the two handlers at the end.
         _PortalObjectRepository.EntityPropertyChanged += portalObject_EntityPropertyChanged;
         _PortalObjectRepository.CollectionChanged += portalObject_CollectionChanged;
      }


      /// <summary>
      /// A part's device is the object named by its first member. It throws when the part has no
      /// members, and returns null when no object with that Id is in the repository.
      /// </summary>
      public IPortalObject GetDeviceFromSolutionPart(SolutionPart solutionPart)
      {
         var firstMember = solutionPart.Members.FirstOrDefault();
         if (firstMember == null)
            throw new Exception(SR.Get(SRID.SolutionPartHasNoMembersErrorMessage));
         else
            return _PortalObjectRepository.Get(b => b.Id == firstMember.MemberId).FirstOrDefault();
      }



      public IEnumerable<SolutionProperty> ExtractPropertiesFromFileToSolutionPart(SolutionPart solutionPart, SolutionFile file)
      {
         // The result is a lazy iterator: properties are added to the part only while the caller
         // enumerates it, so a result that is never enumerated changes nothing.
         return ExtractPropertiesFromFilesToSolutionPart(solutionPart, file);
      }


      /// <summary>
      /// Get all the solutionparts referenced by this device.
      /// </summary>
      public IEnumerable<SolutionPart> GetReferencedSolutionParts(IDevicePortalObject devicePortalObject)
      {
         // Deferred iterator: a null device yields an empty sequence, and references whose
         // solution or part no longer exists are skipped without error.
         if (devicePortalObject == null)
            yield break;

         foreach (var solutionPartReference in devicePortalObject.SolutionPartReferences)
         {
            var solutionObject = _PortalObjectRepository.Get(b => b.Id == solutionPartReference.SolutionId).FirstOrDefault();
            if (solutionObject == null)
               continue;

            // The object found by SolutionId is cast directly, so an object with that Id that is
            // not a SolutionPortalObject throws InvalidCastException.
            var solutionPart = ((SolutionPortalObject)solutionObject).SolutionParts.FirstOrDefault(b => b.Id == solutionPartReference.SolutionPartId);
            if (solutionPart == null)
               continue;

            // Each enumeration sets the part's parent, which lets callers such as
            // AreAllSolutionPartsConnected reach the sibling parts.
            solutionPart.ParentSolutionObject = solutionObject as SolutionPortalObject;
            yield return solutionPart;
         }
      }


      /// <summary>
      /// Rebuilds the absolute file paths of every referenced part from their relative paths,
      /// resolved against the solution's Device. The settings UI file is included when the part has
      /// one.
      /// </summary>
      public void UpdateSolutionContext(IDevicePortalObject devicePortalObject)
      {
         if (devicePortalObject == null)
            return;

         foreach (var solutionPartReference in devicePortalObject.SolutionPartReferences)
         {
            var solutionObject = _PortalObjectRepository.Get(b => b.Id == solutionPartReference.SolutionId).FirstOrDefault();
            if (solutionObject == null)
               continue;

            var solutionPart = ((SolutionPortalObject)solutionObject).SolutionParts.FirstOrDefault(b => b.Id == solutionPartReference.SolutionPartId);
            if (solutionPart != null)
            {
               foreach (var file in solutionPart.Files)
               {
                  //Add device resource absolute path.
                  file.AbsoluteUri = _DeviceResourceService.GetAbsoluteResourcePath(file.RelativeUri, solutionObject.Device);
               }

               if (solutionPart.SettingsUI != null)
                  solutionPart.SettingsUI.UiFile.AbsoluteUri = _DeviceResourceService.GetAbsoluteResourcePath(solutionPart.SettingsUI.UiFile.RelativeUri, solutionObject.Device);
            }
         }
      }


      /// <summary>
      /// Only devices whose Device implements ISolutionDevice carry solution definitions; for any
      /// other device this returns without doing anything.
      /// </summary>
      public void AddSolutionsFromDevice(IDevicePortalObject devicePortalObject)
      {
         if (devicePortalObject == null)
            return;

         var solutionDevice = devicePortalObject.Device as ISolutionDevice;
         if (solutionDevice == null)
            return;

         var solutions = solutionDevice.Solutions;

         AddSolutionsToDevicePortalObject(solutions, devicePortalObject, devicePortalObject.Device);
      }


      /// <summary>
      /// Any exception is logged and shown to the user instead of propagating. Changes made before
      /// the failure stay in place, including solutions already added in earlier iterations.
      /// </summary>
      public void AddSolutionsToDevicePortalObject(IEnumerable<ISolution> solutions, IDevicePortalObject devicePortalObjectSource, IDevice device = null)
      {
         try
         {
            if (solutions == null)
               return;

            var isLocked = devicePortalObjectSource.IsLocked;
            // It returns without effect when the source is locked, or when no solution has all its
            // required targets available.
            if (isLocked || solutions.All(s => !_SolutionPartTargetSelectorService.HasAllRequiredAvailableTargets(s, devicePortalObjectSource)))
               return;

            // When the source is connected to a master, the master becomes selectedDevice. Names
            // are made unique against its references, and target availability is checked against
            // it.
            var masterDevicePortalObject = (IDevicePortalObject)_ConnectionsService.GetConnectedMaster(devicePortalObjectSource);
            var selectedDevice = masterDevicePortalObject == null ? devicePortalObjectSource : masterDevicePortalObject;

            // The list can hold duplicates, because a device that fits two solutions is added once
            // for each.
            var availableDevices = solutions.SelectMany(s => _SolutionPartTargetSelectorService.GetAvailableTargets(s, devicePortalObjectSource)).ToList();
            IDevicePortalObject targetDevicePortalObject;
            // Target choice: the source itself when it is available; the user's pick when the list
            // has two or more entries; otherwise the single entry. For example, with available
            // devices [A, A], Count is 2, so the selector is still asked. An empty list gives
            // null, and the next step falls back to the source.
            if (availableDevices.Contains(devicePortalObjectSource))
               targetDevicePortalObject = devicePortalObjectSource;
            else if (availableDevices.Count > 1)
               targetDevicePortalObject = _SolutionPartTargetSelectorService.SelectTarget(null, availableDevices);
            else
               targetDevicePortalObject = availableDevices.FirstOrDefault();

            if (targetDevicePortalObject == null)
               targetDevicePortalObject = devicePortalObjectSource;

            foreach (var newSolution in solutions)
            {
               if (!_SolutionPartTargetSelectorService.HasAllRequiredAvailableTargets(newSolution, devicePortalObjectSource))
                  continue;

               // With a master present, the source and selectedDevice differ, so the target is
               // reset to the source for every solution and the earlier choice is ignored.
               targetDevicePortalObject = devicePortalObjectSource == selectedDevice ? targetDevicePortalObject : devicePortalObjectSource;

               var solutionPortalObject = new SolutionPortalObject()
               {
                  Name = CreateUniqueName(selectedDevice.SolutionPartReferences, newSolution.Id),
                  SolutionTypeName = newSolution.Id,
                  Device = (Device)device,
               };

               // Availability is checked against selectedDevice (the master, if any); a solution
               // whose chosen target is not available there is skipped.
               var availableDevicesForSolution = _SolutionPartTargetSelectorService.GetAvailableTargets(newSolution, selectedDevice);
               if (!availableDevicesForSolution.Contains(targetDevicePortalObject))
                  continue;

               var newSolutionParts = new List<SolutionPartEventArgs>();
               var selectableSolutionParts = new List<SolutionPart>();
               foreach (var solutionPart in newSolution.SolutionParts.OfType<SolutionPart>())
               {
                  // The absolute paths must be set here, because the property extraction below
                  // reads each file from AbsoluteUri. The optional device argument is the one
                  // used, and it may be null.
                  foreach (var file in solutionPart.Files)
                  {
                     //Add device resource absolute path.
                     file.AbsoluteUri = _DeviceResourceService.GetAbsoluteResourcePath(file.RelativeUri, device);
                  }

                  // The part is copied from the definition; Properties and Variables are filled
                  // after the object is created, from the definition and from its files.
                  var newSolutionPart = new SolutionPart()
                  {
                     Id = solutionPart.Id,
                     DisplayName = solutionPart.DisplayName,
                     Target = solutionPart.Target,
                     Script = solutionPart.Script,
                     RelativeScriptSourcePaths = solutionPart.RelativeScriptSourcePaths,
                     Files = solutionPart.Files,
                     VariableTypes = solutionPart.VariableTypes,
                     SettingsUI = solutionPart.SettingsUI,
                  };

                  newSolutionPart.ParentSolutionObject = solutionPortalObject;
                  selectableSolutionParts.Add(newSolutionPart);

                  newSolutionPart.Properties.AddRange(solutionPart.Properties);
                  newSolutionPart.Variables.AddRange(CreateVariables(solutionPart));
                  // ToList forces the deferred extraction; without it no file properties would
                  // ever be added to the part.
                  ExtractPropertiesFromFilesToSolutionPart(newSolutionPart, newSolutionPart.Files.ToArray()).ToList();
               }

               // Cancelling the custom UI returns from the whole method, so later solutions in the
               // list are not processed either.
               if (!_CustomUIService.Show(newSolution.Id, selectableSolutionParts, true))
                  return;

               // Maps each selectable part to the device it will live on; a null result means the
               // selection was cancelled, and the method returns.
               var targetDeviceForSolutionParts = _SolutionPartTargetSelectorService.SelectTargets(newSolution, selectableSolutionParts, selectedDevice, targetDevicePortalObject);
               if (targetDeviceForSolutionParts == null)
                  return;

               foreach (var solutionPart in selectableSolutionParts)
               {
                  // Each part receives exactly one member: the device chosen for it.
                  var targetDeviceObject = targetDeviceForSolutionParts[solutionPart];
                  var solutionPartMember = new SolutionPartMember()
                  {
                     MemberId = targetDeviceObject.Id,
                  };

                  solutionPart.Members.Add(solutionPartMember);

                  // When the new member is not marked as built, its device is flagged as needing a
                  // build.
                  if (!solutionPartMember.IsBuilt)
                     targetDeviceObject.IsBuildRequired = true;

                  // The prefix is applied before the uniqueness step, so prefixed values are the
                  // ones compared against the device's existing parts.
                  UpdateProperties(solutionPart.Properties);

                  //Make unique property values unique among the solution parts already referenced by the target device.
                  UpdateSolutionPropertiesWithCurrentSolutionPart(targetDeviceObject, solutionPart.Properties);

                  solutionPortalObject.SolutionParts.Add(solutionPart);

                  // The device references the part by solution Id and part Id.
                  // GetReferencedSolutionParts resolves this pair back to the part later. The
                  // reference is added only after the uniqueness step, so the new part's own
                  // values were not compared with themselves.
                  targetDeviceObject.SolutionPartReferences.Add(new SolutionPartReference()
                  {
                     SolutionId = solutionPortalObject.Id,
                     SolutionPartId = solutionPart.Id
                  });

                  newSolutionParts.Add(new SolutionPartEventArgs(solutionPart, targetDeviceObject));
               }

               _Logger.Debug(string.Format(CultureInfo.InvariantCulture, SRID.SolutionParametersLogMessage, solutionPortalObject.Id, solutionPortalObject.Name));

               // Adding raises the repository's CollectionChanged, but that handler only acts on
               // connection objects.
               _PortalObjectRepository.Add(solutionPortalObject);

               foreach (var deviceObject in targetDeviceForSolutionParts.Values.Cast<DevicePortalObject>())
               {
                  // The cast requires every target to be a DevicePortalObject. The resolver uses
                  // First, so an Id that is missing from the repository throws, and the catch
                  // block below reports it.
                  deviceObject.AttachToPortalObjects(id => _PortalObjectRepository.Get(portalObject => portalObject.Id == id).First());
               }

               //Raise the added events only after the solution has been added to the repository.
               foreach (var newSolutionPart in newSolutionParts)
               {
                  RaiseSolutionPartAddedEvent(newSolutionPart);
               }
            }
         }
         catch (Exception ex)
         {
            // Errors are logged under the load-warning id and shown with the add-solution message
            // followed by the exception text.
            _Logger.Error(SRID.SolutionLoadWarning, ex);

            var errorMessage = SR.Get(SRID.AddNewSolutionErrorMessage) + ex.Message;
            _MessageBoxService.ShowError(errorMessage);
         }
      }


      /// <summary>
      /// For each property marked AppendPrefix, the value is replaced by the ReferencesPrefix
      /// format, filled with the project's object name prefix and the current value. Calling this
      /// twice on the same properties applies the format twice.
      /// </summary>
      private void UpdateProperties(ItemsChangeObservableCollection<SolutionProperty> properties)
      {
         foreach (var solutionProperty in from property in properties where property.AppendPrefix select property)
            solutionProperty.Value = string.Format(CultureInfo.InvariantCulture, SolutionPropertyConstants.ReferencesPrefix, _ProjectPropertiesService.ObjectNamePrefix, solutionProperty.Value);
      }


      public void SetRebuildRequiredForSolutionParts(IDevicePortalObject devicePortalObject, string target = null)
      {
         // A null target selects every referenced part; otherwise only parts whose Target matches
         // exactly.
         var solutionParts = from solutionPart in GetReferencedSolutionParts(devicePortalObject)
                             where target == null ||
                             solutionPart.Target == target
                             select solutionPart;

         foreach (var refSolutionPart in solutionParts)
         {
            // The part and each of its members are marked unbuilt, and the members'
            // RequiresRegenerate is cleared at the same time.
            refSolutionPart.IsBuilt = false;

            foreach (var solutionPartMember in refSolutionPart.Members)
            {
               solutionPartMember.IsBuilt = false;
               solutionPartMember.RequiresRegenerate = false;
            }
         }
      }


      public void SetRequiresRegenerateForSolutionParts(IDevicePortalObject devicePortalObject)
      {
         // Every member of every part the device references is flagged; a null device flags
         // nothing, because the iterator yields nothing.
         foreach (var member in GetReferencedSolutionParts(devicePortalObject).SelectMany(solutionPart => solutionPart.Members))
            member.RequiresRegenerate = true;
      }


      /// <summary>
      /// Finds the device of this part, gets every object connected to that device, and checks that
      /// the device of each sibling part in the same solution is among them. Any part with no
      /// members makes GetDeviceFromSolutionPart throw.
      /// </summary>
      public bool AreAllSolutionPartsConnected(ISolutionPart solutionPart)
      {
         var connectedObjects = _ConnectionsService.GetAllConnectedObjects(GetDeviceFromSolutionPart((SolutionPart)solutionPart) as IDevicePortalObject);
         var solutionPortalObject = (SolutionPortalObject)((SolutionPart)solutionPart).ParentSolutionObject;
         return solutionPortalObject.SolutionParts.All(sol => connectedObjects.Contains(GetDeviceFromSolutionPart(sol)));
      }



      private void UpdateSolutionPropertiesWithCurrentSolutionPart(IDevicePortalObject devicePortalObject, IEnumerable<SolutionProperty> properties)
      {
         // Deferred, so the device's references are enumerated again for each unique property.
         var solutionParts = GetReferencedSolutionParts(devicePortalObject);

         foreach (var property in properties)
         {
            // Only properties flagged UniqueValue are changed; the query below also keeps only
            // unique-flagged properties of the same name.
            if (!property.UniqueValue)
               continue;

            var existingProperties = from solutionPart in solutionParts
                                     from refProperty in solutionPart.Properties
                                     where refProperty.Name == property.Name &&
                                     refProperty.UniqueValue == property.UniqueValue
                                     select refProperty.Value;

            // A suffix is always appended, even when the value does not collide. For example,
            // "Axis" with existing {"Axis1"} becomes "Axis2", and with no existing values it
            // becomes "Axis1".
            property.Value = FindUniqueProperty(property.Value, existingProperties);
         }
      }



      /// <summary>
      /// Tries name1, name2 and so on until no solution named by the given references carries that
      /// name, querying the repository on each try. The result always ends in at least 1.
      /// </summary>
      private string CreateUniqueName(IList<SolutionPartReference> solutionPartReferences, string name)
      {
         var allUniqueNamesUpdated = false;
         var index = 0;

         while (!allUniqueNamesUpdated)
         {
            index += 1;
            var uniqueName = name + index;

            var allSolutionPortalObjects = from soln in solutionPartReferences
                                           from portalObj in _PortalObjectRepository.Get(obj => obj.Id == soln.SolutionId)
                                           select portalObj;

            allUniqueNamesUpdated = allSolutionPortalObjects.All(portalObj => portalObj.Name != uniqueName);
         }

         return name + index;
      }


      /// <summary>
      /// Counts upward from 1 and returns the first baseValue+n that is not among the values. For
      /// example, "Var" with {"Var1","Var2"} gives "Var3".
      /// </summary>
      private string FindUniqueProperty(string baseValue, IEnumerable<string> values)
      {
         var index = 1;
         string result;
         do
         {
            result = baseValue + index++;
         }
         while (values.Any(val => val == result));
         return result;
      }


      /// <summary>
      /// Builds real variables from the part's variable declarations. A declaration whose Type
      /// matches none of the part's VariableTypes is skipped. Otherwise the type is registered as a
      /// struct type, a variable is created with the declared name and property reference, and the
      /// constant flag and initial value are copied onto it.
      /// </summary>
      private List<Variable> CreateVariables(ISolutionPart solutionPart)
      {
         var variables = new List<Variable>();
         var iterator = solutionPart.Variables.GetEnumerator();
         while (iterator.MoveNext())
         {
            var variable = iterator.Current;
            var variableType = solutionPart.VariableTypes.FirstOrDefault(var => var.Type == variable.Type);
            if (variableType == null)
               continue;

            _VariableService.RegisterStructVariableType(variableType as StructVariableType);

            var newVariable = _VariableService.CreateVariable(variableType, variable.Name, variable.SolutionPropertyReferenceName);
            newVariable.IsConstant = variable.IsConstant;
            newVariable.InitialValue = variable.InitialValue;
            variables.Add(newVariable);
         }

         return variables;
      }


      /// <summary>
      /// Lazy iterator: each file's XML is parsed from its AbsoluteUri, and only properties whose
      /// name is not yet on the part are added and yielded. When two files define the same name,
      /// the first file's property is kept.
      /// </summary>
      private IEnumerable<SolutionProperty> ExtractPropertiesFromFilesToSolutionPart(SolutionPart part, params SolutionFile[] files)
      {
         var iterator = files.GetEnumerator();
         while (iterator.MoveNext())
         {
            SolutionFile file = (SolutionFile)iterator.Current;

            var iterator2 = new XmlFileParser() { FilePath = file.AbsoluteUri }.GetProperties().GetEnumerator();
            while (iterator2.MoveNext())
            {
               SolutionProperty property = iterator2.Current;

               if (!part.Properties.All(prop => prop.Name != property.Name))
                  continue;

               part.Properties.Add(property);
               yield return property;
            }

            iterator2.Dispose();
         }
      }


      private void RaiseSolutionPartAddedEvent(SolutionPartEventArgs e)
      {
         // The delegate is copied to a local first, so an unsubscribe on another thread between
         // the null check and the call cannot cause a null invocation.
         var handler = _SolutionPartAdded;
         if (handler != null)
            handler(this, e);
      }


      /// <summary>
      /// Built parts cannot be dropped directly. They are marked IsDeleted and their device is
      /// flagged for a build, and the solution stays in place. Unbuilt parts lose their device
      /// reference and raise SolutionPartRemoved.
      /// </summary>
      public void Remove(SolutionPortalObject solution)
      {
         var result = true;
         foreach (var solutionPart in solution.SolutionParts)
         {
            // First throws when a part has no members.
            var solutionPartMemberId = solutionPart.Members.First().MemberId;

            var deviceObject = _PortalObjectRepository.Get(o => o.Id == solutionPartMemberId).ToList().FirstOrDefault() as IDevicePortalObject;
            if (solutionPart.IsBuilt)
            {
               solutionPart.IsDeleted = true;
               result = false;

               if (deviceObject != null)
                  deviceObject.IsBuildRequired = true;
            }
            else if (deviceObject != null)
            {
               // An unbuilt part whose device no longer exists is left as it is, and no event is
               // raised for it.
               deviceObject.SolutionPartReferences.RemoveAll(i => i.SolutionId == solution.Id && i.SolutionPartId == solutionPart.Id);
               RaiseSolutionPartRemovedEvent(new SolutionPartEventArgs(solutionPart, deviceObject));
            }
         }

         // True only when no member of any part still resolves to an object in the repository.
         var isDeleted = solution.SolutionParts.All(i => i.Members.All(j => _PortalObjectRepository.Get(o => o.Id == j.MemberId).FirstOrDefault() == null));

         // The solution is removed when no part was built, or when none of its member devices
         // exist any more. For example, one built part on an existing device keeps the solution.
         if (result || isDeleted)
         {
            _PortalObjectRepository.Remove(solution);
         }
      }


      /// <summary>
      /// Changes to the Id property are ignored. Any other change on a solution flags all its
      /// members for regeneration. For a device, only an IsLocked change on a device that has a
      /// connected master flags the master's parts.
      /// </summary>
      void portalObject_EntityPropertyChanged(object sender, EntityPropertyChangedEventHandler<IPortalObject> e)
      {
         bool isIdPropertyChange = e.PropertyChangedEventArgs.PropertyName == "Id";
         if (isIdPropertyChange)
            return;

         var model = e.Entity as SolutionPortalObject;
         if (model != null)
         {
            foreach (var solutionPart in model.SolutionParts)
            {
               foreach (var member in solutionPart.Members)
               {
                  member.RequiresRegenerate = true;
               }
            }
         }

         if (!(e.Entity is IDevicePortalObject))
            return;

         // Find master object.
         var deviceObject = _ConnectionsService.GetConnectedMaster(e.Entity) as IDevicePortalObject;

         if (deviceObject == null ||
              e.PropertyChangedEventArgs.PropertyName != "IsLocked")
            return;

         SetRequiresRegenerateForSolutionParts(deviceObject);
      }


      /// <summary>
      /// Changes are ignored while no project is open. Both added and removed items are examined,
      /// but only connection objects count. Each end that is a device gets its referenced parts
      /// flagged for regeneration.
      /// </summary>
      void portalObject_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         //Return when project is not open
         if (!_ProjectPropertiesService.IsProjectOpen)
            return;

         var newItems = e.NewItems ?? new List<IPortalObject>();
         var oldItems = e.OldItems ?? new List<IPortalObject>();
         var solutionParts = newItems.Cast<IPortalObject>().Concat(oldItems.Cast<IPortalObject>()).OfType<IConnectionObject>();

         foreach (var solutionPart in solutionParts)
         {
            if (solutionPart.First.PortalObject is IDevicePortalObject)
               SetRequiresRegenerateForSolutionParts(solutionPart.First.PortalObject as IDevicePortalObject);

            if (solutionPart.Second.PortalObject is IDevicePortalObject)
               SetRequiresRegenerateForSolutionParts(solutionPart.Second.PortalObject as IDevicePortalObject);
         }
      }



      private void RaiseSolutionPartRemovedEvent(SolutionPartEventArgs e)
      {
         // Same local-copy pattern as the added event.
         var handler = _SolutionPartRemoved;
         if (handler != null)
            handler(this, e);
      }
   }
}
