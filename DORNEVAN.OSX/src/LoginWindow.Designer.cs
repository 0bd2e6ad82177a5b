// WARNING
//
// This file has been generated automatically by MonoDevelop to store outlets and
// actions made in the Xcode designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using MonoMac.Foundation;

namespace DORNEVAN.OSX
{
	partial class LoginWindowController
	{
		[Outlet]
		MonoMac.AppKit.NSButton ButtonAccept { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButton ButtonCancel { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButton ButtonLogin { get; set; }

		[Outlet]
		DORNEVAN.OSX.ErrorBoxView ErrorBoxView { get; set; }

		[Outlet]
		MonoMac.AppKit.NSImageView ImageViewErrorMessage { get; set; }

		[Outlet]
		MonoMac.AppKit.NSImageView ImageViewLoginIcon { get; set; }

		[Outlet]
		DORNEVAN.OSX.LoginBackgroundView LoginBackgroundView { get; set; }

		[Outlet]
		MonoMac.AppKit.NSSecureTextField TextFieldPassword { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TextFieldUserName { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextView TextViewError { get; set; }

		[Outlet]
		MonoMac.AppKit.NSView ViewBackgroundPassword { get; set; }

		[Outlet]
		MonoMac.AppKit.NSView ViewBackgroundUserName { get; set; }

		[Outlet]
		MonoMac.AppKit.NSView ViewLoginBox { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (ButtonAccept != null) {
				ButtonAccept.Dispose ();
				ButtonAccept = null;
			}

			if (ButtonCancel != null) {
				ButtonCancel.Dispose ();
				ButtonCancel = null;
			}

			if (ButtonLogin != null) {
				ButtonLogin.Dispose ();
				ButtonLogin = null;
			}

			if (ErrorBoxView != null) {
				ErrorBoxView.Dispose ();
				ErrorBoxView = null;
			}

			if (ImageViewErrorMessage != null) {
				ImageViewErrorMessage.Dispose ();
				ImageViewErrorMessage = null;
			}

			if (ImageViewLoginIcon != null) {
				ImageViewLoginIcon.Dispose ();
				ImageViewLoginIcon = null;
			}

			if (LoginBackgroundView != null) {
				LoginBackgroundView.Dispose ();
				LoginBackgroundView = null;
			}

			if (TextFieldPassword != null) {
				TextFieldPassword.Dispose ();
				TextFieldPassword = null;
			}

			if (TextFieldUserName != null) {
				TextFieldUserName.Dispose ();
				TextFieldUserName = null;
			}

			if (TextViewError != null) {
				TextViewError.Dispose ();
				TextViewError = null;
			}

			if (ViewBackgroundPassword != null) {
				ViewBackgroundPassword.Dispose ();
				ViewBackgroundPassword = null;
			}

			if (ViewBackgroundUserName != null) {
				ViewBackgroundUserName.Dispose ();
				ViewBackgroundUserName = null;
			}

			if (ViewLoginBox != null) {
				ViewLoginBox.Dispose ();
				ViewLoginBox = null;
			}
		}
	}

	partial class LoginWindow
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
