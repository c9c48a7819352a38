/*
 * Installs an MSI from the package files directory by running msiexec, and removes it again by
 * product code. Install first reads the ProductCode property out of the MSI file and stores it on
 * the instance. UnInstall passes that stored code to msiexec /x, so it relies on Install having
 * run or on ProductCode being set some other way.
 */
namespace TelriRa.PackageBuilder.Package
{
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;
    
    /// <summary>
    /// PackagePart that is used to install MSI packages
    /// </summary>
    public class MsiPackagePart : PackagePart
    {
        /// <summary>
        /// The product code of the MSI package
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// The MSI file to install (relative path)
        /// </summary>
        public string MsiFileName { get; set; }

        public override bool Install()
        {
            var msiFilePath = Path.Combine(PackageFilesDirectory, MsiFileName);
            // Overwrites any ProductCode already set, so the stored value matches the file being
            // installed.
            ProductCode = GetProductCodeFromMsi(msiFilePath);

            var process = new Process
            {
                StartInfo =
                {
                    FileName = @"msiexec",
                    Arguments = "/i " + " \"" + msiFilePath + "\" /qb",
                    
                }
            };
            process.Start();
            process.WaitForExit();
            var exitCode = process.ExitCode;
            
            process.Dispose();

            // Any non-zero msiexec exit code counts as a failed install.
            return exitCode == 0;
        }
        
        public static string GetProductCodeFromMsi(string msiFilePath)
        {
            // The using block closes the installer session once the property has been read.
            using (var session = Installer.OpenPackage(msiFilePath, true))
            {
                return session.GetProductProperty("ProductCode");
            }
        }

        public override void UnInstall()
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = @"msiexec",
                    Arguments = "/x " + " \"" + this.ProductCode + "\" /qb-",
                    
                }
            };
            process.Start();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
