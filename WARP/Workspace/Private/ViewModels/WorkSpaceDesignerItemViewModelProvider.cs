/*
 * Decides how a ModelBase becomes a designer item view model. Every implementation provider
 * exported through MEF is collected, and the first whose SupportsModel accepts the model builds
 * it. Order follows the imported sequence, so when several providers accept a model, the earliest
 * wins.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    [Export(typeof (IWorkSpaceDesignerItemViewModelProvider))]
    internal class WorkSpaceDesignerItemViewModelProvider : IWorkSpaceDesignerItemViewModelProvider
    {
        private readonly IEnumerable<IWorkSpaceDesignerItemViewModelImplementationProvider> workSpaceDesignerItemViewModelImplementationProviders;

        [ImportingConstructor]
        public WorkSpaceDesignerItemViewModelProvider([ImportMany]IEnumerable<IWorkSpaceDesignerItemViewModelImplementationProvider> workSpaceDesignerItemViewModelImplementationProviders)
        {
            this.workSpaceDesignerItemViewModelImplementationProviders = workSpaceDesignerItemViewModelImplementationProviders;
        }

        public IWorkSpaceDesignerItemViewModel Provide(ModelBase model)
        {
            Assert.IsNotNull(model, nameof(model));

            // FirstOrDefault stops at the first match, so later providers are never asked.
            IWorkSpaceDesignerItemViewModelImplementationProvider implProvider =
                workSpaceDesignerItemViewModelImplementationProviders.FirstOrDefault(
                    x => x.SupportsModel(model));

            // When no provider accepts the model, this throws an ArgumentException naming the
            // model's runtime type, for example a model type that no provider registered.
            if (implProvider == null)
            {
                throw new ArgumentException("No provider for model of type '" + model.GetType() + "' added.");
            }

            return implProvider.Provide(model);
        }
    }
}
