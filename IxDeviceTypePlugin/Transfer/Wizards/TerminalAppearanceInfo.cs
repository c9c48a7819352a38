/*
 * Extends a scanned terminal description with display state for the scan and transfer wizards:
 * selection, age, vendor name, a foreground brush and whether verify is supported. The copy
 * constructor and AssignValues copy the base data, plus the brush when the source is itself a
 * TerminalAppearanceInfo. They then recompute IsVerifySupported from the base communication-server
 * capabilities. Equality adds a type check on top of the base comparison.
 */
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.TargetDescription;

namespace TelriRa.IxDeviceTypePlugin.Transfer.Wizards
{
    public class TerminalAppearanceInfo : TerminalInfo, IScannedNetworkDevice
    {
        /// <summary>
        /// Constant true, so ResetIsVerifySupported always moves past its first check.
        /// </summary>
        private static bool IsFirmwareUpgradeOutdated => true;
        private bool isVerifySupported;
        private bool isSelected;
        private int age;
        private Brush foreground;
        private string vendorName;

        public TerminalAppearanceInfo()
        {
        }

        public TerminalAppearanceInfo(TerminalInfo info)
            : this()
        {
            // Virtual dispatch reaches the override below, which picks the copy path by the
            // runtime type of info.
            AssignValues(info);
        }

        /// <summary>
        /// Gets/Sets whether verify is supported or not
        /// </summary>
        public bool IsVerifySupported
        {
            get { return isVerifySupported; }
            set { isVerifySupported = value; }
        }

        public bool SupportsVnc => true;

        /// <summary>
        /// Gets/Sets whether this info is selected or not
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        /// <summary>
        /// Gets/Sets age information to check if the info is because of retries
        /// </summary>
        public int Age
        {
            get { return age; }
            set { age = value; }
        }

        /// <summary>
        /// Gets/Sets Foreground Brush information to set the colour
        /// </summary>
        public Brush Foreground
        {
            get { return foreground; }
            set { foreground = value; }
        }

        public string VendorName
        {
            get { return vendorName; }
            set { vendorName = value; }
        }

        public virtual void AssignValues(TerminalAppearanceInfo value)
        {
            // base.AssignValues calls TerminalInfo's method directly rather than the override, so
            // there is no recursion; IsSelected, Age and VendorName are not copied.
            base.AssignValues(value);
            this.Foreground = value.Foreground;
        }

        public override void AssignValues(TerminalInfo originalTerminalInfo)
        {
            if (originalTerminalInfo is TerminalAppearanceInfo)
            {
                this.AssignValues(originalTerminalInfo as TerminalAppearanceInfo);
            }
            else
            {
                base.AssignValues(originalTerminalInfo);
            }
            // Runs after either copy path, so the flag always reflects the newly copied
            // capabilities.
            ResetIsVerifySupported();
        }
        /// <summary>
        /// Equals check
        /// </summary>
        /// <param name="obj">Object</param>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            // A plain TerminalInfo never equals this object, even when the base comparison
            // succeeds.
            if (obj is TerminalAppearanceInfo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        public override int GetHashCode()
        {
            // Uses only the base hash, since Equals adds a type check and no compared fields.
            return base.GetHashCode();
        }

        public void SetForeground(bool isTargetingCE)
        {
            // Black is the default; grey (189,189,189) is used when Brand is empty and
            // isTargetingCE is false, or when Brand is set and isTargetingCE is true.
            Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            if (string.IsNullOrEmpty(Brand))
            {
                if (isTargetingCE == false)
                {
                    Foreground = new SolidColorBrush(Color.FromRgb(189, 189, 189));
                }
            }
            else if (isTargetingCE == true)
            {
                Foreground = new SolidColorBrush(Color.FromRgb(189, 189, 189));
            }
        }

        public void ResetForground()
        {
            Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        }

        private void ResetIsVerifySupported()
        {
            if (!IsFirmwareUpgradeOutdated)
            {
                this.IsVerifySupported = false;
                return;
            }

            // Because the property above is true, the result is true only when the terminal
            // supports both starting and stopping the communication server.
            if (SupportsStartCommunicationServer == false)
            {
                this.IsVerifySupported = false;
                return;
            }

            this.IsVerifySupported = SupportsStopCommunicationServer;
        }
    }
}
