namespace TelriRa.AutomationPortal.Api.Target
{
    /// <summary>
    /// Names of the build targets that a solution part's Target holds; the builders pass the same names to SolutionBuilder.SetSolutionData.
    /// </summary>
    public static class TargetSupportId
    {
        public const string IX = "iX";

        public const string CODESYS = "Codesys";
    }
}
