namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// One recorded script action that can be undone on an IScriptObject and compared with other
    /// actions by result.
    /// </summary>
    public interface IScriptActionInfo
    {
        string DisplayName { get; }
        bool Shared { get; }

        void Undo(IScriptObject scriptObject);

        /// <summary>
        /// Compares script actions to check if both actions would generate the same result.
        /// </summary>
        /// <param name="other"> Other script action.</param>
        /// <returns> Returns true in case both script actions generate the same result. The result may
        /// be different since the actions performed are possible to undo.</returns>
        bool HasSameResult(IScriptActionInfo other);
    }
}
