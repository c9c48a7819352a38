/*
 * Creates package builders and signs installers. PackageBuilderProvider receives its services
 * through MEF constructor import and passes the same set to every PackageBuilder it creates.
 * SignService keeps the signing tool path and the encrypted certificate path and password set by
 * Initialize. Sign decrypts those values, checks the certificate and tool files, and runs
 * signtool. For .exe targets it first extracts Engine.exe with insignia, signs it and packs it
 * back.
 */
using System.ComponentModel.Composition;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.CommonSystemServices.Security;
using TelriRa.PackageBuilder.IO;
using TelriRa.PackageBuilder.Serialization;

namespace TelriRa.PackageBuilder.PackageBuilder
{
    [Export(typeof(IPackageBuilderProvider))]
    internal class PackageBuilderProvider : IPackageBuilderProvider
    {
        private readonly IDirectoryService m_DirectoryService;
        private readonly IFileService m_FileService;
        private readonly IProcessService m_ProcessService;
        private readonly IExtraTypesImportingSerializationService m_ExtraTypesImportingSerializationService;
        private readonly IFancyConsoleService m_ConsoleService;
        private readonly IInstalledSoftwareService m_InstalledSoftwareService;
        private readonly ISignService m_SigningService;

        [ImportingConstructor]
        public PackageBuilderProvider(IDirectoryService directoryService, IFileService fileService, IProcessService processService,
            IExtraTypesImportingSerializationService extraTypesImportingSerializationService, IFancyConsoleService consoleService,
            IInstalledSoftwareService installedSoftwareService, ISignService signingService)
        {
            m_DirectoryService = directoryService;
            m_FileService = fileService;
            m_ProcessService = processService;
            m_ExtraTypesImportingSerializationService = extraTypesImportingSerializationService;
            m_ConsoleService = consoleService;
            m_InstalledSoftwareService = installedSoftwareService;
            m_SigningService = signingService;
        }

        /// <summary>
        /// Each call constructs a new PackageBuilder, whose constructor copies the template folder
        /// into a new temp location, giving every caller a fresh single-build instance.
        /// </summary>
        public IPackageBuilder Provide()
        {
            return new PackageBuilder(m_DirectoryService, m_FileService, m_ProcessService, m_ExtraTypesImportingSerializationService,
                m_ConsoleService, m_InstalledSoftwareService, m_SigningService);
        }
    }

    [Export(typeof(ISignService))]
    public class SignService : ISignService
    {
        private readonly IProcessService m_ProcessService;
        private readonly IFileService m_FileService;
        private readonly IEncryptionService m_EncryptionService;

        /// <summary>
        /// CertPath and CertPwd hold text encrypted with m_Key and m_Vector, while SignToolPath is
        /// stored plain. All three stay null until Initialize receives a certificate path.
        /// </summary>
        private string CertPath { get; set; }
        private string CertPwd { get; set; }
        private string SignToolPath { get; set; }

        /// <summary>
        /// File name the engine is extracted to beside the target and packed back from.
        /// </summary>
        private const string Burn = @"Engine.exe";

        /// <summary>
        /// Regenerated on every Initialize call that has a certificate path: the key is a GUID's 32
        /// hex digits and the vector is the first 16 digits of another GUID. Sign needs this same
        /// pair to decrypt.
        /// </summary>
        private string m_Key;
        private string m_Vector;

        [ImportingConstructor]
        public SignService(IProcessService processService, IFileService fileService, IEncryptionService encryptionService)
        {
            m_ProcessService = processService;
            m_FileService = fileService;
            m_EncryptionService = encryptionService;
        }

        public void Initialize(string signToolPath, string certPath, string certPwd)
        {
            // A blank certificate path leaves the fields untouched, which on a fresh instance
            // makes Sign report success with "Package was not signed".
            if (string.IsNullOrWhiteSpace(certPath))
            {
                return;
            }

            m_Key = System.Guid.NewGuid().ToString().Replace("-", "");
            m_Vector = System.Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);

            if (!string.IsNullOrWhiteSpace(signToolPath))
            {
                // A path ending in signtool.exe, in any letter case, is used as given; any other
                // path is treated as a folder, so C:\Kits\x64 becomes C:\Kits\x64\signtool.exe.
                SignToolPath = signToolPath.ToLowerInvariant().EndsWith("signtool.exe", System.StringComparison.OrdinalIgnoreCase)
                    ? signToolPath
                    : System.IO.Path.Combine(signToolPath, "signtool.exe");
            }

            // Both values are encrypted with the key and vector just generated; Sign decrypts them
            // with the same pair.
            CertPath = m_EncryptionService.Encrypt(certPath, m_Key, m_Vector);
            CertPwd = m_EncryptionService.Encrypt(certPwd, m_Key, m_Vector);
        }

