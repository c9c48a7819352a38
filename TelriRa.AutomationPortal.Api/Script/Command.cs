/*
 * Base command with XML-serialized name and trigger; by default it does nothing on execute and
 * accepts any target.
 */
using System;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Script
{
    [Serializable]
    public class Command : ICommand
    {
        [XmlAttribute]
        public virtual string Name { get; set; }

        [XmlAttribute]
        public virtual string Trigger { get; set; }

        public virtual void Execute(IPortalObject target) { }
        public virtual bool SupportsTarget(IPortalObject target) { return true; }
    }
}
