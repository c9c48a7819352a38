using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Workspace;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
    public class UndoAdd : UndoUnitBase
    {
        private readonly IList<ModelBase> modelBases;
        private readonly IWorkspaceService workspaceService;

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

            this.workspaceService.RemoveOldItems(this.modelBases);
        }

        protected override void RegisterRedoInfo()
        {
        }
    }
}
