using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace TelriRa.Common.DragDrop
{
  /// <summary>
  /// Adorner used to display a view feedback during a drag operation.
  /// </summary>
  public class DropPreviewAdorner : Adorner
  {
    /// <summary>
    /// The only visual child. Hit testing is off so the preview does not take mouse input meant for
    /// elements beneath it during the drag.
    /// </summary>
    private readonly ContentPresenter m_ChildPresenter;
    private double m_Top;
    private double m_Left;

    /// <summary>
    /// Creates a new instance of the <see cref="DropPreviewAdorner"/> class.
    /// </summary>
    /// <param name="feedbackUI">The feedback UI.</param>
    /// <param name="adornedElement">The adorned element.</param>
    public DropPreviewAdorner(UIElement feedbackUI, UIElement adornedElement)
      : base(adornedElement)
    {
      m_ChildPresenter = new ContentPresenter
      {
        Content = feedbackUI,
        IsHitTestVisible = false
      };
    }

    /// <summary>
    /// Gets or sets the left coordinate of the content presenter.
    /// </summary>
    /// <value>The left coordinate of the content presenter.</value>
    public double Left
    {
      get
      {
        return m_Left;
      }
      set
      {
        // An unchanged value skips the adorner layer update, avoiding redundant layout passes
        // while the mouse moves.
        if (m_Left != value)
        {
          m_Left = value;
          UpdateParentLayer();
        }
      }
    }

    /// <summary>
    /// Gets or sets the top coordinate of the content presenter.
    /// </summary>
    /// <value>The top coordinate of the content presenter.</value>
    public double Top
    {
      get
      {
        return m_Top;
      }
      set
      {
        if (m_Top != value)
        {
          m_Top = value;
          UpdateParentLayer();
        }
      }
    }

    /// <summary>
    /// The Left/Top translation is added before the base transform, so the group applies the offset
    /// first and the base transform second.
    /// </summary>
    public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
    {
      GeneralTransformGroup transformGroup = new GeneralTransformGroup
      {
        Children =
                {
                    new TranslateTransform(Left, Top)
                }
      };

      // If the mouse has been moved, ensure that the preview action is visible.
      if (Left > 0)
      {
        // Only a positive Left makes the preview visible, and this code never hides it again.
        Visibility = Visibility.Visible;
      }

      transformGroup.Children.Add(base.GetDesiredTransform(transform));
      return transformGroup;
    }

    /// <summary>
    /// Always exactly one child, the presenter, so GetVisualChild ignores the index.
    /// </summary>
    protected override int VisualChildrenCount
    {
      get { return 1; }
    }

    protected override Size MeasureOverride(Size constraint)
    {
      m_ChildPresenter.Measure(constraint);
      return m_ChildPresenter.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      // The presenter fills the final size at the origin; its on-screen position comes only from
      // GetDesiredTransform.
      m_ChildPresenter.Arrange(new Rect(finalSize));
      return finalSize;
    }

    protected override Visual GetVisualChild(int index)
    {
      return m_ChildPresenter;
    }

    private void UpdateParentLayer()
    {
      // Parent is null until the adorner is in a layer; no update is requested until then.
      AdornerLayer parent = Parent as AdornerLayer;
      parent?.Update(AdornedElement);
    }
  }
}
