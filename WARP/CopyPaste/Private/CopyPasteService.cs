/*
 * Copies selected workspace models to the clipboard and pastes them back as new objects. CopyAsync
 * refuses the whole copy if any selected object is blocked, drops selected connections and re-adds
 * only those whose two ends are both copied, and gathers the solutions whose every member is among
 * the copied devices. PasteAsync reads the clipboard data, binds models to portal objects, gives
 * them new ids, and records each old id against its new one. It uses that table to rewire solution
 * and connection references, restores devices, tools and names, and registers everything. It then
 * offsets positions and z-order so pasted items do not sit on existing ones, and selects them. The
 * order matters: ids are translated before solutions and connections are reconnected, because both
 * look up objects by translated id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Extensions;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Naming;
using TelriRa.AutomationPortal.Api.Notifications;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Api.Workspace.Models;
using TelriRa.AutomationPortal.Data;
using TelriRa.AutomationPortal.Workspace;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.CopyPaste.Private
{
    [Export(typeof(ICopyPasteService))]
    internal class CopyPasteService : ICopyPasteService
    {
        /// <summary>
        /// Step added to both Left and Top while a pasted device lies within 1 pixel of an existing
        /// device's position; e.g. pasting at (100,100) onto an occupied (100,100) moves it to
        /// (140,140), then (180,180) if that is also taken.
        /// </summary>
        private const int cascadeOffsetPixels = 40;

        private readonly IClipboardService clipboard;
        private readonly IRepository<IPortalObject> repository;
        private readonly IRepository<ModelBase> modelBaseRepository;
        private readonly IDeviceService deviceService;
        private readonly IExternalToolService externalToolService;
        private readonly IWorkSpaceSelectionService regionalSelectionService;
        private readonly INotificationsService notificationsService;
        private readonly IConnectionsService connectionsService;
        /// <summary>
        /// Providers indexed by the type each one supports; PasteAsync looks one up by the runtime
        /// type of a pasted object's device.
        /// </summary>
        private readonly TypeBasedProviders<IPortalObjectCreatorProvider> commandProviders;
        private readonly IUniqueNameCreator uniqueNameCreator;
        private readonly IPortalObjectMutatorService mutatorService;
        private readonly IIssueService issueService;

        [ImportingConstructor]
        public CopyPasteService(
            IClipboardService clipboard,
            IRepository<IPortalObject> portalObjectRepository,
            IModelBaseRepository modelBaseRepository,
            IDeviceService deviceService,
            IExternalToolService externalToolService,
            [ImportMany] IEnumerable<IPortalObjectCreatorProvider> commandProviders,
            IWorkSpaceSelectionService regionalSelectionService,
            INotificationsService notificationsService,
            IConnectionsService connectionsService,
            IUniqueNameCreator uniqueNameCreator,
            IPortalObjectMutatorService mutatorService,
            IIssueService issueService)
        {
            this.clipboard = clipboard;
            this.repository = portalObjectRepository;
            this.modelBaseRepository = modelBaseRepository;
            this.deviceService = deviceService;
            this.externalToolService = externalToolService;
            this.regionalSelectionService = regionalSelectionService;
            this.notificationsService = notificationsService;
            this.connectionsService = connectionsService;
            this.uniqueNameCreator = uniqueNameCreator;
            this.mutatorService = mutatorService;
            this.issueService = issueService;
            this.commandProviders = new TypeBasedProviders<IPortalObjectCreatorProvider>(commandProviders, provider => provider.SupportedType);
        }

        /// <inheritdoc/>
        public async Task CopyAsync(IEnumerable<ModelBase> modelBases)
        {
            // Materialized once because the sequence is enumerated several times below (CanCopy,
            // Except, solution lookup, concatenation).
            modelBases = modelBases.ToList();

            // Should we copy the items at all?
            if (!CanCopy(modelBases))
                return;

            // Connections are only copied when both of their ends are copied
            var connections = modelBases.OfType<Workspace.Private.Models.Connection>();
            // Selected connections are removed here and only re-added by
            // GetConnectionsBetweenModels when both connectors belong to copied models, so a
            // connection selected with only one end is not copied.
            modelBases = modelBases.Except(connections).ToArray();

            // Should we clone the solution parts associated with these items?
            List<IPortalObject> solutionsToClone = GetPortalObjectsWithConnectedSolution(modelBases);

            // Connections between the copied items should also be added to copy collection
            List<ModelBase> connectionsBetweenModels = GetConnectionsBetweenModels(modelBases);

            // Store it on the clipboard
            await clipboard.SetDataAsync(modelBases.Concat(connectionsBetweenModels).ToArray(), solutionsToClone.ToArray());
        }

        /// <inheritdoc/>
        public async Task PasteAsync()
        {
            // Get the items from the clipboard
            var clipboardData = await clipboard.GetDataAsync();

            // Associate the model objects with their portal objects
            SetPortalObjects(clipboardData.ModelObjects, clipboardData.PortalObjects);

            // Give the pasted portal objects new ids and remember which old id each replaces
            var idTranslations = CreateTranslationsTable(clipboardData.ModelObjects);

            // Same thing for all solution references that can be found on devices and solutions
            ReconnectSolutionsToPortalObjects(clipboardData.PortalObjects, idTranslations);

            // Restore the devices for all the parts of the object we are about to paste
            SetDevices(clipboardData.PortalObjects);

            // Copy the external tool references from the original device to this clone
            foreach (var portalObject in clipboardData.PortalObjects)
                SetExternalToolsOnDevice(portalObject);

            // Connect connections to items
            ReconnectModelObjectsToPortalObjects(clipboardData.ModelObjects, idTranslations);

            // We create new names for the pasted items
            CreateNamesFromExisting(clipboardData.PortalObjects);

            // Inform repository sets
            repository.AddRange(clipboardData.PortalObjects);

            // Put them into the document workspace
            foreach (var portalObject in clipboardData.PortalObjects)
            {
                // Do we have external knowledge about this portal object type?
                if (portalObject.Device != null)
                {
                    // The provider for the device's runtime type is told the object was pasted,
                    // after the object has been added to the repository.
                    commandProviders.Provide(portalObject.Device.GetType(), true).OnCopied(portalObject);
                }

                // Are we calculating and keeping track of issues?
                if (portalObject is IHaveIssues issueTracked)
                    issueService.Register(issueTracked);

                // Mutate for changes required by any linked objects
                await mutatorService.MutateOnPasteAsync(portalObject);
            }

            // Indicate that we have placed new items into the workspace
            foreach (var item in clipboardData.ModelObjects)
                modelBaseRepository.Add(item);

            // We should avoid slamming the copied devices on top of existing devices
            ReasonableZIndexes(clipboardData);

            // Select what is pasted
            regionalSelectionService.UpdateSelection(clipboardData.PortalObjects);
        }

        /// <summary>
        /// Stops at the first object that is unique or involved in a build, so one blocked object
        /// cancels the whole copy; only the building case raises a notification.
        /// </summary>
        private bool CanCopy(IEnumerable<ModelBase> modelBases)
        {
            foreach (var portalObject in modelBases.Select(x => x.PortalObject))
            {
                if (IsUniqueDevice(portalObject))
                    return false;

                if (PreventCopyingWhenDeviceIsBuilding(portalObject))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Objects without a device are never treated as unique.
        /// </summary>
        private bool IsUniqueDevice(IPortalObject portalObject)
        {
            var device = portalObject.Device;

            if (device == null)
                return false;

            return portalObject.Device.IsUnique;
        }

        /// <summary>
        /// Checks every object reachable through connections, and the object itself, for an ongoing
        /// build; when it finds one it warns the user about this object and returns true so CanCopy
        /// refuses the copy.
        /// </summary>
        private bool PreventCopyingWhenDeviceIsBuilding(IPortalObject portalObject)
        {
            var buildables = connectionsService.GetAllConnectedObjects(portalObject).OfType<IBuildable>();

            bool isBuilding = buildables.Any(x => x.IsBuilding);
            if (!isBuilding && portalObject is IBuildable buildable)
                isBuilding |= buildable.IsBuilding;

            if (!isBuilding)
                return false;

            notificationsService.Notify(
                portalObject,
                string.Format(ApplicationTexts.DeviceIsBuildingFormat, portalObject.Name),
                string.Format(ApplicationTexts.CantCopyBecauseDeviceIsBuildingMessageFormat, portalObject.Name),
                IssueType.Warning);

            return true;
        }

        /// <summary>
        /// Existing names are read before the pasted objects are added to the repository; each
        /// generated name is appended to the list so two pasted objects with the same name still
        /// get distinct copy names.
        /// </summary>
        private void CreateNamesFromExisting(IEnumerable<IPortalObject> portalObjects)
        {
            var existingNames = repository.GetOfType<IPortalObject>()
                                          .Select(x => x.Name)
                                          .ToList();

            foreach (var portalObject in portalObjects.Where(x => !string.IsNullOrWhiteSpace(x.Name)))
            {
                // Objects with empty or whitespace names keep them unchanged; the last argument
                // tells the name creator whether the object is a device portal object.
                portalObject.Name = uniqueNameCreator.CreateCopy(portalObject.Name, existingNames, portalObject is IDevicePortalObject);
                existingNames.Add(portalObject.Name);
            }
        }

        /// <summary>
        /// Shifts pasted lines and devices away from identical positions of items already in the
        /// model repository, and raises each pasted device above the existing z-order.
        /// </summary>
        private void ReasonableZIndexes(ClipboardItemsData clipboardData)
        {
            foreach (var item in clipboardData.ModelObjects.OfType<Line>())
            {
                // The existing line positions are re-read for every pasted line, so they reflect
                // the repository's current contents.
                var existingLines = modelBaseRepository.GetOfType<Line>().Select(x => (x.Start, x.End)).ToArray();

                while (existingLines.Any(x => x.Start.IsEffectivelyEqual(item.Start) && x.End.IsEffectivelyEqual(item.End)))
                {
                    // Both ends move by the same 20 pixel vector, keeping the line's length and
                    // direction; e.g. (0,0)-(50,0) becomes (20,20)-(70,20).
                    item.Start = Point.Add(item.Start, new Vector(20, 20));
                    item.End = Point.Add(item.End, new Vector(20, 20));
                }
            }

            // First of all we start with the highest z-index from existing controls and offset them by 1
            var copiedItems = clipboardData.ModelObjects.OfType<IWorkspaceDevice>();

            foreach (var copiedItem in copiedItems)
            {
                // One above the highest z-index among workspace devices in the repository,
                // recomputed for each pasted item; e.g. an existing maximum of 5 gives 6.
                copiedItem.ZIndex = modelBaseRepository.GetOfType<IWorkspaceDevice>()
                                               .Max(x => x.ZIndex) + 1;

                var existingPositions = modelBaseRepository.GetOfType<IWorkspaceDevice>()
                                                           .Select(x => (x.Left, x.Top))
                                                           .ToArray();

                // Then we cascade the positions until we are unique
                while (existingPositions.Any(x => Math.Abs(x.Item1 - copiedItem.Left) < 1 && Math.Abs(x.Item2 - copiedItem.Top) < 1))
                {
                    copiedItem.Left += cascadeOffsetPixels;
                    copiedItem.Top += cascadeOffsetPixels;
                }
            }
        }

        /// <summary>
        /// Collects the solutions to copy alongside the devices: for each solution referenced by a
        /// copied device, it is kept only if every member of every part is one of the copied
        /// devices.
        /// </summary>
        private List<IPortalObject> GetPortalObjectsWithConnectedSolution(IEnumerable<ModelBase> modelBaseCollection)
        {
            var result = new List<IPortalObject>();

            List<ModelBase> modelBases = modelBaseCollection.ToList();

            var selection = modelBases.Select(x => x.PortalObject).OfType<IDevicePortalObject>();

            foreach (var item in selection)
            {
                foreach (var portalObject in item.SolutionPartReferences.Select(GetFirstPortalObject))
                {
                    // A solution referenced by several copied devices is checked and added only
                    // once.
                    if (result.Contains(portalObject))
                        continue;

                    // E.g. for a solution with members A and B, copying A alone leaves B outside
                    // copiedDevices and the solution is skipped; copying A and B clones it.
                    var copiedDevices = modelBases.Select(x => x.PortalObject).OfType<IDevicePortalObject>();

                    // A solution whose members are all copied should be cloned as well
                    if (!((SolutionPortalObject)portalObject).SolutionParts.Any(
                            part => part.Members.Any(
                                member => copiedDevices.All(x => x.Id != member.MemberId))))
                        result.Add(repository.Get(x => x.Id == portalObject.Id).First());
                }
            }

            return result;
        }

        /// <summary>
        /// Gives each pasted portal object a fresh id and records old id to new id; e.g. devices A
        /// and B produce {A→A', B→B'}. Models with no portal object only get a new model id and no
        /// entry.
        /// </summary>
        private static Dictionary<Guid, Guid> CreateTranslationsTable(ModelBase[] clipboardItems)
        {
            var translations = new Dictionary<Guid, Guid>();

            for (int i = 0; i < clipboardItems.Length; ++i)
            {
                var item = clipboardItems[i];

                // Items that are connected to nothing don't have any object be associated with them
                if (item.PortalObject == null)
                {
                    item.Id = Guid.NewGuid();
                    continue;
                }

                // Assign the PortalObject a new id
                var newId = Guid.NewGuid();
                translations[item.PortalObject.Id] = newId;
                item.PortalObject.Id = newId;
            }

            return translations;
        }

        /// <summary>
        /// Resolves a solution reference to the first repository object whose id equals the
        /// referenced solution id; First throws if there is none.
        /// </summary>
        private IPortalObject GetFirstPortalObject(SolutionPartReference partReference)
            => repository.Get(x => x.Id == partReference.SolutionId).First();

        /// <summary>
        /// Matches connectors against model ids, so a connection is kept only when both its source
        /// and destination objects are among the copied models; connections already in the set are
        /// excluded to avoid duplicates.
        /// </summary>
        private List<ModelBase> GetConnectionsBetweenModels(IEnumerable<ModelBase> modelBases)
            => modelBaseRepository.GetOfType<Workspace.Private.Models.Connection>()
                                  .Where(x => modelBases.Any(y => y.Id == x.DestinationConnector.PortalObject.Id))
                                  .Where(x => modelBases.Any(y => y.Id == x.SourceConnector.PortalObject.Id))
                                  .Except<ModelBase>(modelBases)
                                  .ToList();

        /// <summary>
        /// Pairs each model with the portal object that carries the same id on the clipboard; First
        /// throws if a model has no matching object.
        /// </summary>
        private static void SetPortalObjects(IEnumerable<ModelBase> modelObjects, IEnumerable<IPortalObject> portalObjects)
        {
            portalObjects = portalObjects.ToArray();

            foreach (var modelBase in modelObjects)
                modelBase.PortalObject = portalObjects.First(x => x.Id == modelBase.Id);
        }

        private void SetExternalToolsOnDevice(IPortalObject portalObject)
        {
            // Only objects exposing file paths get external tools, with those paths passed as the
            // tool arguments.
            if (portalObject is IHaveFilePaths fileSource)
            {
                externalToolService.AddExternalTools(portalObject, new ExternalToolArgs { Args = fileSource.FilePaths.ToArray() });
            }
        }

        /// <summary>
        /// Rewires pasted connections to the pasted portal objects; connector ids are still the old
        /// ids, so each is translated through the table and matched against model ids. Indexing the
        /// dictionary throws if a connector's old id has no entry.
        /// </summary>
        private void ReconnectModelObjectsToPortalObjects(ModelBase[] modelObjects, Dictionary<Guid, Guid> idTranslations)
        {
            // Connectors should know to which portal objects they are connected to

            foreach (var connection in modelObjects.OfType<Workspace.Private.Models.Connection>())
            {
                connection.SourceConnector.PortalObject = modelObjects.First(x => x.Id == idTranslations[connection.SourceConnector.Id]).PortalObject;
                connection.DestinationConnector.PortalObject = modelObjects.First(x => x.Id == idTranslations[connection.DestinationConnector.Id]).PortalObject;
                // Unlike the connector lookups above, this resolver matches the id it is given
                // without translating it.
                connection.AttachToPortalObjects(id => modelObjects.First(x => x.Id == id).PortalObject);
            }

            // Restore items associated with the copied portal objects (the connectors are objects of this type)
            foreach (var item in modelObjects.Select(x => x.PortalObject).OfType<ConnectionObject>())
                ((PortalObject)item).AttachToPortalObjects(id => modelObjects.First(x => x.Id == idTranslations[id]).PortalObject);
        }

        /// <summary>
        /// Gives each pasted solution a new id, translates its member ids, and retargets the
        /// members' references from the old solution id to the new one. Afterwards every pasted
        /// device keeps only the references that were retargeted, dropping references to solutions
        /// that were not copied.
        /// </summary>
        private void ReconnectSolutionsToPortalObjects(IEnumerable<IPortalObject> copiedPortalObjects, Dictionary<Guid, Guid> idTranslations)
        {
            // Track which solutions were copied and map them against the new ones
            var solutionTranslations = new List<SolutionPartReference>();

            foreach (var item in copiedPortalObjects.OfType<SolutionPortalObject>())
            {
                var newSolutionId = Guid.NewGuid();

                foreach (var solutionPart in item.SolutionParts)
                {
                    foreach (var member in solutionPart.Members)
                    {
                        // We should assign a new ID to the member in this solution part that is connected to the copied object
                        member.MemberId = idTranslations[member.MemberId];

                        // Point the member's references to this solution at its new id
                        var usedSolutions = ((IDevicePortalObject)copiedPortalObjects.First(x => x.Id == member.MemberId)).SolutionPartReferences.Where(x => x.SolutionId == item.Id);
                        foreach (var usedSolution in usedSolutions)
                        {
                            solutionTranslations.Add(usedSolution);
                            usedSolution.SolutionId = newSolutionId;
                        }
                    }
                }

                item.Id = newSolutionId;
            }

            foreach (var item in copiedPortalObjects.OfType<IDevicePortalObject>())
            {
                // List.Contains decides membership, so only references recorded during retargeting
                // survive.
                item.SolutionPartReferences.RemoveAll(x => !solutionTranslations.Contains(x));
            }
        }

        /// <summary>
        /// Looks up the device for every object with a device id and recurses into sub-objects; the
        /// recursion only descends into objects that have a device id themselves.
        /// </summary>
        private void SetDevices(IEnumerable<IPortalObject> portalObjects)
        {
            foreach (var item in portalObjects.Where(x => x.DeviceId != null))
            {
                item.Device = deviceService.Get(item.DeviceId, true);

                if (item is IHasSubPortalObjects hasSubPortalObjects)
                    SetDevices(hasSubPortalObjects.SubPortalObjects);
            }
        }
    }
}
