/*
 * WPF window for import variable conflicts; the Cinch attribute links the
 * "ImportVariableConflictDialogViewModel" popup key to this window, and the constructor only loads
 * the XAML.
 */
using TelriRa.AutomationPortal.Variables.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.Variables.Views
{
	[Cinch.PopupNameToViewLookupKeyMetadata("ImportVariableConflictDialogViewModel", typeof(ImportVariableConflictDialog))]
	internal partial class ImportVariableConflictDialog : Window
	{
		#region constructor

		public ImportVariableConflictDialog()
		{
			InitializeComponent();
		}

		#endregion
	}
}
