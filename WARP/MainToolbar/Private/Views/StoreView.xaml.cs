using Awesomium.Core;
using Awesomium.Windows.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    partial class StoreView
    {
        WebControl m_WebControl = null;

        public StoreView()
        {
            InitializeComponent();
            // The web control is built at application idle, after this constructor returns. Until
            // then m_WebControl is null, which OnLoaded checks for.
            this.Dispatcher.BeginInvoke(new Action(InitializeWebControl), System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            this.Loaded += OnLoaded;
        }

        void InitializeWebControl()
        {
            // Offscreen rendering, and scaling to the system DPI when AdjustToDpi is set.
            m_WebControl = new WebControl
            {
                AdjustToDpi = true,
                ViewType = WebViewType.Offscreen
            };

            Binding sourceBind = new Binding();
            sourceBind.Path = new PropertyPath("BrowserUrl");
            // The source is the DataContext object as it is now, not a path relative to
            // DataContext, so a DataContext assigned later is not followed.
            sourceBind.Source = this.DataContext;
            BindingOperations.SetBinding(m_WebControl, WebControl.SourceProperty, sourceBind);

            m_ConnectionStatus.Visibility = System.Windows.Visibility.Visible;

            m_WebControl.LoadingFrameFailed += OnLoadFailed;
            m_WebControl.PreviewKeyDown += OnPreviewKeyDown;
            m_WebControlContentControl.Content = m_WebControl;
        }

        /// <summary>
        /// <para>This method can be used to capture key events in this view. Normally a KeyDown event handler would do, but this don't work 
        /// for this WebControl since this introduce a stack overflow in the unmanaged code, thus closing the application in the middle of the day.
        /// </para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The only reason for using this handler is that F5 is taken over by the WebControl. We want to handle this key ourself.
            // Never handle this key event, except for the specific key.

            if (e.Key == Key.System)
            {
                // We need to handle the situation where the system key is both pressed and released, without any other ordinary key
                // presses inbetween. This would result in a PreviewKeyDown event with the Key property set key to Key.System. So we need
                // to check the SystemKey property (representing the "ordinary" key. Then we need to mark the event arguments as handled.
                // Otherwise this would lead to a stack overflow, since the KeyDown handler would be called recursivly.

                if (e.SystemKey == Key.LeftAlt)
                {
                    e.Handled = true;
                }
                else if (e.SystemKey == Key.RightAlt)
                {
                    e.Handled = true;
                }
            }

            // This is not marked handled, so the key still reaches other handlers after the
            // reload.
            if (e.Key == Key.F5)
            {
                m_WebControl.Reload(false);
            }
        }

        void OnLoadFailed(object sender, LoadingFrameFailedEventArgs e)
        {
            // Aborted frames leave the control visible. Any other failure hides it until OnLoaded
            // shows it again and reloads.
            if (e.ErrorCode != NetError.ABORTED)
            {
                m_WebControl.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Nothing to do before the idle initialization has run or while no URL is bound.
            if (m_WebControl == null || m_WebControl.Source == null)
            {
                return;
            }
            // A control hidden by a failed load is shown and reloaded each time the view is loaded
            // again.
            if (m_WebControl.Visibility != System.Windows.Visibility.Visible)
            {
                m_WebControl.Visibility = System.Windows.Visibility.Visible;
                m_WebControl.Reload(true);
            }
        }
    }
}
