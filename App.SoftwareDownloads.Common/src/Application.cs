/*
 * Registers software downloads with the AF host as one edition that opens a web page instead of a
 * window. The host must set UI before GetEditions or Show, as both call through it.
 */
using System.Linq;

namespace App.SoftwareDownloads.Common
{
public class Application : AF.Common.IApplication
{
	private ISoftwareDownloadsUserInterface _uI;
	private AF.Common.IApplicationInterface _aI;

	public Application()
	{
		_aI = null;
		_uI = null;
	}

	public System.Guid AppId
	{
		get { return new System.Guid("{FB0DF19B-6314-4AA5-927A-8C39642FCD8A}"); }
	}

	public AF.Common.IUserInterface UI
	{
		get { return _uI; }
		// The cast throws InvalidCastException unless the value implements
		// ISoftwareDownloadsUserInterface.
		set { _uI = (ISoftwareDownloadsUserInterface)value; }
	}

	public AF.Common.Edition[] GetEditions(int[] featureCodes)
	{
		return new AF.Common.Edition[]
		{
			new AF.Common.Edition("Software Downloads",
			                      "Access all your downloadable software tools and utilities",
								  featureCodes.Contains(0),
								  _uI.GetApplicationIcon(featureCodes.Contains(0) == false))
		};
	}

	public void Start(AF.Common.IApplicationInterface aI)
	{
		_aI = aI;
	}

	public void Stop()
	{
		_aI = null;
	}

	public void Show()
	{
		_uI.LaunchBrowser("http://www.vendor.example/software-downloads");
	}

	public void Hide()
	{
	}
}
}
