#region Using Directives

using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using TelriRa.AutomationPortal.Api.Data;

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Models
{
    /// <summary>
    /// Contains main properties for a regular line.
    /// </summary>
    [Serializable]
    public class Line : ModelBase 
    {
        /// <summary>
        /// Start position of the line.
        /// </summary>
        private Point m_Start;

        /// <summary>
        /// End position of the line
        /// </summary>
        private Point m_End;

        /// <summary>
        /// Left position of the line
        /// </summary>
        private double m_Left;

        /// <summary>
        /// Top position of the line
        /// </summary>
        private double m_Top;

        /// <summary>
        /// Gets or sets the start position.
        /// </summary>
        public Point Start
        {
            get
            {
                return m_Start;
            }
            set
            {
                // Line keeps plain fields and raises change notification by hand. Every set
                // notifies, even when the value is unchanged.
                m_Start = value;
                FirePropertyChanged(nameof(Start));
            }
        }

        /// <summary>
        /// Get or sets the end position.
        /// </summary>
        public Point End
        {
            get
            {
                return m_End;
            }
            set
            {
                m_End = value;
                FirePropertyChanged(nameof(End));
            }
        }

        /// <summary>
        /// Gets or sets the distance from the left corner of the canvas.
        /// </summary>
        public double Left
        {
            get
            {
                return m_Left;
            }
            set
            {
                // Left and Top are stored apart from Start and End. Setting one pair never updates
                // the other, so callers must keep them consistent.
                m_Left = value;
                FirePropertyChanged(nameof(Left));
            }
        }

        /// <summary>
        /// Gets or sets the distance from the top corner of the canvas.
        /// </summary>
        public double Top
        {
            get
            {
                return m_Top;
            }
            set
            {
                m_Top = value;
                FirePropertyChanged(nameof(Top));
            }
        }
    }
}
