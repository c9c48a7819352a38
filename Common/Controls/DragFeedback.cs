/*
 * Adds no members to Control, so its appearance comes entirely from templating.
 */
using System.Windows.Controls;

namespace TelriRa.Common.Controls
{
  public class DragFeedback : Control
  {
    public DragFeedback()
    {

    }
  }
}
