using System;

namespace TelriRa.AutomationPortal.Ribbon {
    /// <summary>
    /// Event data for a backstage stage. The name is fixed at construction and is passed through as
    /// given, including null.
    /// </summary>
    public class BackstageEventArgs : EventArgs {
        private readonly string _stageName;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackstageEventArgs"/> class.
        /// </summary>
        /// <param name="stageName">Name of the stage.</param>
        public BackstageEventArgs(string stageName) {
            _stageName = stageName;
        }

        /// <summary>
        /// Gets the name of the stage.
        /// </summary>
        /// <value>The name of the stage.</value>
        public string StageName {
            get { return _stageName; }
        }
    }
}
