/*
 * Extends the host UI with the icon and browser calls that Application needs.
 */
namespace App.SoftwareDownloads.Common
{
public interface ISoftwareDownloadsUserInterface : AF.Common.IUserInterface
{
	AF.Common.IImage GetApplicationIcon(bool disabled);
	void LaunchBrowser(string url);
}
}
