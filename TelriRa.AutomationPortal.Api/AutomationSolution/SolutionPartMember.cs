#region Using Directives

using System;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Both flags default to false and are independent; setting one never clears the other.
    /// MemberId defaults to Guid.Empty.
    /// </summary>
    [Serializable]
    public class SolutionPartMember
    {
        #region Properties

        #region Public

        /// <summary>
        /// The member id of the member to refer to.
        /// This member id is used as the name of the present solution member reference.
        /// </summary>
        public Guid MemberId { get; set; }

        /// <summary>
        /// Indicates whether the member is already built as a part of the automation solution.
        /// </summary>
        public bool IsBuilt { get; set; }

        /// <summary>
        /// Indicates whether the member requires being regenerated for the current solution.
        /// This occurs when, for example, a member's other referenced solution part has changed
        /// after the commitment of the present member.
        /// </summary>
        public bool RequiresRegenerate { get; set; }

        #endregion

        #endregion
    }
}
