using System.Windows;
using System.Windows.Input;

using TelriRa.AutomationPortal.DocumentExplorer.Private;
using TelriRa.AutomationPortal.DocumentExplorer.Private.ViewModels;


namespace TelriRa.AutomationPortal.DocumentExplorer.Views
{
	/// <summary>
	///     Interaction logic for DocumentExplorerView.xaml
	/// </summary>
	public partial class DocumentExplorerView
	{
		public DocumentExplorerView()
		{
			InitializeComponent();
		}


		void MouseScrollHandler(object sender, MouseWheelEventArgs e)
		{
			// Swallow the wheel here and raise a copy on the scroll container, so the outer view
			// scrolls instead of the inner control.
			e.Handled = true;
			var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
				{RoutedEvent = MouseWheelEvent, Source = sender};
			m_ScrollContainer.RaiseEvent(args);
		}


		/// <summary>
		///     Event Handler for pressing the enter key. Certain key press events will not occur
		///     inside ribbon controls, which this search box resides in.
		/// </summary>
		void LaunchSearchOnEnter(object sender, KeyEventArgs e)
		{
			// DataContext must be a DocumentExplorerViewModel, or the cast throws.
			if (e.Key == Key.Return)
			{
				((DocumentExplorerViewModel) DataContext).SearchCommand.Execute(null);
			}
		}
	}
}
