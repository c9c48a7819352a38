using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Workspace;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{ 
    public class UndoDelete : UndoUnitBase
    {
        private readonly IList<ModelBase> modelBases;
        private readonly IWorkspaceService workspaceService;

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

            this.workspaceService.AddNewItems(this.modelBases);
        }

        protected override void RegisterRedoInfo()
        {
        }
    }
}
