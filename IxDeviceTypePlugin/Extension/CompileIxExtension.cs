/*
 * Builds two plugin assemblies at run time from source files placed next to the running
 * application. The sources under Extension compile first into a fresh temp folder, and the sources
 * under EditorSupport compile second against that output plus the Ix bin libraries, so the order
 * cannot change. Each compile swaps AssemblyInfo.cs for a temp copy stamped with this assembly's
 * file version and the given Ix version. Both results are then copied into the output folder, and
 * if access is denied a batch file copies them again through an elevated process.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Logging;
using Microsoft.CSharp;

namespace TelriRa.IxDeviceTypePlugin.Extension
{
    /// <summary>
    /// Implementation of the ICompileIxExtension interface.
    /// </summary>
    [Export(typeof(ICompileIxExtension))]
    class CompileIxExtension : ICompileIxExtension
    {
        /// <summary>
        /// Receives every compiler error before the build is failed.
        /// </summary>
        private readonly ILoggerFacade _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileIxExtension"/> class.
        /// </summary>
        /// <param name="log">Log model.</param>
        [ImportingConstructor]
        public CompileIxExtension(ILoggerFacade log)
        {
            _log = log;
        }

        /// <summary>
        /// Compile the Ix extension assemblies for this plugin.
        /// </summary>
        /// <param name="ixBinFolder">The path to the folder that contains the bin files of ix.</param>
        /// <param name="outputFolder">The folder where the output of the build should be placed.</param>
        /// <param name="ixVersion">The version of Ix.</param>
        public void Compile(string ixBinFolder, string outputFolder, string ixVersion)
        {
            string[] externalReferences;
            // The Extension and EditorSupport source folders are looked up under this directory,
            // so they must be deployed beside the application.
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // A random name gives each call its own folder, so two builds do not overwrite each
            // other's outputs.
            var tmpFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Directory.CreateDirectory(tmpFolder);

            // Plain file names here are found by the compiler in the framework folders passed
            // through /lib, and only the wrapper library comes from the Ix bin folder.
            externalReferences = new[]
                                 {
                                     Path.Combine(ixBinFolder, "SystemWrapper.dll"),
                                     "System.Runtime.dll",
                                     "System.dll",
                                     "System.ServiceModel.dll",
                                     "System.Data.dll",
                                     "System.Xml.dll",
                                     "System.Core.dll",
                                     "System.ComponentModel.Composition.dll"
                                 };

            // Every file in the folder tree is taken, whatever its extension, and all but
            // AssemblyInfo.cs go to the compiler as C# source. The folder must also hold an
            // AssemblyInfo.cs, because the version stamping step needs one.
            var filesForSourceCode = Directory.EnumerateFiles(Path.Combine(baseDirectory, "Extension"), "*", SearchOption.AllDirectories).ToArray();

            // This assembly has to exist before the second compile, which lists it as a reference.
            CompileAssembly(
                            Path.Combine(tmpFolder, "IxDeviceTypePlugin.dll"),
                            externalReferences,
                            filesForSourceCode,
                            ixVersion);

            // The first entry is the assembly just built in the temp folder, which lets the editor
            // support code use its types.
            externalReferences = new[]
                                 {
                                     Path.Combine(tmpFolder, "IxDeviceTypePlugin.dll"),
                                     Path.Combine(ixBinFolder, "Prism.Mef.dll"),
                                     Path.Combine(ixBinFolder, "PluginApi.dll"),
                                     Path.Combine(ixBinFolder, "IoMappingModel.dll"),
                                     Path.Combine(ixBinFolder, "SystemWrapper.dll"),
                                     Path.Combine(ixBinFolder, "Prism.dll"),
                                     Path.Combine(ixBinFolder, "Microsoft.Practices.ServiceLocation.dll"),
                                     Path.Combine(ixBinFolder, "ControllerMessageNetApi.dll"),
                                     Path.Combine(ixBinFolder, "Signals.dll"),
                                     Path.Combine(ixBinFolder, "Cinch.WPF.dll"),
                                     Path.Combine(ixBinFolder, "OrthogonalVariability.dll"),
                                     Path.Combine(ixBinFolder, "ProductVariant.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.AutomationExtensions.Automation.dll"),
                                     Path.Combine(ixBinFolder, "BrickPlugin.dll"),
                                     Path.Combine(ixBinFolder, "Common.dll"),
                                     Path.Combine(ixBinFolder, "CommonSystemServices.dll"),
                                     Path.Combine(ixBinFolder, "Automation.Company.Technical.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.AutomationExtensions.SoftwareDescription.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.AutomationExtensions.Signals.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.AutomationExtensions.IoMapping.interfaces.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.AutomationExtensions.Kernel.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.AutomationExtensions.Kernel.interfaces.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.Common.CodeGeneratorUtility.dll"),
                                     Path.Combine(ixBinFolder, "Neo.ApplicationFramework.Manager.SyncCommunication.Interfaces.dll"),
                                     Path.Combine(ixBinFolder, "TelriRa.Automation.ControllerApi.dll"),
                                     Path.Combine(ixBinFolder, "Cinch.WPF.Wrapper.dll"),
                                     Path.Combine(ixBinFolder, "MEFedMVVM.WPF.dll"),
                                     Path.Combine(ixBinFolder, "TelriRa.Automation.VariantProxy.dll"),
                                     Path.Combine(ixBinFolder, "Neo.Wpf.SharedInstaller.UserControls.dll"),
                                     Path.Combine(ixBinFolder, "Neo.Wpf.Frame.Tool.dllPadStripUserControl.dll"),
                                     Path.Combine(ixBinFolder, "TelriRa.Automation.SoftwareDescription.Structures.dll"),
                                     "Microsoft.CSharp.dll",
                                     "Newtonsoft.Json.dll",
                                     "PresentationFramework.dll",
                                     "System.Runtime.dll",
                                     "PresentationCore.dll",
                                     "System.dll",
                                     "WindowsBase.dll",
                                     "System.IO.Compression.dll",
                                     "System.Xml.dll",
                                     "System.Core.dll",
                                     "System.ComponentModel.Composition.dll"
                                 };

            var files = Directory.EnumerateFiles(Path.Combine(baseDirectory, "EditorSupport"), "*", SearchOption.AllDirectories).ToArray();

            // The same file name is used again by both copy steps and by the batch file, so all of
            // them must change together.
            CompileAssembly(Path.Combine(tmpFolder, "IxDeviceTypePluginExtension5.5.0.0.dll"), externalReferences, files, ixVersion);

            try
            {
                // Both copies overwrite existing files. If either is denied, the fallback copies
                // both again. Any other exception, such as an IOException for a locked file,
                // passes to the caller.
                File.Copy(Path.Combine(tmpFolder, "IxDeviceTypePluginExtension5.5.0.0.dll"), Path.Combine(outputFolder, "IxDeviceTypePluginExtension5.5.0.0.dll"), true);
                File.Copy(Path.Combine(tmpFolder, "IxDeviceTypePlugin.dll"), Path.Combine(outputFolder, "IxDeviceTypePlugin.dll"), true);
            }
            catch (UnauthorizedAccessException)
            {
                RunCopyFromOtherProcess(tmpFolder, outputFolder);
            }

            // This runs only after the fallback process has exited, so the batch file is not
            // deleted while it is still copying.
            Directory.Delete(tmpFolder, true);
        }

        private void CompileAssembly(string assemblyName, string[] externalReferences, string[] files, string ixVersion)
        {
            // Builds the framework folder name from the running CLR version. For example,
            // Environment.Version 4.0.30319.42000 has Major 4, MajorRevision 0 and Build 30319,
            // which gives v4.0.30319.
            var tmpVersion = $"{Environment.Version.Major}.{Environment.Version.MajorRevision}.{Environment.Version.Build}";
            var frameworkFolder = $@"C:\Windows\Microsoft.NET\Framework\v{tmpVersion}";
            // The WPF subfolder is also searched, so that references such as
            // PresentationFramework.dll and WindowsBase.dll resolve by name alone.
            var wpfFolder = $@"C:\Windows\Microsoft.NET\Framework\v{tmpVersion}\WPF";

            // Only errors fail the build, because warnings are not treated as errors. The copies
            // in Compile read the file at OutputAssembly, so the compiled assembly must be written
            // there.
            var options = new CompilerParameters
                          {
                              GenerateInMemory = true,
                              TreatWarningsAsErrors = false,
                              OutputAssembly = assemblyName,
                              CompilerOptions = $@"/lib:""{frameworkFolder}"" /lib:""{wpfFolder}"""
                          };

            options.ReferencedAssemblies.AddRange(externalReferences);

            // Selects the .NET 4 C# compiler for this provider.
            var csc = new CSharpCodeProvider(new Dictionary<string, string>
                                                 {
                                                     ["CompilerVersion"] = "v4.0"
                                                 });

            // The file version comes from this running assembly, so the built plugins carry the
            // same file version as the assembly that produced them.
            var tmpFilePath = CreateModifiedSourceFileWithCorrectVersion(files, Assembly.GetExecutingAssembly().GetName().Version, ixVersion);
            // Every AssemblyInfo.cs is left out and the stamped temp copy is added in its place,
            // so the assembly attributes are defined once.
            var compileAssemblyResult = csc.CompileAssemblyFromFile(options, files.Where(x => !x.EndsWith("AssemblyInfo.cs")).Concat(new[] { tmpFilePath }).ToArray());
            // The temp source file is deleted before the error check, so it is removed whether or
            // not compilation failed.
            File.Delete(tmpFilePath);
            if (compileAssemblyResult.Errors.HasErrors)
            {
                // Each error's text includes its file, line, error number and message. All of them
                // are logged before the exception, so the full list is kept.
                foreach (var error in compileAssemblyResult.Errors)
                {
                    _log.Error($"{error}", "IxCompilation", "Compilation error");
                }

                throw new BuildPartException("Failed while compiling Ix extension assembly.");
            }
        }

        /// <summary>
        /// Create a copy of the source code, replacing the Ix version with a certain version.
        /// </summary>
        /// <param name="files">The source files that are going to be compiled.</param>
        /// <param name="assemblyFileVersion">The version to set for the assembly.</param>
        /// <param name="ixVersion">The version of the Ix that the extension is being build against.</param>
        /// <returns>The path to one of the temp files.</returns>
        private string CreateModifiedSourceFileWithCorrectVersion(string[] files, Version assemblyFileVersion, string ixVersion)
        {
            // First throws InvalidOperationException when no AssemblyInfo.cs exists. When there
            // are several, only the first one is read, yet all of them are excluded from
            // compilation.
            var assemblyInfo = File.ReadAllText(files.First(x => x.EndsWith("AssemblyInfo.cs")));
            assemblyInfo = Regex.Replace(assemblyInfo, @"(?<=AssemblyFileVersion)\("".*""\)", $@"(""{assemblyFileVersion.Major}.{assemblyFileVersion.Minor}.{assemblyFileVersion.Build}.{assemblyFileVersion.Revision}"")");

            // Each reference to the versioning constant becomes a string literal holding
            // ixVersion, so the compiled code no longer needs that type as a reference.
            assemblyInfo = assemblyInfo.Replace(@"Neo.ApplicationFramework.Implementation.Versioning.VersioningInformation", $@"""{ixVersion}""");

            // GetTempFileName creates an empty file with a .tmp extension, and the compiler
            // accepts it as a source file because the file is passed by path.
            var tmpFilePath = Path.GetTempFileName();
            File.WriteAllText(tmpFilePath, assemblyInfo);
            return tmpFilePath;
        }

        /// <summary>
        /// If the original copy operation fails due to file permissions, this can give us a chance to copy files only using of the file permissions are different between the processes.
        /// (IxDevelop) -> (command prompt) -> (copy command)
        /// </summary>
        private static void RunCopyFromOtherProcess(string tmpFolder, string outputFolder)
        {
            // Writes two copy commands with full quoted paths, so paths with spaces work and the
            // working directory does not matter. The /y switch stops copy from prompting before it
            // overwrites.
            File.WriteAllText(Path.Combine(tmpFolder, "copy.bat"), $@"copy /y ""{Path.GetFullPath(Path.Combine(tmpFolder, "IxDeviceTypePlugin.dll"))}"" ""{Path.GetFullPath(Path.Combine(outputFolder, "IxDeviceTypePlugin.dll"))}""
copy /y ""{Path.GetFullPath(Path.Combine(tmpFolder, "IxDeviceTypePluginExtension5.5.0.0.dll"))}"" ""{Path.GetFullPath(Path.Combine(outputFolder, "IxDeviceTypePluginExtension5.5.0.0.dll"))}""");
            // UseShellExecute must be true for the runas verb to apply, and that verb asks Windows
            // to start the batch file elevated. The window is hidden.
            var process = new System.Diagnostics.Process
                          {
                              StartInfo =
                              {
                                  WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                                  FileName = Path.GetFullPath(Path.Combine(tmpFolder, @"copy.bat")),
                                  UseShellExecute = true,
                                  WorkingDirectory = tmpFolder,
                                  Verb = "runas"
                              }
                          };
            process.Start();
            // Blocks until the batch file ends, so the temp folder still exists while the copy
            // runs.
            process.WaitForExit();
        }
    }
}
