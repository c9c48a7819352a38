/*
 * Checks the localized and embedded resources of the program. Static text properties, language
 * constants, message ids and a fixed set of numeric text ids are read through their resource
 * lookups, and each must yield a non-empty string. Other tests check format placeholders, project
 * and archive file extensions, the embedded log level icons, and the default docking layout next
 * to the program.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using TelriRa.AutomationPortal.Data;
using TelriRa.Brand;
using TelriRa.Common.Messages;
using TelriRa.Localization;
using TelriRa.Rosetta.Repository;
using Xunit;

namespace Warp.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// Every reference to the program's assembly goes through ApplicationBrandTexts, for both
        /// the manifest resources and the CodeBase.
        /// </summary>
        private static readonly Assembly Warp = typeof(ApplicationBrandTexts).Assembly;

        /// <summary>Every text class finds its embedded .resx under the name its ResourceManager uses, and every key it reads is there.</summary>
        [Fact]
        public void EveryTextIsFoundInItsResx()
        {
            var classes = new[]
            {
                typeof(TelriRa.AutomationPortal.Texts.PortalTexts), typeof(TelriRa.AutomationPortal.Properties.Resources),
                typeof(TelriRa.AutomationPortal.Properties.Resources.AddedItemInterceptor), typeof(ApplicationBrandTexts),
                typeof(TelriRa.Warp.Properties.Resources), typeof(TelriRa.AutomationPortal.Undo.Resources.UndoRedoTexts.Localized),
                typeof(Translation), typeof(TelriRa.AutomationPortal.DocumentExplorer.Resources.Strings),
                typeof(TelriRa.AutomationPortal.ProjectSettings.Resources.Strings), typeof(TelriRa.AutomationPortal.Welcome.Resources),
                typeof(Weldera.AutomationPortal.Workspace.Resources.Localization.Resource), typeof(TelriRa.AutomationPortal.Workspace.DebugTexts),
            };
            // Reading each public static string property runs its resource lookup, and each text
            // is labelled with the class's full name and the property name. Field values of
            // LanguageConstants are keys for LanguageManager, each SRID property value goes
            // through SR.Get, and each listed number goes through ELRepository.GetString.
            var texts = classes.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string))
                    .Select(p => (t.FullName + "." + p.Name, (string)p.GetValue(null))))
                .Concat(typeof(TelriRa.AutomationPortal.Excel.LanguageConstants).GetFields()
                    .Select(f => (f.Name, TelriRa.AutomationPortal.Excel.LanguageManager.GetValue((string)f.GetValue(null)))))
                .Concat(typeof(SRID).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => (p.Name, SR.Get((SRID)p.GetValue(null)))))
                .Concat(new[] { 11609, 13892, 13953, 13972, 14007, 14012, 14018, 14077, 19887, 19967, 19983, 20110 }.Select(id => (id.ToString(), ELRepository.GetString(id))))
                .ToList();
            // The label is passed as the failure message, so a null or empty text names its
            // source.
            Assert.All(texts, text => Assert.False(string.IsNullOrEmpty(text.Item2), text.Item1));
        }

        /// <summary>Format texts use the arguments their callers pass; ids used as texts give the text, not the key.</summary>
        [Fact]
        public void FormatTextsShowTheArgumentsTheirCallersPass()
        {
            // The format receives three arguments, and the error text in the middle must appear in
            // the output.
            Assert.Contains("err1", string.Format(TelriRa.AutomationPortal.Texts.PortalTexts.PackageService_FailedToLoadPackages, "\n", "err1", "\n"));
            Assert.Contains("Var2", TelriRa.AutomationPortal.Properties.Resources.RenameDialogTextBuilder("Var1", "Var2"));
            Assert.Contains("device", Strings.ArgumentIsNull("device"));
            Assert.Contains("2.0", string.Format(ELRepository.GetString(19983), "3.0", "2.0"));
            Assert.Contains("Id7", string.Format(SRID.SolutionParametersLogMessage, "Id7", "Name"));
            Assert.Equal(ELRepository.GetString(14018), ELRepository.GetString(14077));
        }

        /// <summary>A project saved as name + extension is found again by the "*" + extension search; archives agree with ApplicationTexts.</summary>
        [Fact]
        public void ProjectAndArchiveExtensionsAgreeWithTheirUsers()
        {
            // A throwaway folder is used, and the finally block removes it even when the assertion
            // fails.
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                File.WriteAllText(Path.Combine(directory, "Plant" + ApplicationBrandTexts.ProjectFileExtension), string.Empty);
                // Exactly one file must match, so the extension used to save must also be the one
                // used to search.
                Assert.Single(Directory.EnumerateFiles(directory, "*" + ApplicationBrandTexts.ProjectFileExtension));
            }
            finally
            {
                Directory.Delete(directory, true);
            }

            Assert.Equal(ApplicationTexts.ProjectArchiveExtension, ApplicationBrandTexts.ProjectArchiveFileExtension);
            Assert.Equal(ApplicationTexts.ProjectArchiveExtension, ApplicationBrandTexts.PortalArchiveExtension);
            // The filter is cut at "|All" and its first part kept, which must end with "|*"
            // followed by the archive extension.
            Assert.EndsWith("|*" + ApplicationBrandTexts.PortalArchiveExtension, ApplicationBrandTexts.PortalArchiveFilter.Split(new[] { "|All" }, StringSplitOptions.None)[0]);
        }

        /// <summary>The messages pane shows pack://application:,,,/Icons/&lt;LogLevel&gt;.png for every level.</summary>
        [Fact]
        public void EveryLogLevelHasItsIcon()
        {
            // The manifest resource is read as a resource table, and only its entry names are
            // collected.
            using (var stream = Warp.GetManifestResourceStream("WARP.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
                {
                    // Names are compared in lower case, so for each LogLevel, such as Warning, the
                    // table must hold an entry like icons/warning.png.
                    Assert.Contains("icons/" + level.ToString().ToLowerInvariant() + ".png", names);
                }
            }
        }

        /// <summary>MainView falls back to DockingLayout.xml next to WARP.exe when no saved layout exists.</summary>
        [Fact]
        public void DefaultDockingLayoutIsNextToTheProgram()
        {
            // CodeBase is a URI, so LocalPath turns it into a file path whose directory is the
            // program's folder.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(new Uri(Warp.CodeBase).LocalPath), "DockingLayout.xml")));
        }
    }
}
