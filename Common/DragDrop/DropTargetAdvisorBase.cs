using System;
using System.Threading.Tasks;
using System.Windows;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.Common.DragDrop
{
  public abstract class DropTargetAdvisorBase : DependencyObject, IDropTargetAdvisor
  {
    public static readonly DependencyProperty DataObjectNameProperty;
    public static readonly DependencyProperty TargetUIProperty;
    /// <summary>
    /// Derived classes decide whether the drop point is adjusted by the mouse offset.
    /// </summary>
    public abstract bool ApplyMouseOffset { get; }

    /// <summary>
    /// Registers the properties statically. DataObjectName has no default, so it must be set before
    /// validation.
    /// </summary>
    static DropTargetAdvisorBase()
    {
      DataObjectNameProperty=DependencyProperty.Register("DataObjectName", typeof(string), typeof(DropTargetAdvisorBase));
      TargetUIProperty = DependencyProperty.Register("TargetUI", typeof(UIElement), typeof(DropTargetAdvisorBase));
    }

    /// <summary>
    /// Gets or sets the data object name.
    /// </summary>
    /// <value>The name of the data object.</value>
    public string DataObjectName
    {
      get { return (string)GetValue(DataObjectNameProperty); }
      set { SetValue(DataObjectNameProperty, value); }
    }

    /// <summary>
    /// Gets or sets the target UI.
    /// </summary>
    /// <value>The target UI.</value>
    public UIElement TargetUI
    {
      get { return (UIElement)GetValue(TargetUIProperty); }
      set { SetValue(TargetUIProperty, value); }
    }

    /// <summary>
    /// Defaults to TargetUI; override when drop positions should be measured against another
    /// control.
    /// </summary>
    public virtual UIElement DropPositionBasedControl => TargetUI;

    /// <summary>
    /// Called when the drop is completed, works async.
    /// </summary>
    /// <param name="obj">The dropped data.</param>
    /// <param name="dropPoint">The computed top left point for an element</param>
    public abstract Task OnDropCompletedAsync(IDataObject obj, Point dropPoint);


    /// <summary>
    /// Determines whether the specified drag operation is valid.
    /// </summary>
    /// <param name="obj">The dragged object.</param>
    /// <returns><c>true</c> if the dragged object is valid, <c>false</c> otherwise.</returns>
    public bool IsValidDataObject(IDataObject obj)
    {
      Assert.IsNotNull(obj, "Target data object must not be null");
      Assert.IsNotNull(this.DataObjectName, "DataObjectName property must be set for the advisor.");

      // A missing format returns false, so OnIsValidDataObject only ever receives payloads stored
      // under DataObjectName.
      if (!obj.GetDataPresent(this.DataObjectName))
        return false;

      // Derived classes can reject individual payloads; the default accepts everything present.
      return this.OnIsValidDataObject(obj.GetData(DataObjectName));
    }

    public async Task<IDragDataContext> CreateVisualFeedbackAsync(IDataObject data)
    {
      if (DataObjectNameProperty == null)
        throw new ArgumentNullException(nameof(DataObjectNameProperty));

      // A missing payload, or one that is not IVisualFeedback, yields null instead of a context,
      // so callers must handle null.
      IVisualFeedback visualFeedback = data.GetData(DataObjectName) as IVisualFeedback;
      if (visualFeedback == null)
        return null;

      return await visualFeedback.CreateDataContextAsync();

    }

    /// <summary>
    /// Defaults to TargetUI; override to report a different container.
    /// </summary>
    public virtual UIElement GetTopContainer()
    {
      return TargetUI;
    }

    protected virtual bool OnIsValidDataObject(object dataObject)
    {
      return true;
    }
  }
}
