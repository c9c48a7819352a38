using System;
using System.Diagnostics;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using CoDeSys.Sdk;
using CoDeSysPlugin.Interface;
using Portal.Api.Contract;
using TelriRa.CoDeSysPlugin;

/// <summary>
/// Does what CODESYS does to start the portal plug-in: it sets its engine, creates the plug-in class of type GUID
/// {C896357D-D25D-415F-A3CB-5614EF54E891} and raises UIReady, on which the plug-in hosts IPortalApplicationService
/// on the pipe the portal computes (under Mono the host opens, but Mono's WCF cannot carry the duplex contract to a portal).
/// </summary>
internal static class Program
{
    private static void Main()
    {
        // The component manager is constructed before the engine, and its instance is not kept.
        new ComponentManager();
        var engine = new Engine();
        SystemInstances.Engine = engine;
        // The plug-in class is found by its TypeGuid attribute. Single throws unless exactly one
        // type in the assembly carries that guid.
        var channelType = typeof(PortalCommunicationChannel).Assembly.GetTypes()
            .Single(x => x.GetCustomAttributes(typeof(TypeGuidAttribute), false).Cast<TypeGuidAttribute>().Any(a => a.Guid == new Guid("C896357D-D25D-415F-A3CB-5614EF54E891")));
        var plugin = (IPortalCoDeSysPlugin)Activator.CreateInstance(channelType);
        // UIReady is raised only after the plug-in exists, so its handler has run before the pipe
        // name is printed.
        engine.RaiseUIReady();

        var process = Process.GetCurrentProcess();
        // The pipe name depends on both process name and id, so each running process gets its own
        // pipe.
        Console.WriteLine($"{plugin.GetType().Name}: net.pipe://localhost/{PipeNames.GetPortalPipeName(process.ProcessName, process.Id)}; Enter ends.");
        Console.ReadLine();
    }
}
