/*
 * Presents a solution part's variable types as an editable list. It keeps a view-model collection
 * alongside the part's own VariableTypes collection. The constructor wraps only the
 * StandardVariableType entries already in the part. The add command creates a new, empty
 * StandardVariableType and puts that same instance into both collections, so edits made through
 * the view-model reach the part directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;
using Microsoft.Practices.Prism.Commands;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
  internal class SolutionPartVariableTypesViewModel : NotifyPropertyChanged, ISolutionPartItemViewModel
  {
    private readonly SolutionPart _solutionPart;

    private readonly VariableTypeCollection _variableTypes;
    private ICommand _addVariableTypeCommand;

    public SolutionPartVariableTypesViewModel(SolutionPart solutionPart)
    {
      _solutionPart = solutionPart;
      _variableTypes = new VariableTypeCollection();

      _addVariableTypeCommand = new DelegateCommand(AddVariableType);

      // Any variable type that is not a StandardVariableType is skipped here, so it stays in the
      // part but never shows in this list.
      foreach (var variableType in solutionPart.VariableTypes.OfType<StandardVariableType>())
      {
        _variableTypes.AddVariableType(new VariableTypeViewModel(variableType));
      }
    }

    private void AddVariableType()
    {
      var temporaryModel = new StandardVariableType();
      var temporaryViewModel = new VariableTypeViewModel(temporaryModel);

      // The model is added to the part before the wrapper is added to the list, so the part
      // already holds the new type when the change notification fires.
      _solutionPart.VariableTypes.Add(temporaryModel);
      _variableTypes.AddVariableType(temporaryViewModel);
    }

    public VariableTypeCollection VariableTypes => _variableTypes;

    public ICommand AddVariableTypeCommand => _addVariableTypeCommand;
  }
  internal class VariableTypeCollection : NotifyPropertyChanged
  {
    private readonly List<VariableTypeViewModel> _variableTypes;

    public VariableTypeCollection()
    {
      _variableTypes = new List<VariableTypeViewModel>();
    }

    public List<VariableTypeViewModel> VariableTypes => _variableTypes;

    public void AddVariableType(VariableTypeViewModel variableType)
    {
      _variableTypes.Add(variableType);
      // The backing store is a plain List, which raises no collection events, so bound views
      // refresh only through this property notification.
      FirePropertyChanged(nameof(VariableTypes));
    }
  }
}
