/*
 * Serializable content of a solution part: its id, target, member list, script, properties and
 * files.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    [Serializable]
    public class SolutionPartContent
    {
        #region Constructors

        #region Public

        public SolutionPartContent()
        {
            // Only Members is created here; Properties and Files stay null until assigned, so
            // readers must check them.
            Members = new List<SolutionPartMember>();
        }

        #endregion

        #endregion

        #region Properties

        #region Public

        public string Id { get; set; }

        public string Target { get; set; }

        public List<SolutionPartMember> Members { get; set; }

        /// <summary>
        /// Script
        /// </summary>
        public string Script { get; set; }

        public List<SolutionProperty> Properties { get; set; }

        public List<SolutionFile> Files { get; set; }

        #endregion

        #endregion
    }
}
