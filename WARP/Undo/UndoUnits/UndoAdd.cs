/*
 * Records that one or more models were added; undoing it removes those same models from the
 * project's model repository.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
    public class UndoAdd : UndoUnitBase
    {
        private readonly IList<ModelBase> modelBases;
        private readonly IWorkspaceService workspaceService;

        /// <summary>
        /// This convenience form wraps the single model in a one-item list and uses the localized
        /// add description.
        /// </summary>
        public UndoAdd(ModelBase modelBase, IWorkspaceService workspaceService) :
            this(Resources.UndoRedoTexts.Localized.UndoAddDescription, new List<ModelBase>{modelBase}, workspaceService)
        {
        }

        public UndoAdd(string description, IList<ModelBase> modelBases, IWorkspaceService workspaceService) : base(description)
        {
            this.modelBases = modelBases;
            this.workspaceService = workspaceService;
        }

        protected override void Undo()
        {
            base.Undo();

            // Through the repository, so that the project data (and, by its events, the workspace) lose the items too.
            ServiceLocator.Current.GetInstance<IModelBaseRepository>().RemoveRange(this.modelBases);
        }

        protected override void RegisterRedoInfo()
        {
        }
    }
}
