/*
 * Records that one or more models were deleted; undoing it puts those same models back through the
 * project's model repository.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{ 
    public class UndoDelete : UndoUnitBase
    {
        private readonly IList<ModelBase> modelBases;
        private readonly IWorkspaceService workspaceService;

        /// <summary>
        /// This convenience form wraps the single model in a one-item list and uses the localized
        /// delete description.
        /// </summary>
        public UndoDelete(ModelBase modelBase, IWorkspaceService workspaceService) :
            this(Resources.UndoRedoTexts.Localized.UndoDeleteDescription, new List<ModelBase> { modelBase }, workspaceService)
        {
        }

        public UndoDelete(string description, IList<ModelBase> modelBases, IWorkspaceService workspaceService) : base(description)
        {
            this.modelBases = modelBases;
            this.workspaceService = workspaceService;
        }

        protected override void Undo()
        {
            base.Undo();

            // Through the repository, so that the project data (and, by its events, the workspace) get the items back.
            ServiceLocator.Current.GetInstance<IModelBaseRepository>().AddRange(this.modelBases);
        }

        protected override void RegisterRedoInfo()
        {
        }
    }
}
