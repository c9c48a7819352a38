// Stand-in for Actipro WPF DataGrid Contrib (ActiproSoftware.DataGrid.Contrib.Wpf): ThemedDataGrid is the WPF DataGrid as is.
namespace ActiproSoftware.Windows.Controls.DataGrid
{
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }
}
