namespace TelriRa.PackageBuilder.Package
{
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    
    /// <summary>
    /// PackagePart that is used to execute EXE files
    /// </summary>
    public class ExePackagePart : PackagePart
    {
        /// <summary>
        /// The file name of the EXE to execute (relative path)
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// The arguments passed to the EXE when executing
        /// </summary>
        public string Arguments { get; set; }
        /// <summary>
        /// The file name of the EXE to execute when uninstalling (relative path)
        /// </summary>
        public string UninstallFileName { get; set; }
        /// <summary>
        /// The arguments passed to the EXE when uninstalling
        /// </summary>
        public string UninstallArguments { get; set; }
        
        /// <summary>
        /// Arguments are rewritten before the process starts, so the substituted text is what gets
        /// passed and also stays stored on the part.
        /// </summary>
        public override bool Install()
        {
            ParseArguments();
            var fullFileName = Path.Combine(PackageFilesDirectory, FileName);
            // Verb "runas" only takes effect through the shell, so UseShellExecute must stay true.
            var process = new Process
            {
                StartInfo =
                {
                    FileName = fullFileName,
                    Arguments = Arguments,
                    WorkingDirectory = PackageFilesDirectory,
                    Verb = "runas",
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };
            process.Start();
            process.WaitForExit();
            var exitCode = process.ExitCode;
            process.Dispose();
            // Only exit code 0 counts as success; any other code makes Install return false.
            return exitCode == 0;
        }
        
        private void ParseArguments()
        {
             // %WARPPATH% becomes the entry assembly's path in quotes. With no entry assembly it
             // becomes an empty quoted string. Null Arguments stays null.
             Arguments = Arguments?.Replace(@"%WARPPATH%", "\"" + Assembly.GetEntryAssembly()?.Location + "\"");
        }
    }
}