        public (bool, string) Sign(string wixToolPath, string targetPath)
        {
            // No stored certificate path means signing was not set up. This counts as success so
            // the build carries on.
            if (string.IsNullOrWhiteSpace(CertPath))
            {
                return (true, "Package was not signed.");
            }

            string certPath = m_EncryptionService.Decrypt(CertPath, m_Key, m_Vector);
            // CertPathIsValid accepts a blank or existing path, so only a non-blank path to a
            // missing file fails here.
            if (!CertPathIsValid(certPath))
            {
                return (false, "Package was not signed. Invalid CertificatePath.");
            }

            // The target is checked only after the certificate checks, so a blank target with no
            // certificate set still returns the unsigned result instead of throwing.
            if (string.IsNullOrWhiteSpace(targetPath))
            {
                throw new System.ArgumentException(nameof(targetPath));
            }

            if (string.IsNullOrWhiteSpace(SignToolPath))
            {
                return (false, "Failed to sign package: SignToolPath not set.");
            }

            if (!m_FileService.Exists(SignToolPath))
            {
                return (false, $"Failed to sign package: SignTool not found at {SignToolPath}.");
            }

            // Only a .exe extension, in any letter case, takes the engine route; an .msi, such as
            // the one PackageBuilder passes, is signed directly.
            bool exe = System.IO.Path.GetExtension(targetPath).ToLower().EndsWith(".exe");

            try
            {
                string certPwd = m_EncryptionService.Decrypt(CertPwd, m_Key, m_Vector);

                if (exe)
                {
                    ExtractEngineExe(wixToolPath, targetPath);
                    // For an exe, the extracted engine beside the target is signed before being
                    // packed back, and the target itself is signed last, after repacking.
                    Sign(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(targetPath) ?? throw new System.InvalidOperationException(), Burn), certPath,
                        certPwd);
                    PackEngineExe(wixToolPath, targetPath);
                }

                Sign(targetPath, certPath, certPwd);
            }
            catch (System.Exception e)
            {
                // Any failure from decryption, the insignia runs or signtool, including non-zero
                // exit codes turned into exceptions, comes back as a failure message with the full
                // exception text.
                return (false, $"Failed to sign package: {e}");
            }

            return (true, "Package successfully signed.");
        }

        private void ExtractEngineExe(string wixToolPath, string msiPath)
        {
            // Passes the target after -ib and the Engine.exe path in the target's folder after -o.
            string arguments = $"-ib {QuoteArgument(msiPath)} -o {QuoteArgument(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(msiPath) ?? string.Empty, Burn))}";
            string insignia = GetInsigniaPath(wixToolPath);
            var processStartInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = insignia, Arguments = arguments, UseShellExecute = false
            };

            IProcess process = m_ProcessService.Start(processStartInfo);
            process.WaitForExit();

            // A non-zero exit code becomes an exception, which Sign catches and reports.
            if (process.ExitCode != 0)
            {
                throw new System.Exception($"InsigniaTool exited with code {process.ExitCode}.");
            }
        }

        private void PackEngineExe(string wixToolPath, string msiPath)
        {
            // Passes the engine path and the target after -ab, and writes the result over the
            // target through -o.
            string arguments = $"-ab {QuoteArgument(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(msiPath) ?? string.Empty, Burn))} {QuoteArgument(msiPath)} -o {QuoteArgument(msiPath)}";
            string insignia = GetInsigniaPath(wixToolPath);
            var processStartInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = insignia, Arguments = arguments, UseShellExecute = false
            };

            IProcess process = m_ProcessService.Start(processStartInfo);
            process.WaitForExit();

            if (process.ExitCode != 0)
            {
                throw new System.Exception($"InsigniaTool exited with code {process.ExitCode}.");
            }
        }

        private void Sign(string targetPath, string certPath, string certPwd)
        {
            // Certificate, password and target are quoted by QuoteArgument; the description, info
            // address and timestamp server are fixed text.
            string signArgs =
                $"sign /f {QuoteArgument(certPath)} /p {QuoteArgument(certPwd)} /d \"WARP Engineering Studio\" /du \"http://www.telrira.com\" " +
                $"/t http://timestamp.digicert.com /v {QuoteArgument(targetPath)}";

            var signProcessInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = SignToolPath, Arguments = signArgs, UseShellExecute = false
            };

            IProcess signProcess = m_ProcessService.Start(signProcessInfo);
            signProcess.WaitForExit();

            if (signProcess.ExitCode != 0)
            {
                throw new System.Exception($"SignTool exited with code {signProcess.ExitCode}.");
            }
        }

        private static string QuoteArgument(string value)
        {
            // Follows Windows argument parsing: backslashes before a quote are doubled and the
            // quote is escaped, and trailing backslashes are doubled so they don't escape the
            // closing quote. For example, C:\dir\ becomes "C:\dir\\" and a"b becomes "a\"b". Null
            // becomes "".
            string escaped = System.Text.RegularExpressions.Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            return "\"" + System.Text.RegularExpressions.Regex.Replace(escaped, @"(\\+)$", @"$1$1") + "\"";
        }

        private static string GetInsigniaPath(string wixToolPath)
        {
            // insignia.exe is looked up in a fixed subfolder of wixToolPath.
            return System.IO.Path.Combine(wixToolPath, "3.11.1", "insignia.exe");
        }

        private bool CertPathIsValid(string path)
        {
            // A blank path counts as valid here; only a non-blank path is checked for existence.
            return string.IsNullOrWhiteSpace(path) || m_FileService.Exists(path);
        }
    }
}
