/*
 * Wraps a Variable model for binding. Name, SolutionPropertyReferenceName and Type each write
 * through to the model and raise a notification only when the value actually changes. The
 * parameterless constructor wraps a new StandardVariable, which this class does not add to any
 * solution part.
 */
using Portal.Api.Contract;
using System;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
  internal class SolutionVariableViewModel : NotifyPropertyChanged
  {
    private readonly Variable _variable;

    public SolutionVariableViewModel() : this(new StandardVariable())
    {
    }

    public SolutionVariableViewModel(Variable variable)
    {
      _variable = variable;
    }

    public string Name
    {
      get => _variable.Name;
      set
      {
        if (_variable.Name == value) return;
        _variable.Name = value;
        FirePropertyChanged(nameof(Name));
      }
    }

    /// <summary>
    /// Holds the name of a solution property as plain text; nothing here checks that a property
    /// with that name exists.
    /// </summary>
    public string SolutionPropertyReferenceName
    {
      get => _variable.SolutionPropertyReferenceName;
      set
      {
        if (_variable.SolutionPropertyReferenceName == value) return;
        _variable.SolutionPropertyReferenceName = value;
        FirePropertyChanged(nameof(SolutionPropertyReferenceName));
      }
    }

    public string Type
    {
      get => _variable.Type;
      set
      {
        if (_variable.Type == value) return;
        _variable.Type = value;
        FirePropertyChanged(nameof(Type));
      } 
    }

    /// <summary>
    /// Lets list controls and debuggers show the variable by its Name.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
