/*
 * Base undo unit that implements IUndoUnit explicitly by forwarding to protected virtual members,
 * which subclasses override. The defaults do nothing on undo, never merge and always ask to be
 * stacked. Register hands the unit to an IUndoService resolved from the service locator.
 */
using System.Diagnostics;

namespace TelriRa.AutomationPortal.Undo.UndoUnits
{
	public class UndoUnitBase : IUndoUnit
	{
		protected UndoUnitBase(string undoDescription)
		{
			UndoDescription = undoDescription;
		}

		protected string UndoDescription { get; set; }

		protected virtual bool Merge(IUndoUnit previousUndoUnit)
		{
			return false;
		}

		protected virtual bool ShouldBeAddedToUndoStack(IUndoUnit previousUndoUnit)
		{
			return true;
		}

		public virtual void Register()
		{
			UndoService.RegisterUndoUnit(this);
		}

		protected virtual void Undo() {}
		protected virtual void RegisterRedoInfo() { }

		IUndoService UndoService
		{
			get
			{
				// The service is resolved on first use and then cached, so the locator must be
				// configured before Register is first called.
				if (_undoService == null)
				{
					_undoService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IUndoService>();
				}

				return _undoService;
			}
		}

		#region IUndoUnit implementation

		void IUndoUnit.Undo()
		{
			// Redo info is registered before undoing so that it captures the state the undo is
			// about to replace.
			RegisterRedoInfo();
			Undo();
		}

		string IUndoUnit.UndoDescription
		{
			[DebuggerStepThrough]
			get
			{
				return UndoDescription;
			}
			[DebuggerStepThrough]
			set
			{
				UndoDescription = value;
			}
		}

		[DebuggerStepThrough]
		bool IUndoUnit.Merge(IUndoUnit previousUndoUnit) 
		{
			return Merge(previousUndoUnit);
		}

		[DebuggerStepThrough]
		bool IUndoUnit.ShouldBeAddedToUndoStack(IUndoUnit previousUndoUnit) 
		{
			return ShouldBeAddedToUndoStack(previousUndoUnit);
		}

		#endregion

		IUndoService _undoService;
	}
}
