// Stand-in for Actipro WPF Ribbon (ActiproSoftware.Ribbon.Wpf): plain controls on the nearest WPF ones.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    /// <summary>
    /// As a ContentControl, this Ribbon draws no tabs or application menu, so IsMinimized and
    /// IsApplicationMenuOpen are stored values that change nothing on screen, whereas Actipro's
    /// Ribbon collapses its tabs and opens its menu for them.
    /// </summary>
    public class Ribbon : ContentControl
    {
        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register(nameof(IsMinimized), typeof(bool), typeof(Ribbon), new PropertyMetadata(false));

        public static readonly DependencyProperty IsApplicationMenuOpenProperty =
            DependencyProperty.Register(nameof(IsApplicationMenuOpen), typeof(bool), typeof(Ribbon),
                new PropertyMetadata(false, (d, e) => ((Ribbon)d).RaiseEvent(
                    new BooleanPropertyChangedRoutedEventArgs(IsApplicationMenuOpenChangedEvent, (bool)e.NewValue))));

        public static readonly RoutedEvent IsApplicationMenuOpenChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(IsApplicationMenuOpenChanged), RoutingStrategy.Bubble,
                typeof(System.EventHandler<BooleanPropertyChangedRoutedEventArgs>), typeof(Ribbon));

        public event System.EventHandler<BooleanPropertyChangedRoutedEventArgs> IsApplicationMenuOpenChanged
        {
            add { AddHandler(IsApplicationMenuOpenChangedEvent, value); }
            remove { RemoveHandler(IsApplicationMenuOpenChangedEvent, value); }
        }

        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        public bool IsApplicationMenuOpen
        {
            get { return (bool)GetValue(IsApplicationMenuOpenProperty); }
            set { SetValue(IsApplicationMenuOpenProperty, value); }
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class Backstage : TabControl
    {
    }

    public class TaskTabControl : TabControl
    {
    }

    public class TaskTabItem : TabItem
    {
    }

    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(Button));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(Button), new PropertyMetadata(false));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
