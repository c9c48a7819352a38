using System.Windows;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.Common.DragDrop
{
  /// <summary>
  /// Base class for drag source advisors.
  /// </summary>
  public abstract class DragSourceAdvisorBase : DependencyObject, IDragSourceAdvisor
  {
    public static readonly DependencyProperty DataObjectNameProperty;
    public static readonly DependencyProperty SourceUIProperty;
    /// <summary>
    /// Derived classes declare which drag effects this source allows.
    /// </summary>
    public abstract DragDropEffects SupportedEffects { get; }

    /// <summary>
    /// Registers the properties before any instance exists. Neither has a default, so both stay
    /// null until set.
    /// </summary>
    static DragSourceAdvisorBase()
    {
      DataObjectNameProperty = DependencyProperty.Register("DataObjectName", typeof(string), typeof(DragSourceAdvisorBase));
      SourceUIProperty = DependencyProperty.Register("SourceUI", typeof(UIElement), typeof(DragSourceAdvisorBase));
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
    /// Gets or sets the source UI.
    /// </summary>
    /// <value>The source UI.</value>
    public UIElement SourceUI
    {
      get { return (UIElement)GetValue(SourceUIProperty); }
      set { SetValue(SourceUIProperty, value); }
    }

    /// <summary>
    /// Gets the data object.
    /// </summary>
    /// <param name="draggedElement">The dragged element.</param>
    /// <returns></returns>
    public DataObject GetDataObject(UIElement draggedElement)
    {
      // DataObjectName is the format key. Drop targets test GetDataPresent with their own
      // DataObjectName, so source and target must use the same name.
      Assert.IsNotNull(DataObjectName, "DataObjectName property must be set for the advisor.");
      // The payload comes from the derived class and is stored under DataObjectName.
      return new DataObject(DataObjectName, InternalGetDataObject(draggedElement));
    }

    /// <summary>
    /// Defaults to SourceUI; override to report a different container.
    /// </summary>
    public virtual UIElement GetTopContainer()
    {
      return SourceUI;
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the dragged element is draggable.
    /// </summary>
    /// <param name="draggedElement">The dragged element.</param>
    /// <returns>True if the element is draggable, false otherwise.</returns>
    public abstract bool IsDraggable(UIElement draggedElement);

    /// <summary>
    /// When overridden in a derived class, called when the drop has been completed.
    /// </summary>
    /// <param name="draggedElement">The element being dragged.</param>
    /// <param name="finalEffects">The final drop effects.</param>
    public abstract void FinishDrag(UIElement draggedElement, DragDropEffects finalEffects);

    /// <summary>
    /// When overridden in a derived class, gets the item being dragged.
    /// </summary>
    /// <param name="draggedElement">The dragged element.</param>
    /// <returns>The object that represents the dragged element.</returns>
    protected abstract object InternalGetDataObject(UIElement draggedElement);
  }
}
