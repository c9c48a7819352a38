/*
 * Tests the encryption, file-copy and installed-software services as MEF exports of the assembly
 * that holds IFileService. Encryption is checked against a reference computed outside .NET:
 * AES-256-CBC over UTF-16LE text, as Base64. Copying is checked for subfolders, for throwing on
 * existing files, and for overwriting when asked. The installed-software lookup reads a temporary
 * uninstall key in HKLM that the test writes and always deletes.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.CommonSystemServices.Security;
using Xunit;

namespace Common.Tests
{
    public class CommonSystemServicesTests
    {
        /// <summary>
        /// 32 ASCII characters give the 32-byte AES-256 key.
        /// </summary>
        private const string Key = "0123456789abcdef0123456789abcdef";
        /// <summary>
        /// 16 ASCII characters give the 16-byte CBC IV.
        /// </summary>
        private const string Iv = "fedcba9876543210";

        // The services as the portal gets them: the exports of the assembly's catalog.
        private static T Service<T>()
        {
            // Builds a new container on every call, so exports are never shared between tests.
            return new CompositionContainer(new AssemblyCatalog(typeof(IFileService).Assembly)).GetExportedValue<T>();
        }

        [Fact]
        public void TextIsEncryptedAsAes256CbcOfUtf16AndBack()
        {
            var service = Service<IEncryptionService>();

            // Reference value: printf 'Secret text' | iconv -t UTF-16LE | openssl enc -aes-256-cbc -K <key hex> -iv <iv hex> -base64
            Assert.Equal("xfT54sU2pBz/io7e5hOW4VJsVNn6kNqsNtq55atlM34=", service.Encrypt("Secret text", Key, Iv));
            // Decrypting the reference ciphertext must give back the exact original text.
            Assert.Equal("Secret text", service.Decrypt("xfT54sU2pBz/io7e5hOW4VJsVNn6kNqsNtq55atlM34=", Key, Iv));
        }

        [Fact]
        public void EncryptionRejectsBlankTextAndNonAsciiKeys()
        {
            var service = Service<IEncryptionService>();

            // Whitespace-only text counts as blank and is refused.
            Assert.Throws<ArgumentException>(() => service.Encrypt(" ", Key, Iv));
            // The key keeps its 32 characters, but the last one is non-ASCII, so only the
            // character rule can fail.
            Assert.Throws<ArgumentException>(() => service.Encrypt("text", "0123456789abcdef0123456789abcdeé", Iv));
            Assert.Throws<ArgumentException>(() => service.Decrypt("text", Key, "fedcba987654321é"));
        }

        [Fact]
        public async Task FolderIsCopiedWithItsSubfolders()
        {
            // The source exists and the destination does not, so the copy must create the
            // destination and its "sub" folder.
            var source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var destination = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "top.txt"), "top");
            File.WriteAllText(Path.Combine(source, "sub", "inner.txt"), "inner");
            var service = Service<IFileService>();

            await service.CopyAllFilesAsync(source, destination);
            // Changing the source after the first copy makes a later overwrite visible in the
            // destination's content.
            File.WriteAllText(Path.Combine(source, "top.txt"), "new");

            Assert.Equal("inner", File.ReadAllText(Path.Combine(destination, "sub", "inner.txt")));
            // The files now exist in the destination, so a copy without the overwrite flag throws.
            await Assert.ThrowsAsync<IOException>(() => service.CopyAllFilesAsync(source, destination));
            // With the overwrite flag set to true, the changed "top.txt" replaces the old copy.
            await service.CopyAllFilesAsync(source, destination, true);
            Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "top.txt")));
        }

        [Fact]
        public void AnInstalledProgramIsFoundByPartOfItsDisplayNameInAnyCase()
        {
            const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CommonTests-CODESYS";
            using (var program = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                program.SetValue("DisplayName", "CODESYS V3.5 SP19");
                program.SetValue("DisplayVersion", "3.5.19.0");
            }

            try
            {
                Assert.Equal(new Version(3, 5, 19, 0), Service<IInstalledSoftwareService>().GetInstalledVersion("CoDeSys"));
            }
            finally
            {
                // Runs in finally, so the key is removed even when the assertion fails.
                Registry.LocalMachine.DeleteSubKeyTree(UninstallKey);
            }
        }
    }
}
