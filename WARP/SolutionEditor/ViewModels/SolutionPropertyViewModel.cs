/*
 * Wraps a SolutionProperty so that its fields can be bound and edited. Every accessor reads and
 * writes the wrapped instance directly. Only Name and Value raise change notifications, and only
 * when the new value differs from the current one. UniqueValue, IsBrowsable, Category, Description
 * and Type write through silently. The parameterless constructor wraps a fresh SolutionProperty,
 * and ToString returns Name.
 */
using System;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
  public class SolutionPropertyViewModel : NotifyPropertyChanged
  {
    private readonly SolutionProperty _solutionProperty;

    /// <summary>
    /// Creates a model owned only by this wrapper; nothing here adds it to a solution part.
    /// </summary>
    public SolutionPropertyViewModel() : this(new SolutionProperty())
    {
    }

    public SolutionPropertyViewModel(SolutionProperty solutionProperty)
    {
      _solutionProperty = solutionProperty;
    }

    public string Name
    {
      get => _solutionProperty.Name;
      set
      {
        if (_solutionProperty.Name == value) return;
        _solutionProperty.Name = value;
        FirePropertyChanged(nameof(Name));
      }
    }

    public string Value
    {
      get => _solutionProperty.Value;
      set
      {
        if (_solutionProperty.Value == value) return;
        _solutionProperty.Value = value;
        FirePropertyChanged(nameof(Value));
      }
    }

    /// <summary>
    /// This setter and the four after it raise no notification, so a bound view does not refresh if
    /// one of them is changed from code.
    /// </summary>
    public bool UniqueValue
    {
      get => _solutionProperty.UniqueValue;
      set => _solutionProperty.UniqueValue = value;
    }   
    
    public bool IsBrowsable
    {
      get => _solutionProperty.IsBrowsable;
      set => _solutionProperty.IsBrowsable = value;
    }

    public string Category
    {
      get => _solutionProperty.Category;
      set => _solutionProperty.Category = value;
    }

    public string Description
    {
      get => _solutionProperty.Description;
      set => _solutionProperty.Description = value;
    }

    public string Type
    {
      get => _solutionProperty.Type;
      set => _solutionProperty.Type = value;
    }

    public override string ToString()
    {
      return Name;
    }
  }

}
