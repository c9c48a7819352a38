/*
 * Serializable solution data holding identifiers and a list of concrete SolutionPart items that
 * the ISolution interface exposes as an IEnumerable of ISolutionPart.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    [Serializable]
    public class Solution : ISolution
    {
        #region Constructors

        #region Public

        public Solution()
        {
            // Starts non-null so parts can be added without a null check, though the public setter
            // can still replace it.
            SolutionParts = new List<SolutionPart>();
        }

        #endregion

        #endregion

        #region Properties

        #region Public

        public string Id { get; set; }

        public string PortType { get; set; }

        public string ProtocolName { get; set; }

        public List<SolutionPart> SolutionParts { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Returns the same list instance, so changes to SolutionParts show through the interface.
        /// </summary>
        System.Collections.Generic.IEnumerable<ISolutionPart> ISolution.SolutionParts => SolutionParts;

        #endregion

        #endregion
    }
}
