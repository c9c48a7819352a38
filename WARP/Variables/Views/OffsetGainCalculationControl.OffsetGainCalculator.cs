/*
 * Code-behind of the offset and gain calculation control, which only loads its XAML.
 */
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.Variables.Views
{
  public partial class OffsetGainCalculationControl : UserControl
  {
    public OffsetGainCalculationControl()
    {
      this.InitializeComponent();
    }
  }
}
