/*
 * Edits one solution part, writing its Id, DisplayName, Target and Script straight through to the
 * model. It also builds the four item view-models shown beneath the part, in a fixed order:
 * properties, files, variable types and variables. It listens to the files view-model's file
 * collection. Each added file goes to the solutions service, which extracts properties into the
 * part, and the properties view-model gets a wrapper for each property returned. Each removed file
 * is taken out of the part's own Files list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.IO;
using Cinch;

namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
  internal class SolutionPartViewModel : NotifyPropertyChanged
  {
    private readonly SolutionPart _solutionPart;
    private readonly ISolutionsService _solutionsService;
    private readonly ObservableCollection<ISolutionPartItemViewModel> _solutionPartItems;
    /// <summary>
    /// Kept as a field, not only placed in the items list, because the file-change handler adds
    /// extracted properties to it.
    /// </summary>
    private SolutionPartPropertiesViewModel _solutionPartPropertiesViewModel;

    public SolutionPartViewModel(SolutionPart solutionPart, ISolutionsService solutionsService, IDeviceResourceService deviceResourceService, IOpenFileService openFileDialogService, IFileService fileService, IDirectoryService directoryService)
    {
      _solutionPart = solutionPart;
      _solutionsService = solutionsService;

      var solutionPartFilesViewModel =
        new SolutionPartFilesViewModel(solutionPart, deviceResourceService, openFileDialogService, fileService, directoryService);

      _solutionPartPropertiesViewModel = new SolutionPartPropertiesViewModel(solutionPart);
      _solutionPartItems = new ObservableCollection<ISolutionPartItemViewModel>
      {
        _solutionPartPropertiesViewModel,
        solutionPartFilesViewModel,
        new SolutionPartVariableTypesViewModel(solutionPart),
        new SolutionPartVariablesViewModel(solutionPart),
      };

      // Attached last, after every field the handler uses has been assigned, so a notification
      // cannot reach a half-built object.
      solutionPartFilesViewModel.Files.Files.CollectionChanged += FilesOnCollectionChanged;
    }

    private void FilesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Only Add and Remove are handled; Replace, Move and Reset actions leave both the part and
      // the property list unchanged.
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          // Items that are not SolutionFileViewModel are filtered out by OfType rather than
          // causing a cast failure.
          foreach (var fileViewModel in e.NewItems.OfType<SolutionFileViewModel>())
          {
            // The try sits inside the loop, so when one file's XML cannot be parsed, only that
            // file yields no properties and the rest of the batch is still processed.
            try
            {
              foreach (var solutionProperty in _solutionsService.ExtractPropertiesFromFileToSolutionPart(_solutionPart, fileViewModel.Model))
              {
                _solutionPartPropertiesViewModel.AddProperty(new SolutionPropertyViewModel(solutionProperty));
              }
            }
            catch (XmlException)
            {
            }
          }

          break;
        case NotifyCollectionChangedAction.Remove:
          foreach (var fileViewModel in e.OldItems.OfType<SolutionFileViewModel>())
          {
            // Only the file is removed from the part here; properties earlier extracted from it
            // are not touched by this handler.
            _solutionPart.Files.Remove(fileViewModel.Model);
          }

          break;
      }
    }

    public string Id
    {
      get => _solutionPart.Id;
      set
      {
        // Setting a value equal to the current one returns early, so neither the model nor the
        // PropertyChanged event is touched.
        if (_solutionPart.Id == value) return;
        _solutionPart.Id = value;
        FirePropertyChanged(nameof(Id));
      }
    }

    public string DisplayName
    {
      get => _solutionPart.DisplayName;
      set
      {
        if (_solutionPart.DisplayName == value) return;
        _solutionPart.DisplayName = value;
        FirePropertyChanged(nameof(DisplayName));
      }
    }

    public string Target
    {
      get => _solutionPart.Target;
      set
      {
        if (_solutionPart.Target == value) return;
        _solutionPart.Target = value;
        FirePropertyChanged(nameof(Target));
      }
    }

    public string Script
    {
      get => _solutionPart.Script;
      set
      {
        if (_solutionPart.Script == value) return;
        _solutionPart.Script = value;
        FirePropertyChanged(nameof(Script));
      }
    }

    public ObservableCollection<ISolutionPartItemViewModel> SolutionPartItems => _solutionPartItems;
  }
}
