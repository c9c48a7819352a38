/*
 * Base contract for IDE client services, listing root components as reference type T.
 */
using System.Collections.Generic;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Interfaces
{
    public interface IClientServiceIde
    {
        IEnumerable<T> GetRootComponents<T>() where T : class;
    }
}
