/*
 * Places a solution part in the variable tree. The context is named and imaged after the part's
 * parent solution object, and an observer copies each rename of that object into Name.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Variables.Interfaces;
using Cinch;

namespace TelriRa.AutomationPortal.Variables.ViewModels.Contexts
{
    internal class SolutionPartVariableContext : VariableContext
    {
        /// <summary>
        /// Held in a field so the registration on the parent solution object's Name stays
        /// referenced for this context's lifetime.
        /// </summary>
        private readonly PropertyObserver<IPortalObject> observer;

        public SolutionPartVariableContext(ISolutionPart solutionPart, IVariableContext parentContext)
            : base(solutionPart.ParentSolutionObject.Name, solutionPart.ParentSolutionObject.ImageUri, parentContext)
        {
            observer = new PropertyObserver<IPortalObject>(solutionPart.ParentSolutionObject)
                .RegisterHandler(o => o.Name, OnModelNameChanged);
        }

        private void OnModelNameChanged(IPortalObject portalObject)
        {
            Name = portalObject.Name;
        }
    }
}
