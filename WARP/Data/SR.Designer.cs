// Strongly typed access to the solution service texts (SR.resx): SR.Get(SRID.X); an SRID also stands for its text.
namespace TelriRa.AutomationPortal.Data
{
    using System.Globalization;
    using System.Resources;

    internal static class SR
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.AutomationPortal.Data.SR", typeof(SR).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Get(SRID id) => ResourceManager.GetString(id.Name, Culture);
    }

    /// <summary>A key of SR.resx; converts to its text where a string is expected.</summary>
    internal sealed class SRID
    {
        private SRID(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static SRID SolutionPartHasNoMembersErrorMessage { get; } = new SRID("SolutionPartHasNoMembersErrorMessage");

        public static SRID SolutionParametersLogMessage { get; } = new SRID("SolutionParametersLogMessage");

        public static SRID SolutionLoadWarning { get; } = new SRID("SolutionLoadWarning");

        public static SRID AddNewSolutionErrorMessage { get; } = new SRID("AddNewSolutionErrorMessage");

        public static implicit operator string(SRID id) => SR.Get(id);
    }
}
