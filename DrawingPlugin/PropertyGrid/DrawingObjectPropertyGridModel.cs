/*
 * Property grid model for DrawingPortalObject, exported through MEF. It exposes only the object's
 * Name, under localized Identification category and display-name texts, and reads and writes the
 * model directly. SetModel throws ArgumentNullException for a null object before handing it to the
 * base.
 */
namespace TelriRa.DrawingPlugin.PropertyGrid
{
    using System;
    using System.ComponentModel.Composition;
    using TelriRa.AutomationPortal.Api;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.PropertyGrid;
    using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

	[Export(typeof(IPropertyGridModel))]
	internal class DrawingObjectPropertyGridModel : PropertyGridModel<DrawingPortalObject>
	{
		[CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Identification), typeof(ApiTexts))]
		[DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Name), typeof(ApiTexts))]
		public string Name
		{
			get { return this.Model.Name; }
			set { this.Model.Name = value; }
		}

		public override void SetModel(IPortalObject portalObject)
		{
			if (portalObject == null)
			{
				throw new ArgumentNullException("portalObject");
			}

			base.SetModel(portalObject);
		}
	}
}
