using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// Compiles and runs C# scripts; each script object and property it holds is a property of the script's class.
    /// </summary>
    public interface IScriptRunner
    {
        /// <summary>
        /// Runs the statements of <paramref name="script"/>.
        /// </summary>
        void RunScript(string script);

        /// <summary>
        /// Compiles the given .cs files (parts of the partial class Dynamic.Dynamic) and calls their Run().
        /// </summary>
        void RunScript(IEnumerable<string> scriptFilePaths);

        /// <summary>
        /// The name becomes a property of the compiled script class, so it must be a valid C#
        /// identifier.
        /// </summary>
        void AddScriptProperty(string name, object value);

        IEnumerable<IScriptActionInfo> GetScriptActionInfos();

        /// <summary>
        /// Each given action is undone against the runner's script objects.
        /// </summary>
        void UndoScriptActions(IEnumerable<IScriptActionInfo> scriptActions);
    }
}
