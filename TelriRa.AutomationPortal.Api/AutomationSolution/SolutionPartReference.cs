/*
 * Points at a solution part by its solution's Guid and the part's string id.
 */
#region Using Directives

using System;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    [Serializable]
    public class SolutionPartReference
    {
        #region Public

        public Guid SolutionId { get; set; }

        public string SolutionPartId { get; set; }

        #endregion
    }
}
