using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using TelriRa.Common.Mvvm;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Text;
  using Api.Devices;
  using Api.DeviceEditor;
  using Api.ResourceDictionary;
  using Common.Mvvm;

  #endregion

  /// <summary>
  /// View model for an edited device.
  /// </summary>
  internal class EditedDeviceViewModel : ViewModelBase, IEditDeviceViewModel, INotifyPropertyChanged
  {
    #region Private member variables

    private readonly IEditDevice device;

    private readonly IDeviceResourceService deviceResourceService;

    private readonly List<IDeviceEditorPartViewModel> deviceEditorParts;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="EditedDeviceViewModel"/> class.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="deviceResourceService">The device resource service.</param>
    /// <param name="resourceDictionaryInjectorService">The resource dictionary injector service.</param>
    /// <param name="editorViewModelProviders">The editor view model providers.</param>
    public EditedDeviceViewModel(IEditDevice device, IDeviceResourceService deviceResourceService, IResourceDictionaryInjectorService resourceDictionaryInjectorService, IEnumerable<IEditorViewModelProvider> editorViewModelProviders)
    {
      this.deviceResourceService = deviceResourceService;
      this.device = device;
      // Any change on the device marks the editor as changed, including changes made through this
      // wrapper's own setters.
      this.device.PropertyChanged += (s, e) =>
        {
          this.IsChanged = true;
          // The device's Absolute... names are raised again under this wrapper's names, because
          // bindings and DeviceEditorViewModel listen for ImageUri and DataTemplatePath.
          if (e.PropertyName == "AbsoluteImageUri")
          {
            this.FirePropertyChanged("ImageUri");
          }
          else if (e.PropertyName == "AbsoluteDataTemplateUri")
          {
            this.FirePropertyChanged("DataTemplatePath");
          }
          else
          {
            this.FirePropertyChanged(e.PropertyName);
          }
        };

      this.deviceEditorParts = new List<IDeviceEditorPartViewModel>();

      // Only providers that accept this device contribute parts. One provider may contribute
      // several parts.
      var viewModels = editorViewModelProviders.Where(v => v.CanProvide(device)).SelectMany(v => v.Provide(device));
      // OrderBy is stable, so parts with equal SortIndex keep the order in which the providers
      // returned them.
      foreach (var viewModel in viewModels.OrderBy(vm => vm.SortIndex))
      {
        // The part's data template dictionary is registered before the part is added, so the
        // template exists when the part is shown.
        resourceDictionaryInjectorService.LoadAndRegisterResourceDictionary(viewModel.DataTemplateUri);
        // Both property changes and Changed events from a part mark the whole editor as changed.
        viewModel.PropertyChanged += new PropertyChangedEventHandler(this.IsChangedHandler);
        viewModel.Changed += this.IsChangedHandler;
        this.deviceEditorParts.Add(viewModel);
      }
    }

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether this instance is changed.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is changed; otherwise, <c>false</c>.
    /// </value>
    public bool IsChanged
    {
      get
      {
        return this.GetValue<bool>();
      }

      set
      {
        this.SetValue(value);
      }
    }

    /// <summary>
    /// Gets the device editor parts.
    /// </summary>
    /// <value>
    /// The device editor parts.
    /// </value>
    public List<IDeviceEditorPartViewModel> DeviceEditorParts
    {
      get
      {
        return this.deviceEditorParts;
      }
    }

    /// <summary>
    /// Gets or sets the URI to the catalog image.
    /// </summary>
    /// <value>
    /// The catalog image URI.
    /// </value>
    public string CatalogImageUri
    {
      get { return this.device.CatalogImageUri; }
      set { this.device.CatalogImageUri = value; }
    }

    /// <summary>
    /// Gets or sets the URI to the image.
    /// </summary>
    public string ImageUri
    {
      get { return this.device.AbsoluteImageUri; }
      set
      {
        // The absolute path is stored first. The relative form is then derived from the folder of
        // the device file.
        this.device.AbsoluteImageUri = value;
        if (string.IsNullOrEmpty(value))
        {
          this.device.RelativeImageUri = null;
        }
        else
        {
          // Throws ArgumentException when the image shares no first path segment with the device
          // file, for example when it is on another drive.
          this.device.RelativeImageUri = GetRelativePath(Path.GetDirectoryName(this.device.DeviceFilePath), value);
        }
      }
    }

    /// <summary>
    /// Gets the data template path.
    /// </summary>
    /// <value>
    /// The data template path.
    /// </value>
    public string DataTemplatePath
    {
      get { return this.device.AbsoluteDataTemplateUri; }
      set
      {
        this.device.AbsoluteDataTemplateUri = value;
        if (string.IsNullOrEmpty(value))
        {
          this.device.RelativeDataTemplateUri = null;
        }
        else
        {
          // Same rule as ImageUri: an empty value clears the relative form, and a path with no
          // shared root throws.
          this.device.RelativeDataTemplateUri = GetRelativePath(Path.GetDirectoryName(this.device.DeviceFilePath), value);
        }
      }
    }
    
    /// <summary>
    /// Gets or sets the relative data template key.
    /// </summary>
    /// <value>
    /// The relative data template key.
    /// </value>
    public string RelativeDataTemplateKey
    {
      get { return this.device.RelativeDataTemplateKey; }
      set { this.device.RelativeDataTemplateKey = value; }
    }
    #endregion

    /// <summary>
    /// Handles a Changed event
    /// </summary>
    /// <param name="sender">The event sender</param>
    /// <param name="e">The event args</param>
    private void IsChangedHandler(object sender, EventArgs e)
    {
      this.IsChanged = true;
    }
    
    #region Static methods
    /// <summary>
    /// Gets the relative path.
    /// </summary>
    /// <param name="relativeTo">The dir from which the target is relative.</param>
    /// <param name="path">The target.</param>
    /// <returns>The path relative to the dir.</returns>
    public static string GetRelativePath(string relativeTo, string path)
    {
      string[] absoluteDirectories = relativeTo.Split('\\');
      string[] relativeDirectories = path.Split('\\');

      //Get the shortest of the two paths
      int len = absoluteDirectories.Length < relativeDirectories.Length ? absoluteDirectories.Length : relativeDirectories.Length;

      //Use to determine where in the loop we exited
      int lastCommonRoot = -1;
      int index;

      //Find common root
      for (index = 0; index < len; index++)
      {
        if (absoluteDirectories[index] == relativeDirectories[index])
        {
          lastCommonRoot = index;
        }
        else
        {
          break;
        }
      }

      //If we didn't find a common prefix then throw
      if (lastCommonRoot == -1)
      {
        // Raised when even the first segments differ, so at least the drive or root must match.
        throw new ArgumentException("Paths do not have a common base");
      }

      //Build up the relative path
      StringBuilder relativePath = new StringBuilder();

      //Add on the ..
      for (index = lastCommonRoot + 1; index < absoluteDirectories.Length; index++)
      {
        // Empty segments, such as those from a trailing backslash, do not add a parent step.
        if (absoluteDirectories[index].Length > 0)
        {
          relativePath.Append("..\\");
        }
      }

      //Add on the folders
      for (index = lastCommonRoot + 1; index < relativeDirectories.Length - 1; index++)
      {
        relativePath.Append(relativeDirectories[index] + "\\");
      }

      // The last segment is the file name and is added without a trailing separator.
      relativePath.Append(relativeDirectories[relativeDirectories.Length - 1]);

      return relativePath.ToString();
    }
    #endregion

  }
}
