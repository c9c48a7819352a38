/*
 * Abstract base view model that exposes a Connector model's Id, Name and device-relative position
 * for binding. Position writes go straight into the wrapped model, and each one that changes the
 * value raises PropertyChanged. Every connector reports the same fixed 8 by 8 size.
 */
using System;
using System.Windows;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.Common.Mvvm;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
	internal abstract class ConnectorViewModel : ViewModelBase, IConnectorViewModel
	{
		private readonly Connector connector;

		protected ConnectorViewModel(Connector connector)
		{
			Assert.IsNotNull(connector);
			this.connector = connector;
		}

		public Guid Id
		{
			get { return connector.Id; }
		}

		public Point RelativePositionToDevice
		{
			get
			{
				return connector.RelativePositionToDevice;
			}

			set
			{
				// Returning early avoids a redundant change notification when a binding writes
				// back the same point.
				if (connector.RelativePositionToDevice == value)
				{
					return;
				}

				connector.RelativePositionToDevice = value;

				this.FirePropertyChanged("RelativePositionToDevice");
			}
		}

		public string Name
		{
			get { return connector.Name; }
		}

		public double Width { get { return 8; } }
		public double Height { get { return 8; } }

		/// <summary>
		/// Built from the fixed Width and Height, so it is always (8, 8).
		/// </summary>
		public Size Size { get { return new System.Windows.Size(this.Width, this.Height); } }

		IConnector IConnectorViewModel.Connector { get { return connector; } }
	}
}
