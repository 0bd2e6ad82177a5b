/*
 * Declares two enums with implicit values counting from 0. Several ButtonTypeEnum names differ
 * only by case, underscores or spelling, yet each is a distinct value, so code must match the
 * exact member.
 */
using MonoMac.AppKit;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
	public enum ButtonCellType
	{
		Label,
		Image,
		Image1,
		ImageVerticalCenter,
	}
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
		GoBack,
		GoHome,
		Menu,
		Dasboard,
		DetailFlag,
		BackUp,
		DashboardUp,
		OptionUp,
		GO_BACK,
		MODE_DATA_ENTRY,
		MODE_HOME_BUTTON,
		HomePage,
		Forward,
		BackButton,
		Calculator,
		CustomPlan,
		Illustration,
		back,
		home,
		options,
		Cancel,
		Done,
		Clients,
		Pie,
		Save,
		Settings,
		Close,
		EditSign,
		WordEmail,
		New,
		ShowMenu,
	}
}
