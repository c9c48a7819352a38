/*
 * Signs an installer using the signing tool and certificate settings stored by Initialize.
 */
namespace TelriRa.PackageBuilder.PackageBuilder
{
    public interface ISignService
    {
        void Initialize(string signToolPath, string certPath, string certPwd);
        (bool, string) Sign(string wixToolPath, string targetPath);
    }
}
