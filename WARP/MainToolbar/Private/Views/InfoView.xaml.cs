/*
 * Code-behind that adds a web control to the news grid once the dispatcher is idle, showing the
 * page named by the data context's NewsUrl.
 */
using Awesomium.Core;
using Awesomium.Windows.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    partial class InfoView
    {
        public InfoView()
        {
            InitializeComponent();
            this.Dispatcher.BeginInvoke(new Action(InitializeWebControl), System.Windows.Threading.DispatcherPriority.ApplicationIdle);

        }

        void InitializeWebControl()
        {
            WebControl wc = new WebControl();
            Binding sourceBind = new Binding();
            sourceBind.Path = new PropertyPath("NewsUrl");
            // The binding's source is fixed to the data context at this moment, so a later
            // DataContext change does not rebind it.
            sourceBind.Source = this.DataContext;
            BindingOperations.SetBinding(wc, WebControl.SourceProperty, sourceBind);

            m_NewsGrid.Children.Add(wc);
        }
    }
}
