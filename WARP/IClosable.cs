using System.Threading.Tasks;

namespace TelriRa.AutomationPortal
{
    /// <summary>
    /// Interface for closing the view
    /// </summary>
    public interface IClosable
    {
        /// <summary>
        /// Runs before Close and reports a bool result, which may arrive later.
        /// </summary>
        Task<bool> ClosingAsync();

        /// <summary>
        /// Closes the view
        /// </summary>
        void Close();
    }
}
