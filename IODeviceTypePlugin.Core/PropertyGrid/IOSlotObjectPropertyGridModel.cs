/*
 * Presents one IOSlotObject in the property grid, and IOPropertyGridModel.Slots makes one of these
 * for each slot. Name passes through to the slot, and Type and Power are read from it.
 */
namespace TelriRa.IODeviceTypePlugin.PropertyGrid
{
  using TelriRa.CoDeSysDeviceTypePlugin.Api;
  using System.ComponentModel;
  using System.ComponentModel.Composition;
  using TelriRa.AutomationPortal.Api;
  using TelriRa.AutomationPortal.Api.PropertyGrid;
  using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
  using System.Diagnostics.CodeAnalysis;

  [Export(typeof(IPropertyGridModel))]
  [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable")]
  internal class IOSlotObjectPropertyGridModel : PropertyGridModel<IOSlotObject>
  {
    /// <summary>
    /// The grid shows Name as read-only, yet the setter still writes through to the slot.
    /// </summary>
    [ReadOnly(true)]
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Identification), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Name), typeof(ApiTexts))]
    public string Name
    {
      get => this.Model.Name;
      set => this.Model.Name = value;
    }

    /// <summary>
    /// Gets the Type associated with this property
    /// </summary>
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Identification), typeof(ApiTexts))]
    public string Type
    {
      // Type is the name of the device in the slot, not the slot's own name.
      get => this.Model.Device.Name;
    }
        
    [ReadOnly(true)]
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Power), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Current), typeof(ApiTexts))]
    public int Power
    {
      get => this.Model.Power;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>The Type of the slot object</returns>
    public override string ToString()
    {
      // Returning Type labels the slot by its device's name wherever the object is shown as text.
      return this.Type;
    }
  }
}
