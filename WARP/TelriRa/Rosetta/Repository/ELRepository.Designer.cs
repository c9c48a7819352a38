// The string table that its callers read by number (ELRepository.GetString(id)); ELRepository.resx holds one text per id.
namespace TelriRa.Rosetta.Repository
{
    using System.Globalization;
    using System.Resources;

    internal static class ELRepository
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new ResourceManager("TelriRa.Rosetta.Repository.ELRepository", typeof(ELRepository).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string GetString(int id) => ResourceManager.GetString(id.ToString(CultureInfo.InvariantCulture), Culture);
    }
}
