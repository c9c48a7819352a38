/*
 * Lists connector orientations: none, or one of the four sides.
 */
namespace TelriRa.AutomationPortal.Workspace.Private.Models
{
   internal enum ConnectorOrientation
   {
      None,
      Left,
      Top,
      Right,
      Bottom       
   }
}
