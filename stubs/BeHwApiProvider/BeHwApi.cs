// Stand-in for the panels' hardware API provider (BeHwApiProvider), panel hardware that is not rebuilt: plain. The
// factory gives a hardware API with an empty brand name and ids 0, as on a machine that is not a panel.
namespace BeHwApiProvider
{
    public interface IBeHwApi
    {
        string BrandTypeName { get; }

        int BrandId { get; }

        int HwType { get; }
    }

    public interface IBeHwApiFactory
    {
        IBeHwApi Create();
    }

    public class BeHwApiFactory : IBeHwApiFactory
    {
        public IBeHwApi Create()
        {
            return new BeHwApi();
        }

        private sealed class BeHwApi : IBeHwApi
        {
            public string BrandTypeName => string.Empty;

            public int BrandId => 0;

            public int HwType => 0;
        }
    }
}
