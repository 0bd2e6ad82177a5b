using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using AF;

namespace Lib.OSX
{
	/// <summary>
	/// Chooses whether a button cell shows text or an image.
	/// </summary>
	public enum ButtonCellType
	{
		Label,
		Image,
	}
	/// <summary>
	/// Kinds of command button, each standing for one business-form action.
	/// </summary>
	public enum ButtonTypeEnum
	{
		Add,
		Back,
		Commit,
		Edit,
		Remove,
		Dashboard,
		Sync,
		Email,
		Sign,
		Print,
		Options,
		YourSolution,
		CustomSolution,
		Pricing,
		Revert,
		Upload,
		Download,
		Word,
	}
}
