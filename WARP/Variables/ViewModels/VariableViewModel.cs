/*
 * Wraps a StandardVariable so a view can edit it, passing each edit through to the model, raising
 * change notifications and marking the owning device as needing a rebuild. The owning device is
 * found by walking up the context's parents to the first DeviceVariableContext. Services come from
 * the service locator each time they are needed. Setting an IO address cascades: it sets the
 * input/output direction, resets the scaling ranges for the pin kind, picks a default type and
 * recomputes gain and offset. Choosing a struct type swaps in a newly created variable in the
 * device context and the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Variables.Interfaces;
using TelriRa.AutomationPortal.Variables.Services;
using TelriRa.AutomationPortal.Variables.ViewModels.Contexts;
using TelriRa.Common.Mvvm;
using Microsoft.Practices.ServiceLocation;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables.ViewModels
{
  internal class VariableViewModel : ViewModelBase
  {
    #region Fields

    private readonly StandardVariable _variable;
    /// <summary>
    /// The variable's place in the context tree, whose ancestors are searched for the owning
    /// device.
    /// </summary>
    private readonly IVariableContext _context;

    #endregion

    #region Constructor

    public VariableViewModel(StandardVariable variable, IVariableContext context)
    {
      _variable = variable;
      _context = context;
    }

    #endregion

    #region Properties

    public StandardVariable Model => _variable;

    public string Id
    {
      get => _variable.Id;
      set => _variable.Id = value;
    }

    /// <summary>
    /// Members of a struct are recognised by their direct context, and their Name setter never
    /// renames them.
    /// </summary>
    public bool IsStandardVariable => !(Context is StructVariableContext);

    public string Name
    {
      get => _variable.Name;
      set
      {
        // An equal value skips the notification and the rebuild.
        if (_variable.Name == value)
          return;
        if (IsStandardVariable)
        {
          // Example: "my var" becomes "myvar" and is kept, while "2nd value!" becomes "2ndvalue"
          // and is rejected for its leading digit. The notification and rebuild below still fire,
          // so the view rereads the unchanged name.
          string name = Regex.Replace(value, "[^A-Za-z0-9_]", string.Empty);
          if (!string.IsNullOrEmpty(name) && !char.IsDigit(name[0]))
            _variable.Name = name;
        }
        FirePropertyChanged(nameof (Name));
        ForceBuild();
      }
    }

    public string ContextName => Context != null ? Context.Name : string.Empty;

    public string ContextFullName => Context != null ? Context.FullName : string.Empty;

    public string Type
    {
      get => _variable.Type;
      set
      {
        if (_variable.Type == value)
          return;
        IVariableService instance = ServiceLocator.Current.GetInstance<IVariableService>();
        // Only a name matching a struct type triggers the replacement below; primitive type names
        // just update Type.
        StructVariableType type = instance.StructVariableTypes.FirstOrDefault(t => t.Name == value);
        if (type != null)
        {
          DeviceVariableContext context = GetParentDeviceContext();
          if (context != null)
          {
            // The new variable keeps the current name and is passed an empty string as its last
            // argument.
            Variable newVariable = instance.CreateVariable(type, Name, string.Empty);
            // Removes this view model from its own context, which may be a nested context below
            // the device context that receives the new variable.
            this.Context.Variables.Remove(this);
            context.AddVariable(newVariable);
            IHasVariables device = context.Device;
            if (device != null)
            {
              device.Variables.Remove(_variable);
              device.Variables.Add(newVariable);
            }
          }
        }
        // The wrapped model's Type is updated in both the struct and primitive cases.
        _variable.Type = value;
        // Announces "TypeAsEnum" rather than "Type".
        FirePropertyChanged("TypeAsEnum");
        ForceBuild();
      }
    }

    public string Comment
    {
      get => _variable.Comment;
      set
      {
        if (_variable.Comment == value)
          return;
        _variable.Comment = value;
        FirePropertyChanged(nameof (Comment));
        ForceBuild();
      }
    }

    public bool IsScalable => _variable.IsScalable;

    public string InitialValue => _variable.InitialValue;

    public double Offset
    {
      get => this._variable.Offset;
      set
      {
        // Gain and Offset have no equality check and no rebuild; CalculateGainAndOffset writes
        // them.
        this._variable.Offset = value;
        FirePropertyChanged(nameof (Offset));
      }
    }

    public double Gain
    {
      get => this._variable.Gain;
      set
      {
        this._variable.Gain = value;
        FirePropertyChanged(nameof (Gain));
      }
    }

    public double IOMin
    {
      get => this._variable.IOMin;
      set
      {
        if (this._variable.IOMin == value)
          return;
        // Each of the four range setters raises its *AsFloatString notification, recomputes gain
        // and offset, then requests a rebuild.
        this._variable.IOMin = value;
        FirePropertyChanged("IOMinAsFloatString");
        CalculateGainAndOffset();
        ForceBuild();
      }
    }

    public double IOMax
    {
      get => this._variable.IOMax;
      set
      {
        if (this._variable.IOMax == value)
          return;
        this._variable.IOMax = value;
        FirePropertyChanged("IOMaxAsFloatString");
        CalculateGainAndOffset();
        ForceBuild();
      }
    }

    public double VariableMin
    {
      get => this._variable.VariableMin;
      set
      {
        if (this._variable.VariableMin == value)
          return;
        this._variable.VariableMin = value;
        FirePropertyChanged("VariableMinAsFloatString");
        CalculateGainAndOffset();
        ForceBuild();
      }
    }

    public double VariableMax
    {
      get => this._variable.VariableMax;
      set
      {
        if (this._variable.VariableMax == value)
          return;
        this._variable.VariableMax = value;
        FirePropertyChanged("VariableMaxAsFloatString");
        CalculateGainAndOffset();
        ForceBuild();
      }
    }

    /// <summary>The variable's properties were set from outside (an import): refresh every binding and rebuild its device.</summary>
    public void EditProperties()
    {
      // An empty property name tells bindings that every property changed.
      FirePropertyChanged(string.Empty);
      ForceBuild();
    }

    /// <summary>
    /// Rereads the direction from the pin that matches IOAddress, then resets the type and the
    /// scaling, without resetting the ranges as the IOAddress setter does.
    /// </summary>
    public void SetIvariableInOut()
    {
      IIOPin ioPin = this.IOPin;
      this._variable.IoIsInput = ioPin != null && ioPin.IsInput;
      this.ForceDefaultVariableType();
      this.CalculateGainAndOffset();
      this.ForceBuild();
    }

    /// <summary>
    /// A linear map: inputs map the IO range onto the variable range, and outputs map the variable
    /// range onto the IO range. Example: an input with IO 0..27648 and variable 0..100 gives gain
    /// 100/27648 = 0.003617, rounded to 0.004, and offset 0. Offset is computed from the already
    /// rounded Gain.
    /// </summary>
    private void CalculateGainAndOffset()
    {
      try
      {
        // A zero-width source range gives infinity or NaN with doubles instead of throwing, so it
        // is thrown here to reach the gain 1, offset 0 fallback. Any other exception falls back
        // the same way.
        if (this._variable.IoIsInput ? this.IOMax == this.IOMin : this.VariableMax == this.VariableMin)
          throw new DivideByZeroException();
        if (this._variable.IoIsInput)
        {
          this.Gain = Math.Round((this.VariableMax - this.VariableMin) / (this.IOMax - this.IOMin), 3);
          this.Offset = Math.Round(this.VariableMin - this.Gain * this.IOMin, 3);
        }
        else
        {
          this.Gain = Math.Round((this.IOMax - this.IOMin) / (this.VariableMax - this.VariableMin), 3);
          this.Offset = Math.Round(this.IOMin - this.Gain * this.VariableMin, 3);
        }
      }
      catch (Exception)
      {
        this.Gain = 1.0;
        this.Offset = 0.0;
      }
    }

    public string Unit
    {
      get => this._variable.Unit;
      set
      {
        if (this._variable.Unit == value)
          return;
        this._variable.Unit = value;
        this.FirePropertyChanged("Unit");
      }
    }

    public string IOAddress
    {
      get => this._variable.IOAddress;
      set
      {
        if (this._variable.IOAddress == value)
          return;
        this._variable.IOAddress = value;
        IIOPin ioPin = this.IOPin;
        // No matching pin counts as an output.
        this._variable.IoIsInput = ioPin != null && ioPin.IsInput;
        // Each assignment below goes through its setter, so gain and offset may be recomputed
        // several times with partial ranges. The call after ForceDefaultVariableType settles the
        // result. Digital pins end with all ranges at zero, which gives the 1/0 fallback.
        if (this.IsDigitalInput)
        {
          IOMin = 0.0;
          IOMax = 0.0;
          VariableMin = 0.0;
          VariableMax = 0.0;
        }
        else
        {
          // The pin is looked up again on each read. If no pin matches, the IO range becomes 0..0.
          this.IOMin = this.IOPin != null ? this.IOPin.Parent.RawMin : 0.0;
          this.IOMax = this.IOPin != null ? this.IOPin.Parent.RawMax : 0.0;
          this.VariableMin = 0.0;
          this.VariableMax = 100.0;
        }
        // May change Type through its setter, which can replace the variable when the name matches
        // a struct type.
        this.ForceDefaultVariableType();
        this.CalculateGainAndOffset();
        this.FirePropertyChanged(nameof (IOAddress));
        this.ForceBuild();
      }
    }

    public bool IoIsAnalog
    {
      get
      {
        IIOPin ioPin = this.IOPin;
        int num;
        // False when the address is empty, no pin matches, or the pin has no parent.
        if (!string.IsNullOrEmpty(this._variable.IOAddress) && (ioPin != null ? ioPin.Parent : null) != null)
          num = ioPin.Parent.SlotType == SlotType.AnalogueInput || ioPin.Parent.SlotType == SlotType.AnalogueOutput ? 1 : 0;
        else
          num = 0;
        return num != 0;
      }
    }

    public bool IsDigitalInput
    {
      get
      {
        IIOPin ioPin = this.IOPin;
        int num;
        // True for both DigitalInput and DigitalOutput slots.
        if (!string.IsNullOrEmpty(this._variable.IOAddress) && (ioPin != null ? ioPin.Parent : null) != null)
          num = ioPin.Parent.SlotType == SlotType.DigitalInput || ioPin.Parent.SlotType == SlotType.DigitalOutput ? 1 : 0;
        else
          num = 0;
        return num != 0;
      }
    }

    public bool Ix
    {
      get => this._variable.Ix;
      set
      {
        if (this._variable.Ix == value)
          return;
        this._variable.Ix = value;
        this.FirePropertyChanged(nameof (Ix));
        this.ForceBuild();
      }
    }

    public bool IxAlwaysActive
    {
      get => this._variable.IxAlwaysActive;
      set
      {
        if (this._variable.IxAlwaysActive == value)
          return;
        this._variable.IxAlwaysActive = value;
        this.FirePropertyChanged(nameof (IxAlwaysActive));
        this.ForceBuild();
      }
    }

    public string[] AvailableIOs
    {
      get
      {
        IIOService instance = ServiceLocator.Current.GetInstance<IIOService>();
        DeviceVariableContext parentDeviceContext = this.GetParentDeviceContext();
        // Passes null for the device when there is no device context above this variable.
        return instance.GetAvailableIOs(parentDeviceContext != null ? parentDeviceContext.Device as IPortalObject : null).ToList().Select(pin => pin.IOAddressPath).ToArray();
      }
    }

    public List<string> VariableTypes
    {
      get
      {
        // Primitive names come first, then struct type names, and the list is rebuilt on every
        // read.
        List<string> stringList = new List<string>();
        stringList.AddRange(VariableService.PrimitiveTypes);
        List<StructVariableType> variableTypes = ServiceLocator.Current.GetInstance<IVariableService>().StructVariableTypes;
        IEnumerable<string> collection = variableTypes.Select(t => t.Name);
        stringList.AddRange(collection);
        return stringList;
      }
    }

    public IVariableContext Context => this._context;

    #endregion

    #region Private methods

    /// <summary>Get the IO pin that the variable's IO address points to.</summary>
    private IIOPin IOPin
    {
      get
      {
        IIOService instance = ServiceLocator.Current.GetInstance<IIOService>();
        DeviceVariableContext parentDeviceContext = this.GetParentDeviceContext();
        // Returns the first pin whose path equals IOAddress, or null when none matches.
        return instance.GetAvailableIOs(parentDeviceContext != null ? parentDeviceContext.Device as IPortalObject : null).ToList().FirstOrDefault(pin => pin.IOAddressPath == this.IOAddress);
      }
    }

    /// <summary>Select a default variable type for IO based variables.</summary>
    private void ForceDefaultVariableType()
    {
      // Analog variables keep a type already in DefaultPrimitiveTypes and otherwise get Real.
      // Digital variables always get Bool.
      if (this.IoIsAnalog)
      {
        if (!VariableService.DefaultPrimitiveTypes.Contains(this.Type))
        {
          this.Type = VariableService.Real;
          return;
        }
      }
      if (this.IsDigitalInput)
        this.Type = VariableService.Bool;
    }

    /// <summary>Force a portal object to be rebuilt, to make validation increments work</summary>
    private void ForceBuild()
    {
      DeviceVariableContext context = this.GetParentDeviceContext();
      if (context == null)
        return;
      IBuildable device = context.Device as IBuildable;
      // The flag is only written when it is not already set, so repeated edits do not set it
      // again.
      if (device == null || device.IsBuildRequired)
        return;
      device.IsBuildRequired = true;
    }

    private DeviceVariableContext GetParentDeviceContext()
    {
      IVariableContext variableContext;
      // Yields null when no ancestor is a DeviceVariableContext; callers then skip device work.
      for (variableContext = this.Context; variableContext != null && !(variableContext is DeviceVariableContext); variableContext = variableContext.ParentContext)
        ;
      return variableContext as DeviceVariableContext;
    }

    #endregion
  }
}
