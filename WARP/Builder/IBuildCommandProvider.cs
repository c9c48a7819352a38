/*
 * Declares factories for build commands that generate, regenerate, deploy and retrieve. Buildables
 * arrive as a Func, so each command can obtain the set when it needs it, and deploy and retrieve
 * also take Ethernet ports.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using System;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Builder
{
    internal interface IBuildCommandProvider
    {
        IBuildCommand ProvideGenerateCommand();

        IBuildCommand ProvideGenerateCommand(Func<IEnumerable<IBuildable>> buildables);

        IBuildCommand ProvideRegenerateCommand(Func<IEnumerable<IBuildable>> buildables);

        IBuildCommand ProvideDeployCommand(EthernetPort[] ethernetPorts, Func<IEnumerable<IBuildable>> buildables);

        IBuildCommand ProvideRetrieveCommand(EthernetPort[] ethernetPorts, Func<IEnumerable<IBuildable>> buildable);
    }
}
