namespace TelriRa.AutomationPortal.Api.Builder
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using AutomationSolution;
    using Data;
    using Devices;
    using Repository;
    using Script;

    /// <summary>
    /// The solution builder, exported as <see cref="ISolutionBuilder"/>.
    /// </summary>
    [Export(typeof(ISolutionBuilder))]
    public class SolutionBuilder : ISolutionBuilder
    {
        private readonly IScriptService scriptService;

        private readonly ISolutionsService solutionsService;

        private readonly IDeviceResourceService deviceResourceService;

        private readonly IRepository<IPortalObject> portalObjectRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionBuilder"/> class.
        /// </summary>
        /// <param name="scriptService">
        /// Script service which should be used while generating the solution
        /// </param>
        /// <param name="portalObjectRepository">
        /// A portal object repository instance, in which the portal objects reside.
        /// </param>
        /// <param name="solutionsService">
        /// The solutions service containing the objects
        /// </param>
        /// <param name="deviceResourceService">
        /// Resource service used while generating solutions.
        /// </param>
        [ImportingConstructor]
        public SolutionBuilder(
            IScriptService scriptService,
            IRepository<IPortalObject> portalObjectRepository,
            ISolutionsService solutionsService,
            IDeviceResourceService deviceResourceService)
        {
            this.scriptService = scriptService;
            this.solutionsService = solutionsService;
            this.deviceResourceService = deviceResourceService;
            this.portalObjectRepository = portalObjectRepository;
        }

        /// <summary>
        /// Generates the specified <paramref name="devicePortalObject"/>
        /// and pre-processes. This includes both the <see cref="IDevicePortalObject"/>
        /// itself and its <see cref="SolutionPart"/>s
        /// using the specified <paramref name="builder"/> context and building it for
        /// the specified <paramref name="target"/>.
        /// </summary>
        /// <param name="builder">The builder context to be used for building.</param>
        /// <param name="devicePortalObject">The device portal object to be built.</param>
        /// <param name="target">The target for this build i.e. e.g. simulation.</param>
        public void SetSolutionData(IBuilder builder, IDevicePortalObject devicePortalObject, string target)
        {
            // A null device leaves everything unchanged.
            if (devicePortalObject == null)
            {
                return;
            }

            // Copied to an array so Remove calls in the loop work on a fixed list; the
            // shared-object check also looks only at these parts.
            var referencedParts =
                this.solutionsService.GetReferencedSolutionParts(devicePortalObject)
                .OfType<SolutionPart>().ToArray();

            for (int i = 0; i < referencedParts.Length; i++)
            {
                var referencedPart = referencedParts[i];

                // Parts of other targets keep their flags and actions untouched.
                if (referencedPart.Target != target)
                {
                    continue;
                }

                // The next line dereferences the result, so every referenced part must list this
                // device as a member.
                var portalObject = referencedPart.Members.FirstOrDefault(
                    d => d.MemberId == devicePortalObject.Id);

                if (portalObject.IsBuilt && !referencedPart.IsDeleted && !portalObject.RequiresRegenerate)
                {
                    // The Solution Part member has already been built and nothing has
                    // changed, so nothing we need to do here.
                    continue;
                }

                if (!portalObject.IsBuilt && referencedPart.IsDeleted)
                {
                    // The SolutionPart member hasn't been built but is set to delete so
                    // it's not part of the Solution Part anymore so lets remove it
                    // from the collection
                    this.solutionsService.Remove(referencedPart.ParentSolutionObject);
                    continue;
                }

                // From here the part is deleted but built, needs a regenerate, or is unbuilt; a
                // fresh part carries only Files and parent, and gets properties below.
                var solutionPart = new SolutionPart
                {
                    Files = referencedPart.Files,
                    ParentSolutionObject = referencedPart.ParentSolutionObject
                };

                var scriptRunner = this.scriptService.GetScriptRunner(solutionPart);

                if (referencedPart.IsDeleted || portalObject.RequiresRegenerate)
                {
                    var undoScriptActions = GetScriptActionsThatHasChanged(
                        referencedPart,
                        referencedParts);

                    // Undo all the script actions that the solution part member has
                    // performed.
                    scriptRunner.UndoScriptActions(undoScriptActions);
                    // Cleared after the undo, so the next run records only its own actions.
                    referencedPart.GeneratedScriptActions.Clear();

                    // The regenerate case then runs the script again below, because IsBuilt is now
                    // false.
                    referencedPart.IsBuilt = false;
                    portalObject.IsBuilt = false;

                    if (referencedPart.IsDeleted)
                    {
                        // We have undone everything now,
                        // so lets remove the object from the collection
                        this.solutionsService.Remove(referencedPart.ParentSolutionObject);
                    }

                    // If no other built solution part of the same type remains for this
                    // target, the shared objects are deleted
                    if (!this.portalObjectRepository.GetAll().OfType<SolutionPortalObject>()
                            .Where(
                                d => d.SolutionTypeName
                                     == referencedPart.ParentSolutionObject.SolutionTypeName)
                            .ToArray()
                            .SelectMany(d => d.SolutionParts)
                            .Any(
                                d => referencedParts.Contains(d)
                                     && d.Target == target
                                     && d.IsBuilt
                                     && !d.IsDeleted))
                    {
                        builder.DeleteSharedObjects(
                            devicePortalObject,
                            referencedPart.ParentSolutionObject);
                    }

                    // Returns this part's actions, except shared actions that another non-deleted
                    // part also produced with the same result. For example, with actions x
                    // (shared) and y, where another part produced x as well, only y is undone.
                    ScriptActionInfo[] GetScriptActionsThatHasChanged(
                        SolutionPart part,
                        IReadOnlyList<SolutionPart> parts)
                    {
                        var relevantParts = parts.Where(d => !d.IsDeleted).Except(new[] { part });

                        var scriptActions =
                            relevantParts.SelectMany(d => d.GeneratedScriptActions).ToArray();

                        return part.GeneratedScriptActions.Where(
                            d => !d.Shared || scriptActions.Count(d.HasSameResult) == 0).ToArray();
                    }
                }

                // Deleted parts stop here; regenerated parts go on, because IsBuilt was just
                // cleared.
                if (referencedPart.IsDeleted || portalObject.IsBuilt)
                {
                    // The part is set to be deleted or is already built, so no need to
                    // do anything more with this part!
                    continue;
                }

                // The properties of every part of the parent solution go to the runner, not only
                // this part's.
                foreach (var property in referencedPart.ParentSolutionObject.SolutionParts.SelectMany(
                    d => d.Properties))
                {
                    scriptRunner.AddScriptProperty(property.Name, property.Value);
                    solutionPart.Properties.Add(property);
                }

                // Script files take precedence over the inline Script; paths resolve against the
                // parent solution's device.
                if (referencedPart.RelativeScriptSourcePaths.Any())
                {
                    var absoluteSourcePaths = referencedPart.RelativeScriptSourcePaths.Select(
                        d => this.deviceResourceService.GetAbsoluteResourcePath(
                            d,
                            referencedPart.ParentSolutionObject.Device));

                    scriptRunner.RunScript(absoluteSourcePaths);
                }
                else
                {
                    scriptRunner.RunScript(referencedPart.Script);
                }

                // Recorded so a later delete or regenerate can undo exactly these actions.
                referencedPart.GeneratedScriptActions.AddRange(
                    scriptRunner.GetScriptActionInfos().OfType<ScriptActionInfo>());

                // Set only after the script ran; if it throws, the flags stay as they were and the
                // part runs again next time.
                referencedPart.IsBuilt = true;
                portalObject.IsBuilt = true;
                portalObject.RequiresRegenerate = false;
            }
        }
    }
}
