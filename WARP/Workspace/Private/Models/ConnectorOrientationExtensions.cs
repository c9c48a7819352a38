/*
 * Maps a connector orientation to the side facing it, pairing Left with Right and Top with Bottom.
 */
namespace TelriRa.AutomationPortal.Workspace.Private.Models
{
    internal static class ConnectorOrientationExtensions
    {
        internal static ConnectorOrientation Opposed(this ConnectorOrientation orientation)
        {
            switch (orientation)
            {
                case ConnectorOrientation.Left:
                    return ConnectorOrientation.Right;

                case ConnectorOrientation.Top:
                    return ConnectorOrientation.Bottom;

                case ConnectorOrientation.Right:
                    return ConnectorOrientation.Left;

                case ConnectorOrientation.Bottom:
                    return ConnectorOrientation.Top;

                default:
                    // None, and any other unlisted value, maps to None, so Opposed never throws.
                    return ConnectorOrientation.None;
            }
        }
    }
}
