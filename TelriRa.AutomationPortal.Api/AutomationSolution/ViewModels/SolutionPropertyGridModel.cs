/*
 * Shows the solution portal object's Name in the property grid under the identification category,
 * reading and writing straight through Model. The export lets composition find it as an
 * IPropertyGridModel.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

namespace TelriRa.AutomationPortal.Api.AutomationSolution.ViewModels
{
    [Export(typeof(IPropertyGridModel))]
    public class SolutionPropertyGridModel : PropertyGridModel<SolutionPortalObject>
    {
        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        [CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get { return this.Model.Name; }
            set { this.Model.Name = value; }
        }
    }
}
