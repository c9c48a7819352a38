/*
 * Lets the user choose which of an owner's properties are shown, by setting IsBrowsable, and edit
 * the value of the selected shown property. The candidate list can be filtered by name, and shown
 * properties can be reordered. The owner's Properties list carries the display order: adding moves
 * a property to just after the current browsable count, and moving up or down swaps entries in
 * that list. Each change is reported through PropertyValueChanged. Add, remove and OK then make
 * the owner the only selected workspace object, and the edits refresh the collection views.
 */
namespace TelriRa.AutomationPortal.PropertyGrid.Private.ViewModels
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;
  using TelriRa.AutomationPortal.Api.AutomationSolution;
  using TelriRa.AutomationPortal.Api.Selection;
  using TelriRa.Common.Mvvm;
  using Microsoft.Practices.Prism.Commands;

  internal class BfiParametersViewModel : ViewModelBase
  {
    private readonly IPropertyOwner m_PropertyOwner;
    private readonly IWorkSpaceSelectionService m_WorkSpaceSelectionService;
    private string m_Filter;
    private Property m_SelectedAddedItem;

    public ICollectionView Properties { get; private set; }

    public ICollectionView AddedProperties { get; private set; }

    public ICommand AddCommand { get; private set; }

    public DelegateCommand RemoveCommand { get; private set; }

    public ICommand MoveUpCommand { get; private set; }

    public ICommand MoveDownCommand { get; private set; }

    public ICommand OkCommand { get; private set; }

    public string Filter
    {
      get
      {
        return m_Filter;
      }

      set
      {
        m_Filter = value;
        // Refresh makes the view re-evaluate its filter, so the candidate list follows the new
        // text.
        Properties.Refresh();
      }
    }

    public Property SelectedItem { get; set; }

    public IEnumerable<Property> SelectedItems { get; set; }

    public Property SelectedAddedItem
    {
      get
      {
        return m_SelectedAddedItem;
      }

      set
      {
        m_SelectedAddedItem = value;
        NotifyPropertyChanged("SelectedAddedItem");
      }
    }

    public IEnumerable<Property> SelectedAddedItems { get; set; }

    /// <summary>
    /// Reads as empty when no added item is selected. Setting it with none selected is ignored;
    /// otherwise the value is written and the owner is told of the change.
    /// </summary>
    public string SelectedPropertyValue
    {
      get
      {
        if (SelectedAddedItem == null)
        {
          return string.Empty;
        }

        return SelectedAddedItem.Value;
      }

      set
      {
        if (m_SelectedAddedItem == null)
        {
          return;
        }

        SelectedAddedItem.Value = value;
        m_PropertyOwner.PropertyValueChanged(SelectedAddedItem);
      }
    }

    private bool NameFilter(object obj)
    {
      if (string.IsNullOrEmpty(Filter))
      {
        return true;
      }

      var property = obj as Property;

      if (property == null)
      {
        return false;
      }

      // Case-insensitive substring match: the filter "len" matches a property named "MaxLength".
      return property.Name.ToLowerInvariant().Contains(Filter.ToLowerInvariant());
    }

    /// <summary>
    /// Swaps the two entries in the owner's full list, which exchanges their display order, then
    /// reports and refreshes the shown list.
    /// </summary>
    private void Swap(Property obj1, Property obj2)
    {
      int ind1 = m_PropertyOwner.Properties.IndexOf(obj1);
      int ind2 = m_PropertyOwner.Properties.IndexOf(obj2);

      Property temp = m_PropertyOwner.Properties[ind1];
      m_PropertyOwner.Properties[ind1] = m_PropertyOwner.Properties[ind2];
      m_PropertyOwner.Properties[ind2] = temp;

      m_PropertyOwner.PropertyValueChanged(SelectedAddedItem);

      AddedProperties.Refresh();
    }

    private void OnAddCommandExecute()
    {
      if (SelectedItems == null)
      {
        return;
      }

      foreach (var prop in SelectedItems)
      {
        // The index is taken before the removal. With three shown properties at the front, a newly
        // added one goes to index 3, right after them.
        int index = m_PropertyOwner.Properties.Count(p => p.IsBrowsable);
        m_PropertyOwner.Properties.Remove(prop);
        m_PropertyOwner.Properties.Insert(index, prop);
        prop.IsBrowsable = true;

        m_PropertyOwner.PropertyValueChanged(prop);
      }

      FireSelectionChanged();
      AddedProperties.Refresh();
      Properties.Refresh();
    }

    /// <summary>
    /// Clears the workspace selection and then selects only the owner, cast to IPortalObject.
    /// </summary>
    private void FireSelectionChanged()
    {
      m_WorkSpaceSelectionService.ClearSelection();
      m_WorkSpaceSelectionService.AddToSelection(m_PropertyOwner as Api.Data.IPortalObject);
    }

    private void OnRemoveCommandExecute()
    {
      var prop = SelectedAddedItem;
      if (prop == null)
      {
        return;
      }

      // Removed items keep their place in the owner's list but are hidden and have their value
      // cleared.
      foreach (var item in SelectedAddedItems)
      {
        item.IsBrowsable = false;
        item.Value = string.Empty;
        m_PropertyOwner.PropertyValueChanged(item);
      }

      FireSelectionChanged();
      AddedProperties.Refresh();
      Properties.Refresh();
    }

    private void OnMoveUpCommandExecute()
    {
      var prop = SelectedAddedItem;
      if (prop == null)
      {
        return;
      }

      // The position is found among shown properties only. Index 0 is already first, so it returns
      // without change.
      var props = m_PropertyOwner.Properties.Where(p => p.IsBrowsable).ToList();
      int index = props.IndexOf(SelectedAddedItem);
      if (index <= 0)
      {
        return;
      }

      var item = props[index - 1];
      Swap(SelectedAddedItem, item);
    }

    private void OnMoveDownCommandExecute()
    {
      var prop = SelectedAddedItem;
      if (prop == null)
      {
        return;
      }

      var props = m_PropertyOwner.Properties.Where(p => p.IsBrowsable).ToList();
      int index = props.IndexOf(SelectedAddedItem);
      // The last shown property is already at the bottom, so nothing moves.
      if (index >= props.Count - 1)
      {
        return;
      }

      var item = props[index + 1];
      Swap(SelectedAddedItem, item);
    }

    private void OnOkCommandExecute(Window window)
    {
      // Closes the dialog first, then makes the owner the workspace selection again.
      window.Close();
      FireSelectionChanged();
    }
  }
}
