/*
 * Host services the BenchMark application uses: its icon, and opening URLs.
 */
using AF.Common;

namespace App.BenchMark.Common
{
    public interface IBenchMarkUserInterface : IUserInterface
    {
        IImage GetApplicationIcon( bool disabled );

        void LaunchBrowser( string url );
    }
}
