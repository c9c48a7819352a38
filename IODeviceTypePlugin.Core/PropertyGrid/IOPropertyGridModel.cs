/*
 * Shows an IOObject in the portal's property grid, with an editable name, read-only power values,
 * port lists and a collection of nested slot models. SetModel must run first. It sets the wrapped
 * model and builds the serial and Ethernet port lists once. Slots, by contrast, wraps the current
 * slots again on every read.
 */
namespace TelriRa.IODeviceTypePlugin.PropertyGrid
{
  using TelriRa.CoDeSysDeviceTypePlugin.Api;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.ComponentModel.Composition;
  using TelriRa.AutomationPortal.Api;
  using TelriRa.AutomationPortal.Api.Connection;
  using TelriRa.AutomationPortal.Api.Connection.PropertyGrid;
  using TelriRa.AutomationPortal.Api.Data;
  using TelriRa.AutomationPortal.Api.PropertyGrid;
  using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;

  [Export(typeof(IPropertyGridModel))]
  [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable")]
  internal class IOPropertyGridModel : PropertyGridModel<IOObject>
  {
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Identification), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_Name), typeof(ApiTexts))]
    public string Name
    {
      // Reads and writes go straight to the wrapped IOObject, so an edit in the grid changes the
      // object itself.
      get => this.Model.Name;
      set => this.Model.Name = value;
    }

    [ReadOnly(true)]
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Power), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_TotalCurrent), typeof(ApiTexts))]
    public int PowerConsumption
    {
      get => this.Model.PowerConsumption;
    }
    
    [ReadOnly(true)]
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_Power), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_MaxCurrent), typeof(ApiTexts))]
    public int MaxPower
    {
      // The maximum current shown here is the model's AvailablePower value.
      get => this.Model.AvailablePower;
    }
    
    /// <summary>
    /// SerialPorts is null until SetModel runs. After that it changes only when SetModel runs
    /// again, so ports added to the model later do not appear.
    /// </summary>
    [ReadOnly(true)]
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_PortSettings), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_SerialPorts), typeof(ApiTexts))]
    public List<SerialPortPropertyGridModel> SerialPorts { get; private set; }
    
    [ReadOnly(true)]
    [CategoryResource(nameof(ApiTexts.PropertyGrid_Category_PortSettings), typeof(ApiTexts))]
    [DisplayNameResource(nameof(ApiTexts.PropertyGrid_Property_EthernetPorts), typeof(ApiTexts))]
    public List<EthernetPortPropertyGridModel> EthernetPorts { get; private set; }

    public override void SetModel(IPortalObject portalObject)
    {
      if (portalObject is null)
      {
        throw new ArgumentNullException(nameof(portalObject));
      }
      
      base.SetModel(portalObject);
      IODevice device = (IODevice)portalObject.Device;

      // The port lists read this.Model, so they can only be built after base.SetModel has run.
      this.SerialPorts = new List<SerialPortPropertyGridModel>(this.Model.SerialPorts.Select(serialPort => new SerialPortPropertyGridModel(serialPort)));
      // Only ports that are both enabled and of the EtherCAT type are listed. A disabled EtherCAT
      // port is left out.
      this.EthernetPorts = new List<EthernetPortPropertyGridModel>(
        this.Model.EthernetPorts.Where(ethernetPort => ethernetPort.Enabled && ethernetPort.EthernetPortType == EthernetPortType.EtherCAT)
                                .Select(ethernetPort => new EthernetPortPropertyGridModel(ethernetPort)));
    }

    [CollectionHeaderItem(DisplayNamePropertyName = nameof(IOObject.Name), DescriptionPropertyName = nameof(IOSlotObjectPropertyGridModel.Type))]
    public List<IOSlotObjectPropertyGridModel> Slots
    {
      get
      {
        // Each read builds a new list of new slot models. Changes to the returned list are not
        // kept, but edits made through a slot model's setters reach the slot.
        List<IOSlotObjectPropertyGridModel> slotModels = new List<IOSlotObjectPropertyGridModel>();

        foreach (IOSlotObject slot in this.Model.Slots)
        {
          IOSlotObjectPropertyGridModel slotModel = new IOSlotObjectPropertyGridModel();
          slotModel.SetModel(slot);
          slotModels.Add(slotModel);
        }

        return slotModels;
      }
    }
  }
}
