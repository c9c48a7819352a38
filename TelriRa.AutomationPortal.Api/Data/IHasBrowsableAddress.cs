namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    /// A portal object with a web address that the workspace can open.
    /// </summary>
    public interface IHasBrowsableAddress
    {
        /// <summary>
        /// This is read-only here, and the object itself supplies the address that is opened.
        /// </summary>
        string Url { get; }
    }
}
