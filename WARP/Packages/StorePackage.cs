/*
 * Plain data record for one store package, filled by deserializing the store's JSON reply or by
 * mapping a portal package model.
 */
using System;

namespace TelriRa.AutomationPortal.Packages
{
    public class StorePackage
    {
        public string Id { get; set; }

        public string ParentId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public string ContentDownloadUri { get; set; }

        public string ItemUrl { get; set; }

        public DateTime Created { get; set; }
    }
}
