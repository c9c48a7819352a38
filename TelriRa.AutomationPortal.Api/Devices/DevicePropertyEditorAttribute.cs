/*
 * Attribute naming the editor type for a device property and the page that editor belongs to. Page
 * is 0 when omitted, and both values are fixed at construction.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public class DevicePropertyEditorAttribute : System.Attribute
    {
        private Type propertyEditorType;
        private int page;

        public DevicePropertyEditorAttribute(Type propertyEditorType, int page = 0)
        {
            PropertyEditorType = propertyEditorType;
            Page = page;
        }

        public Type PropertyEditorType
        {
            get { return propertyEditorType; }
            private set { propertyEditorType = value; }
        }

        public int Page
        {
            get { return page; }
            private set { page = value; }
        }
    }
}
