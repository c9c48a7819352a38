namespace TelriRa.AutomationPortal.Api.Ribbon
{
    /// <summary>
    /// An item that a plug-in adds to the portal's ribbon (the main toolbar shows every exported one).
    /// </summary>
    public interface IRibbonItem
    {
    }
}
