/*
 * Exposes store packages as a task-valued property, and builds a store package list from portal
 * package models.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Packages.Models;

namespace TelriRa.AutomationPortal.Packages
{
   internal interface IStorePackagesService
   {
      Task<IEnumerable<StorePackage>> StorePackages { get; }

      List<StorePackage> CreateStorePackages(IEnumerable<PortalPackageModel> packages);
   }
}
