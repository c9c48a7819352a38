/*
 * Selects the tab given in DefaultTab whenever the attached task tab control becomes visible. The
 * handler is hooked on attach and unhooked on detach. Each change from hidden to visible resets
 * the selection to DefaultTab, discarding whatever tab the user had picked. Becoming hidden
 * changes nothing.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Windows;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Behaviors
{
	internal class SelectDefaultTabBehavior : Behavior<TaskTabControl>
	{
		#region Dependency property - DefaultTab

		public static readonly DependencyProperty DefaultTabProperty = DependencyProperty.Register(
			"DefaultTab",
			typeof(TaskTabItem),
			typeof(SelectDefaultTabBehavior), new PropertyMetadata(null));

		/// <summary>Gets or sets the default tab for the target task tab control.</summary>
		public TaskTabItem DefaultTab
		{
			get { return (TaskTabItem)GetValue(DefaultTabProperty); }
			set { SetValue(DefaultTabProperty, value); }
		}

		#endregion

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
			base.OnDetaching();
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// NewValue is the new visibility, so the reset runs only on the switch to visible. A
			// null DefaultTab is assigned as it is.
			if ((bool)e.NewValue)
			{
				AssociatedObject.SelectedItem = DefaultTab;
			}
		}
	}
}
