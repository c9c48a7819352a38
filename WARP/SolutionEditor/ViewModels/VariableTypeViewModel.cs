/*
 * Thin pass-through wrapper over a StandardVariableType, exposing Name, UseInIx and Type. It does
 * not derive from NotifyPropertyChanged, so its setters update the model without raising any
 * change notification.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;
using Portal.Api.Contract;
using System;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
  internal class VariableTypeViewModel
  {
    private readonly StandardVariableType _variableType;

    /// <summary>
    /// Wraps a new model that this class does not add to any collection.
    /// </summary>
    public VariableTypeViewModel() : this(new StandardVariableType())
    {
    }

    public VariableTypeViewModel(StandardVariableType variableType)
    {
      _variableType = variableType;
    }

    public string Name
    {
      get => _variableType.Name;
      set => _variableType.Name = value;
    }

    public bool UseInIx
    {
      get => _variableType.UseInIx;
      set => _variableType.UseInIx = value;
    }

    public string Type
    {
      get => _variableType.Type;
      set => _variableType.Type = value;
    }

    /// <summary>
    /// Lets list controls show the type by its Name.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
