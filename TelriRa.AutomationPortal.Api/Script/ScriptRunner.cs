/*
 * Compiles C# scripts in memory and runs them against named objects. Objects are registered by
 * name. At run time each name becomes a dynamic property of a generated class Dynamic.Dynamic,
 * which derives from ScriptBase. For a single-line script the text becomes the body of a generated
 * Run method. Script files are instead compiled alongside a class template that carries only the
 * properties. After compiling, the runner creates an instance, sets each property to its
 * registered object, and invokes Run by reflection. Compile and execution errors are logged and
 * reported as warning messages, not rethrown.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TelriRa.Common.Messages;
using Microsoft.CSharp;

namespace TelriRa.AutomationPortal.Api.Script
{
    using Logging;

    public class ScriptRunner : IScriptRunner
    {
        private readonly ILoggerFacade m_logger;

        #region Construction

        public ScriptRunner(ILoggerFacade logger, IMessageService messageService)
        {
            this.m_logger = logger;
            this.m_objects = new Dictionary<string, object>();
            this.m_messageService = messageService;
        }

        #endregion Construction

        #region Public Methods

        /// <summary>
        /// Runs (single-line) script.
        /// </summary>
        /// <param name="script"></param>
        public void RunScript(string script)
        {
            // The text is placed inside the generated Run method, so it must consist of statements
            // valid in a method body.
            this.RunScriptAsync(new string[] { script }, false);
        }

        /// <summary>
        /// Runs (multi-line) script.
        /// </summary>
        /// <param name="scriptFilePaths">Collection of .cs file paths.</param>
        public void RunScript(IEnumerable<string> scriptFilePaths)
        {
            //Load all scripts before execution
            var scripts = scriptFilePaths.Select(File.ReadAllText);
            // Select is lazy, so the files are actually read when the sources are gathered inside
            // the try block. A missing file is therefore reported as a script error, not thrown to
            // the caller.
            RunScriptAsync(scripts, true);
        }

        public void AddScriptObject(string name, object scriptObject)
        {
            // Registering an existing name replaces the earlier object.
            this.m_objects[name] = scriptObject;
        }

        public void AddScriptProperty(string name, object value)
        {
            this.AddScriptObject(name, value);
        }

        /// <summary>
        /// Get all ScriptActionInfos for all ScriptObjects added to ScriptRunner.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IScriptActionInfo> GetScriptActionInfos()
        {
            var scriptActions = new List<IScriptActionInfo>();
            // Only registered objects that implement IScriptObject contribute actions.
            foreach (var scriptObject in this.m_objects.Values.OfType<IScriptObject>())
                scriptActions.AddRange(scriptObject.ScriptActions);
            return scriptActions.AsEnumerable();
        }

        /// <summary>
        /// Undo script actions.
        /// </summary>
        /// <param name="scriptActions">ScriptActionInfos to undo</param>
        public void UndoScriptActions(IEnumerable<IScriptActionInfo> scriptActions)
        {
            // Every given action is undone against every registered object, each cast to
            // IScriptObject.
            foreach (var scriptObject in this.m_objects.Values)
            {
                foreach (var scriptAction in scriptActions)
                    scriptAction.Undo((IScriptObject)scriptObject);
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void RunScriptAsync(IEnumerable<string> scripts, bool containsMethods)
        {
            try
            {
                var sources = new List<string>();

                // The assembly is kept in memory only, and warnings do not fail the build.
                var compilerParams = new CompilerParameters
                {
                    GenerateInMemory = true,
                    TreatWarningsAsErrors = false,
                    GenerateExecutable = false,
                    CompilerOptions = "/optimize"
                };

                // The executing assembly is referenced by its file location, so scripts can use
                // its types such as ScriptBase.
                var referenced = new[] { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll", "Common.dll", "TelriRa.AutomationPortal.Api.Contract.dll", Assembly.GetExecutingAssembly().Location };
                compilerParams.ReferencedAssemblies.AddRange(referenced);
                var csProvider = new CSharpCodeProvider(
                    new Dictionary<String, String>
                    {
                            {"CompilerVersion", "v4.0"}
                    });

                string code;
                if (containsMethods)
                {
                    // The class template declares no Run method. Run must then come from the
                    // script files, which can extend the partial class Dynamic, or from
                    // ScriptBase.
                    code = Templates.ClassTemplate;
                    sources.AddRange(scripts);
                }
                else
                {
                    // Several lines are joined with the platform newline before being placed into
                    // the Run body.
                    var scriptCode = String.Join(Environment.NewLine, scripts);
                    code = Templates.RunTemplate;
                    code = code.Replace(Templates.UserScriptTag, scriptCode);
                    code = code.Replace(Templates.UserScriptTag, scriptCode);
                }

                var usingStatements = GetUsingStatements();

                // The property declarations are inserted into the class template in both modes.
                code = code.Replace(Templates.UsingTag, usingStatements);
                sources.Add(code);

                var compilerResults = csProvider.CompileAssemblyFromSource(compilerParams, sources.ToArray());

                // All compiler messages are joined into one exception, which the general catch
                // below logs and reports.
                if (compilerResults.Errors.HasErrors)
                {
                    var error = "Failed to compile script.";
                    foreach (CompilerError er in compilerResults.Errors)
                        error += "\n" + er.ToString();

                    throw new Exception(error);
                }

                var compiledModule = compilerResults.CompiledAssembly.GetModules()[0];
                Type dynamicType = null;
                if (compiledModule != null)
                {
                    // The type name must match the namespace and class declared in the templates.
                    dynamicType = compiledModule.GetType("Dynamic.Dynamic");
                    if (dynamicType == null)
                        throw new Exception("Could not find type for Dynamic");
                }

                var dynamicObject = Activator.CreateInstance(dynamicType);

                // Each registered name has a matching property declared by GetUsingStatements, so
                // the lookup by key finds it.
                foreach (var member in this.m_objects)
                    dynamicType.GetProperty(member.Key).SetValue(dynamicObject, member.Value);
                // Exceptions thrown inside Run arrive wrapped in TargetInvocationException, so the
                // first catch reports the inner exception.
                dynamicType.GetMethod("Run").Invoke(dynamicObject, null);
            }
            catch (TargetInvocationException ex)
            {
                this.m_logger.Error("Failed to execute script.", ex.InnerException, "Script", "Failed to execute script");
                this.m_messageService.AddMessage("Execution error: " + ex.InnerException, LogLevel.Warning);
            }
            catch (Exception ex)
            {
                // Compile failures, a missing Run or Dynamic type, and file read errors end up
                // here.
                this.m_logger.Error("Failed to run script.", ex);
                this.m_messageService.AddMessage("Script error: " + ex.Message, LogLevel.Warning);
            }
        }

        /// <summary>
        /// Declares each script object and property as a (dynamic) property of the script class.
        /// </summary>
        private string GetUsingStatements()
        {
            var usingStatements = new StringBuilder();
            // An object registered as "Device" yields "public dynamic Device { get; set; }". Names
            // must be valid C# identifiers or compiling fails.
            foreach (var scriptObjectName in this.m_objects.Keys)
                usingStatements.AppendFormat("public dynamic {0} {{ get; set; }}\n", scriptObjectName);
            return usingStatements.ToString();
        }

        #endregion Private Methods

        /// <summary>
        /// Script objects and properties passed to the script, by name.
        /// </summary>
        private readonly Dictionary<string, object> m_objects;

        /// <summary>
        /// The tags are plain text markers that string replacement swaps for generated code.
        /// </summary>
        private static class Templates
        {
            public const string UsingTag = @"%SCRIPTOBJECTS%";

            public const string UserScriptTag = @"%SCRIPT%";

            public const string ClassTemplate = @"
namespace Dynamic
{
    using System;
    using TelriRa.AutomationPortal.Api.Script;

    public partial class Dynamic : ScriptBase
    {
        " + UsingTag + @"
    }
}";

            public const string RunTemplate = @"
namespace Dynamic
{
    using System;
    using TelriRa.AutomationPortal.Api.Script;

    public partial class Dynamic : ScriptBase
    {
        " + UsingTag + @"

        public void Run()
        {
            " + UserScriptTag + @"
        }
    }
}";
        }

        #region Data Members

        private readonly IMessageService m_messageService;

        #endregion
    }
}
