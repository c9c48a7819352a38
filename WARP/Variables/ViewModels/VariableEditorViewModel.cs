/*
 * Drives a variables editor by building a tree of variable contexts: one project root holding a
 * context for each device found in the repository, and under each device a context for each
 * referenced solution part that has variables. Choosing a context, either from the view or by
 * following the global selection, flattens that context and its descendants into Variables, and a
 * filtered view narrows that list by a case-insensitive name match. Every context gathered into
 * the list has its property and collection events hooked, so edits inside the tree rebuild the
 * flat list, except while a delete or an Excel import runs. Project open, repository adds or
 * removes, solution part removal, device refresh and import all rebuild the whole tree and
 * reselect the previous context by its full name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.AutomationPortal.Excel;
using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.Variables.Interfaces;
using TelriRa.AutomationPortal.Variables.ViewModels.Contexts;
using TelriRa.AutomationPortal.Workspace.Delete.Private;
using TelriRa.AutomationPortal.Workspace.Delete.Private.ViewModels;
using TelriRa.Common.Messages;
using TelriRa.Common.Mvvm;
using TelriRa.Common.Project;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables.ViewModels
{
  [ExportViewModel(ExportName)]
  internal class VariableEditorViewModel : ActiveAwareViewModelBase, IProjectAware
  {
    public const string ExportName = "VariableEditorViewModel";
    private readonly IUIVisualizerService visualizationService;
    private readonly IVariablesToExcelExporterService variableToExcelExporter;
    private readonly IExcelToVariablesImporterService excelToVariablesImporter;
    private readonly IRepository<IPortalObject> repository;
    private readonly ISolutionsService solutionsService;
    private readonly IIOService ioService;
    private readonly IGlobalSelectionService globalSelectionService;
    private readonly IProjectAwareService projectAwareService;
    private readonly IEnumerable<IBuilder> builders;
    /// <summary>
    /// Guards Variables for cross-thread binding access; lockObject2 does the same for
    /// VariableContexts, so each collection has its own lock.
    /// </summary>
    private readonly object lockObject = new object();
    private readonly object lockObject2 = new object();
    /// <summary>
    /// Contexts whose events are currently hooked, kept so RefreshVariables can unhook exactly
    /// these before hooking the newly selected subtree.
    /// </summary>
    private readonly List<IVariableContext> registeredVariableContexts;
    /// <summary>
    /// Root of the context tree, replaced on every rebuild; the selection handlers start their path
    /// lookups here.
    /// </summary>
    private ProjectVariableContext projectVariableContext;
    /// <summary>
    /// Set around the deletion loop so change events from the contexts don't rebuild the list
    /// mid-loop; a single refresh runs at the end instead.
    /// </summary>
    private bool isDeleting;
    private readonly DelegateCommand refreshDeviceVariablesCommand;
    private readonly DelegateCommand createVariableCommand;
    private readonly DelegateCommand<IList> deleteVariablesCommand;
    private readonly DelegateCommand exportToExcelCommand;
    private readonly DelegateCommand importFromExcelCommand;
    private ObservableCollection<IVariableContext> variableContexts;
    private readonly ObservableCollection<VariableViewModel> variables;
    private readonly ICommand selectionChangedCommand;
    /// <summary>
    /// Wraps Variables so the view can filter without changing the underlying collection.
    /// </summary>
    private readonly CollectionViewSource filteredVariablesCollectionView;

    [ImportingConstructor]
    public VariableEditorViewModel(IRepository<IPortalObject> repository,
                                   ISolutionsService solutionsService,
                                   IIOService ioService,
                                   IGlobalSelectionService globalSelectionService,
                                   IProjectAwareService projectAwareService,
                                   IMessageBoxService messageBoxService,
                                   IVariableService variableService,
                                   [ImportMany]IEnumerable<IBuilder> builders,
                                   IMessageService messageService,
                                   IExcelService excelService,
                                   IUIVisualizerService visualizationService,
                                   IVariablesToExcelExporterService variableToExcelExporter,
                                   IExcelToVariablesImporterService excelToVariablesImporter)
    {
      this.visualizationService = visualizationService;
      this.variableToExcelExporter = variableToExcelExporter;
      this.excelToVariablesImporter = excelToVariablesImporter;
      this.repository = repository;
      this.solutionsService = solutionsService;
      this.ioService = ioService;
      this.globalSelectionService = globalSelectionService;
      this.projectAwareService = projectAwareService;
      this.builders = builders;
      globalSelectionService.SelectionChanged += OnGlobalSelectionChanged;

      variables = new ObservableCollection<VariableViewModel>();
      // Collection synchronization lets the binding engine read these collections while other
      // threads change them, provided those changes lock the same object.
      BindingOperations.EnableCollectionSynchronization(Variables, lockObject);
      VariableContexts = new ObservableCollection<IVariableContext>();
      BindingOperations.EnableCollectionSynchronization(VariableContexts, lockObject2);
      // The filter runs once per item on each View.Refresh, and FilterText triggers that refresh.
      filteredVariablesCollectionView = new CollectionViewSource { Source = Variables };
      filteredVariablesCollectionView.Filter += OnVariableFiltering;

      refreshDeviceVariablesCommand = new DelegateCommand(RefreshDeviceVariables, CanRefreshDeviceVariables);
      createVariableCommand = new DelegateCommand(CreateVariable, CanCreateVariable);
      deleteVariablesCommand = new DelegateCommand<IList>(DeleteSelectedVariables, CanDeleteVariables);
      selectionChangedCommand = new DelegateCommand(OnSelectionChanged);
      exportToExcelCommand = new DelegateCommand(ExportToExcel);
      importFromExcelCommand = new DelegateCommand(ImportFromExcel);
      registeredVariableContexts = new List<IVariableContext>();

      // Builds an initial tree from whatever the repository holds now; ProjectOpened builds it
      // again and starts watching the repository.
      CreateVariableContexts();
      solutionsService.SolutionPartAdded += OnSolutionPartAdded;
      solutionsService.SolutionPartRemoved += OnSolutionPartRemoved;
      projectAwareService.Register(this);
    }

    public DelegateCommand RefreshDeviceVariablesCommand
    {
      get { return refreshDeviceVariablesCommand; }
    }

    public DelegateCommand CreateVariableCommand
    {
      get { return createVariableCommand; }
    }

    public DelegateCommand<IList> DeleteVariablesCommand
    {
      get { return deleteVariablesCommand; }
    }

    public DelegateCommand ExportToExcelCommand
    {
      get { return exportToExcelCommand; }
    }

    public DelegateCommand ImportFromExcelCommand
    {
      get { return importFromExcelCommand; }
    }

    public string FilterText
    {
      get { return GetValue<string>(); }
      set
      {
        SetValue(value);
        // Storing the text alone doesn't re-filter, so the view must be refreshed for
        // OnVariableFiltering to run again on each item.
        filteredVariablesCollectionView.View.Refresh();
      }
    }

    public ObservableCollection<IVariableContext> VariableContexts
    {
      get { return variableContexts; }
      set { variableContexts = value; }
    }

    public IVariableContext SelectedContext
    {
      get { return GetValue<IVariableContext>(); }
      set
      {
        // Any change of context repopulates the flat list and re-queries the three commands whose
        // availability depends on the selected context.
        SetValue(value);
        RefreshVariables();
        CreateVariableCommand.RaiseCanExecuteChanged();
        DeleteVariablesCommand.RaiseCanExecuteChanged();
        RefreshDeviceVariablesCommand.RaiseCanExecuteChanged();
      }
    }

    public VariableViewModel SelectedVariable
    {
      get { return GetValue<VariableViewModel>(); }
      set { SetValue(value); }
    }

    public ObservableCollection<VariableViewModel> Variables
    {
      get { return variables; }
    }

    public ICollectionView FilteredVariables
    {
      get { return filteredVariablesCollectionView.View; }
    }

    public ICommand SelectionChangedCommand
    {
      get { return selectionChangedCommand; }
    }

    private bool CanRefreshDeviceVariables()
    {
      // Refresh is available whenever the selection sits at or below a device context.
      return GetCurrentDeviceContext() != null;
    }

    private async void RefreshDeviceVariables()
    {
      var deviceContext = GetCurrentDeviceContext();
      if (deviceContext == null)
      {
        return;
      }

      // The device is cast with as, so if it isn't an IBuildable the list holds a single null
      // entry.
      var buildables = new List<IBuildable> { deviceContext.Device as IBuildable };
      // Every builder is asked to refresh; builders that return null instead of a task are
      // skipped, and the tree is rebuilt only after all returned tasks finish.
      await Task.WhenAll(builders.Select(builder => builder.RefreshAsync(buildables)).Where(task => task != null));
      CreateVariableContexts();
    }

    private void CreateVariable()
    {
      if (SelectedContext == null)
      {
        return;
      }

      // Passes null for both arguments, and the view model that the context returns becomes the
      // selected variable.
      SelectedVariable = SelectedContext.CreateVariable(null, null);
    }

    private void DeleteSelectedVariables(IList selectedItems)
    {
      // Only variables whose context allows deletion are shown for confirmation and deleted; the
      // rest of the selection is kept without notice.
      var variablesToDelete = selectedItems.Cast<VariableViewModel>()
                                           .Where(v => v.Context.CanDeleteVariable)
                                           .ToArray();

      var list = new DeleteConfirmationDialogViewModel(variablesToDelete.Select(v => new DeleteConfirmation { Name = v.Name }));
      // A dismissed dialog returns null, which counts as a refusal; only an explicit true goes
      // ahead.
      bool? res = visualizationService.ShowDialog(nameof(DeleteConfirmationDialogViewModel), list);
      if (!res.HasValue || !res.Value)
      {
        return;
      }

      // While the flag is set, the context handlers skip their refresh for every deletion in the
      // loop.
      isDeleting = true;
      var index = 0;
      foreach (var v in variablesToDelete)
      {
        // The position is read before each deletion, so after the loop index holds the position in
        // Variables of the last variable handled.
        index = Variables.IndexOf(v);
        v.Context.DeleteVariable(v);
      }
      // If that position still falls within Variables, the item there becomes the selected
      // variable.
      if (Variables.Count > index)
      {
        SelectedVariable = Variables[index];
      }
      isDeleting = false;
      // With the flag cleared, one rebuild picks up all the deletions at once.
      RefreshVariables();
    }

    /// <summary>
    /// Return NULL if handling an object which is not connected to a DevicePortalObject 
    /// </summary>
    private DeviceVariableContext GetCurrentDeviceContext()
    {
      var ctx = SelectedContext;
      // Walks up ParentContext from the selection until it reaches a device context, so a solution
      // part context yields its owning device context and a context with no device ancestor yields
      // null.
      while (ctx != null && !(ctx is DeviceVariableContext))
      {
        var parentCtx = ctx.ParentContext;
        ctx = parentCtx;
      }
      return ctx as DeviceVariableContext;
    }

    private bool CanCreateVariable()
    {
      return SelectedContext != null && SelectedContext.CanCreateVariable;
    }

    private static bool CanDeleteVariables(IList variableViewModels)
    {
      if (variableViewModels != null)
      {
        return variableViewModels.Cast<VariableViewModel>().Any(v => v.Context.CanDeleteVariable);
      }

      return false;
    }

    private void AddVariableNameWithPrefix(IDevicePortalObject device, IVariableContext variableContext)
    {
      var solutionParts = solutionsService.GetReferencedSolutionParts(device);
      // Adds one child context for each referenced solution part that has variables; the loop
      // stops at the first part with no parent solution object, so parts after it are not added.
      foreach (var solutionPart in solutionParts)
      {
        var parentSolution = solutionPart.ParentSolutionObject;
        if (parentSolution == null)
        {
          return;
        }

        AddSolutionPartNameToSelectionContext(variableContext, solutionPart);
      }
    }

    private void RefreshVariables()
    {
      // Order matters: the old list and hooks are dropped before AddVariables registers again, so
      // each context in the current subtree is hooked exactly once.
      Variables.Clear();
      RemoveVariableContextHandlers();
      AddVariables(SelectedContext);
    }

    private void RemoveVariableContextHandlers()
    {
      foreach (var variableContext in registeredVariableContexts)
      {
        variableContext.PropertyChanged -= OnVariableContextPropertyChanged;
        variableContext.Variables.CollectionChanged -= OnVariableContextsChanged;
        variableContext.Contexts.CollectionChanged -= OnVariableContextsChanged;
      }
      registeredVariableContexts.Clear();
    }

    /// <summary>
    /// Depth-first, so a context's own variables come before those of its children and the flat
    /// list follows tree order; a null context adds nothing.
    /// </summary>
    private void AddVariables(IVariableContext variableContext)
    {
      if (variableContext == null)
      {
        return;
      }

      RegisterVariableContext(variableContext);
      Variables.AddRange(variableContext.Variables);
      foreach (var childContext in variableContext.Contexts)
      {
        AddVariables(childContext);
      }
    }

    private void RegisterVariableContext(IVariableContext variableContext)
    {
      registeredVariableContexts.Add(variableContext);
      variableContext.PropertyChanged += OnVariableContextPropertyChanged;
      // Both collection events share one handler, since a change in either variables or child
      // contexts calls for the same full refresh.
      variableContext.Variables.CollectionChanged += OnVariableContextsChanged;
      variableContext.Contexts.CollectionChanged += OnVariableContextsChanged;
    }

    private void OnVariableContextPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // During an import or a delete, each context change would trigger another rebuild, so these
      // are skipped and the caller refreshes once afterwards.
      if (excelToVariablesImporter.IsImportingFromExcel)
      {
        return;
      }

      if (isDeleting)
      {
        return;
      }

      RefreshVariables();
    }

    private void CreateVariableContexts()
    {
      // The selection is remembered by full name because the rebuild replaces every context
      // object; the same name is then looked up in the new tree.
      var selectedContextName = SelectedContext != null ? SelectedContext.FullName : null;
      VariableContexts.Clear();
      projectVariableContext = new ProjectVariableContext();

      var objectsWithVariables = repository.GetOfType<IHasVariables>();

      foreach (var objectWithVariables in objectsWithVariables)
      {
        var variableObjectsForDevice = objectWithVariables as IDevicePortalObject;
        // Only objects with variables that are also devices get a context; all others are skipped.
        if (variableObjectsForDevice == null)
        {
          continue;
        }

        var deviceVariableContext = new DeviceVariableContext(variableObjectsForDevice, projectVariableContext);
        var variables = objectWithVariables.Variables;
        deviceVariableContext.AddVariablesSorted(variables);
        AddVariableNameWithPrefix(variableObjectsForDevice, deviceVariableContext);
        projectVariableContext.Contexts.Add(deviceVariableContext);
      }
      // The root is added to VariableContexts only after it is fully populated.
      VariableContexts.Add(projectVariableContext);

      // If nothing was selected or the name no longer matches, the result is null; either way the
      // setter refreshes the list and the commands.
      SelectedContext = string.IsNullOrEmpty(selectedContextName) ? null : projectVariableContext.GetDescendentContext(selectedContextName);
    }

    private void OnGlobalSelectionChanged(object sender, EventArgs e)
    {
      // Resolves the selection in two steps: first as a device or solution object path, then
      // through ioService.GetConnectedVariableDevice; if neither maps to a context, the selection
      // is cleared.
      var selection = globalSelectionService.PrimarySelection;
      if (selection == null)
      {
        SelectedContext = null;
        return;
      }

      var context = projectVariableContext.GetDescendentContext(GetPath(selection));

      if (context != null)
      {
        SelectedContext = context;
        return;
      }

      var deviceSselection = ioService.GetConnectedVariableDevice(selection);
      context = projectVariableContext.GetDescendentContext(GetPath(deviceSselection));

      if (context != null)
      {
        SelectedContext = context;
        return;
      }

      SelectedContext = null;
    }

    /// <summary>
    /// Builds the path passed to GetDescendentContext. A device maps to its own name, and a
    /// solution object maps to the name of the first device referencing it by id, then a dot, then
    /// its own name. For example, solution Pump referenced by device Line1 gives Line1.Pump. Any
    /// other type, or a solution that no device references, gives null.
    /// </summary>
    private string GetPath(IPortalObject portalObject)
    {
      if (portalObject == null)
      {
        return null;
      }

      if (portalObject is SolutionPortalObject)
      {
        var device = repository.GetOfType<DevicePortalObject>().FirstOrDefault(d => d.SolutionPartReferences.Any(p => p.SolutionId == portalObject.Id));
        if (device == null)
        {
          return null;
        }
        return device.Name + "." + portalObject.Name;
      }

      if (portalObject is DevicePortalObject)
      {
        return portalObject.Name;
      }

      return null;
    }

    private void OnVariableFiltering(object sender, FilterEventArgs e)
    {
      // With empty text e.Accepted is left untouched, so every item shows; otherwise the match is
      // a case-insensitive substring test, so temp accepts TankTemp.
      if (!String.IsNullOrEmpty(FilterText))
      {
        e.Accepted = ((VariableViewModel)e.Item).Name.ToLower().Contains(FilterText.ToLower());
      }
    }

    private void OnVariableContextsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (excelToVariablesImporter.IsImportingFromExcel)
      {
        return;
      }

      if (isDeleting)
      {
        return;
      }

      RefreshVariables();
    }

    private void OnSolutionPartAdded(object sender, SolutionPartEventArgs e)
    {
      // The root's children are device contexts as CreateVariableContexts builds them; the device
      // is matched by reference, and no match leaves everything unchanged.
      var deviceContext = projectVariableContext.Contexts.Cast<DeviceVariableContext>()
                                                .FirstOrDefault(c => c.Device == e.DevicePortalObject);
      if (deviceContext == null)
      {
        return;
      }

      var solutionPartContext = AddSolutionPartNameToSelectionContext(deviceContext, e.SolutionPart);
      // A part without variables gets no context, so the device context is selected instead.
      SelectedContext = solutionPartContext ?? deviceContext;
    }

    /// <summary>
    /// Solution part has been removed by the user, the variables will be recreated.
    /// </summary>
    private void OnSolutionPartRemoved(object sender, SolutionPartEventArgs e)
    {
      // The full rebuild drops the removed part's context and reselects the previous context by
      // name, which yields null if that was the removed part.
      CreateVariableContexts();
    }

    private static IVariableContext AddSolutionPartNameToSelectionContext(IVariableContext variableContext, ISolutionPart solutionPart)
    {
      var solutionVariables = solutionPart.Variables;
      // Parts with no variables return null without adding a context, so empty parts never appear
      // in the tree.
      if (!solutionVariables.Any())
      {
        return null;
      }

      var solutionPartVariableContext = new SolutionPartVariableContext(solutionPart, variableContext);
      solutionPartVariableContext.AddVariablesSorted(solutionPart.Variables);
      variableContext.Contexts.Add(solutionPartVariableContext);
      return solutionPartVariableContext;
    }

    private void OnRepositoryChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Only adds or removes that involve an object with variables trigger a rebuild; every other
      // action, such as Replace or Reset, is ignored.
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        if (e.NewItems.OfType<IHasVariables>().Any())
        {
          CreateVariableContexts();
        }
      }
      else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.OfType<IHasVariables>().Any())
      {
        CreateVariableContexts();
      }
    }

    public void ProjectOpened()
    {
      // The repository is watched only while a project is open; ProjectClosed unsubscribes.
      CreateVariableContexts();
      ((INotifyCollectionChanged)repository).CollectionChanged += OnRepositoryChanged;
    }

    public void ProjectClosing()
    {
    }

    public void ProjectClosed()
    {
      // Clearing the selection first empties the flat list and unhooks the context events before
      // the tree is dropped.
      SelectedContext = null;
      ((INotifyCollectionChanged)repository).CollectionChanged -= OnRepositoryChanged;
      VariableContexts.Clear();
    }

    private void OnSelectionChanged()
    {
      // Delete availability depends on the selected rows passed as the command parameter, so it is
      // re-queried on each selection change.
      DeleteVariablesCommand.RaiseCanExecuteChanged();
    }

    private void ExportToExcel()
    {
      // Exports the whole flat list, not only the rows that pass the filter.
      variableToExcelExporter.ExportToExcel(Variables);
    }

    private void ImportFromExcel()
    {
      // The import works on the root context, and the rebuild afterwards applies the changes that
      // the refresh handlers skipped while IsImportingFromExcel was set.
      excelToVariablesImporter.ImportFromExcel(projectVariableContext);
      CreateVariableContexts();
    }
  }
}
