/*
 * Undo unit for moving devices. When constructed it records each device's Left and Top under the
 * device's Id, and undo writes those points back to the matching devices among the selector's
 * items. Before restoring, it registers a new UndoMove holding the devices' current positions, and
 * that unit serves as the redo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using TelriRa.AutomationPortal.Workspace;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
	public class UndoMove : UndoUnitBase
	{
		readonly MultiSelector _selector;

		/// <summary>
		/// Single-device form, whose description is the localized UndoMovedObject text.
		/// </summary>
		public UndoMove(IDeviceViewModel movableItem, MultiSelector selector)
			: this(Texts.PortalTexts.ResourceManager.GetString("UndoMovedObject", Texts.PortalTexts.Culture), new List<IDeviceViewModel> { movableItem }, selector)
		{
		}

		public UndoMove(string description, IEnumerable<IDeviceViewModel> movableItems, MultiSelector selector)
			: base(description)
		{
			_selector = selector;
			SaveState(movableItems);
		}

		public Dictionary<Guid, Point> Positions { get; private set; }

		void SaveState(IEnumerable<IDeviceViewModel> items)
		{
			Positions = new Dictionary<Guid, Point>();
			foreach (var item in items)
			{
				// Dictionary.Add throws if two items share the same Id.
				Positions.Add(item.Id, new Point(item.Left, item.Top));
			}
		}

		protected override void Undo()
		{
			IDeviceViewModel device = null;

			foreach (var kvp in Positions)
			{
				device = _selector.Items.OfType<IDeviceViewModel>().FirstOrDefault(m => m.Id == kvp.Key);

				// Devices that are no longer among the selector's items are skipped.
				if (device != null)
				{
					device.Left = kvp.Value.X;
					device.Top = kvp.Value.Y;
				}
			}

			base.Undo();
		}

		protected override void RegisterRedoInfo()
		{
			// Only devices recorded in Positions are captured, at their current, not yet restored,
			// positions, because the base class calls this before Undo.
			var elements = _selector.Items.OfType<IDeviceViewModel>().Where(Contains).ToList();

			new UndoMove(UndoDescription, elements, _selector).Register();
		}

		protected override bool Merge(IUndoUnit previousUndoUnit)
		{
			var move = previousUndoUnit as UndoMove;
			if (move == null)
			{
				return false;
			}

			if (!base.Merge(previousUndoUnit))
			{
				return false;
			}

			foreach (var kvp in Positions)
			{
				move.Positions.Add(kvp.Key, kvp.Value);
			}

			return true;
		}

		protected override bool ShouldBeAddedToUndoStack(IUndoUnit previousUndoUnit)
		{
			var shouldBeAdded = base.ShouldBeAddedToUndoStack(previousUndoUnit);
			if (shouldBeAdded)
			{
				return true;
			}

			var previousMove = (UndoMove)previousUndoUnit;
			// Reports that no new entry is needed only when every recorded device has the same
			// point in the previous move. For example, {A:(10,20)} against a previous {A:(10,20),
			// B:(0,0)} gives false, while A at (11,20) gives true.
			foreach (var kvp in Positions)
			{
				Point position;
				if (!previousMove.Positions.TryGetValue(kvp.Key, out position))
				{
					return true;
				}

				if (!Point.Equals(kvp.Value, position))
				{
					return true;
				}
			}

			return false;
		}

		bool Contains(IDeviceViewModel m)
		{
			return Positions.ContainsKey(m.Id);
		}
	}
}
