using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.Test
{
	/// <summary>
	/// Interaction logic for TestToolWindow.xaml
	/// </summary>
	[Export]
	public partial class TestToolWindow : UserControl
	{
		public TestToolWindow()
		{
			InitializeComponent();
		}
	}
}
