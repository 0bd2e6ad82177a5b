/*
 * Starts the Cocoa application and drives its login window. The controller passes the typed user
 * name and password to the platform's PerformLogin on a background task, disables the inputs
 * meanwhile, and shows an error image if a message comes back. Cancel, Accept and the close button
 * all quit through the platform.
 */
using System;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using AF.Common;
using System.Threading.Tasks;

namespace DORNEVAN.OSX
{
	class MainClass
	{
		/// <summary>
		/// Init must run before Main, which loads the main interface and runs the event loop
		/// without returning until the application ends.
		/// </summary>
		static void Main(string[] args)
		{

			NSApplication.Init();
			NSApplication.Main(args);

		}
	}

	[Register("LoginBackgroundView")]
	public class LoginBackgroundView : NSView
	{
		/// <summary>
		/// Loaded on the first draw and kept for every later one.
		/// </summary>
		NSImage _image;

		public LoginBackgroundView(IntPtr handle)
			: base(handle)
		{
		}

		public override void DrawRect(System.Drawing.RectangleF dirtyRect)
		{
			if (_image == null)
			{
				_image = NSImage.ImageNamed("App background.jpg");
			}

			// A zero-size source rectangle tells AppKit to draw the whole image, scaled to fill
			// the view's bounds.
			_image.DrawInRect(
				this.Bounds,
				new System.Drawing.RectangleF(new System.Drawing.PointF(0f, 0f), new System.Drawing.SizeF(0f, 0f)),
				NSCompositingOperation.SourceOver, 1.0f);
		}
	}

	[Register("LoginWindow")]
	public partial class LoginWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public LoginWindow(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public LoginWindow(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize()
		{
		}

		#endregion
	}

	[Register("LoginWindowController")]
	public partial class LoginWindowController : NSWindowController
	{

		#region Constructors

		/// <summary>
		/// True while a login request runs; Login returns at once when it is set.
		/// </summary>
		private bool _isBusy;

		public LoginWindowController(IPlatform platform) : base("LoginWindow")
		{
			Initalize(platform);
		}

		#endregion

		public IPlatform Platform { get; private set; }
		
		void Initalize(IPlatform platform)
		{
			this.Platform = platform;
			// The window must be loaded before its close button can be looked up; closing the
			// window then quits through the platform.
			this.LoadWindow();
			var closeButton = this.Window.StandardWindowButton(NSWindowButton.CloseButton);
			if (closeButton != null)
			{
				closeButton.Activated += (sender, e) =>
				{
					((OSXPlatform)this.Platform).PerformQuit();
				};
			}
		}

		public override void AwakeFromNib()
		{
			this.ViewBackgroundUserName.WantsLayer = true;
			this.ViewBackgroundPassword.WantsLayer = true;

			this.ErrorBoxView.Hidden = true;
			this.ImageViewErrorMessage.Hidden = true;

			this.TextViewError.TextColor = NSColor.White;

			TextFieldUserName.NextKeyView = TextFieldPassword;
			// Lets Return in the password field start a login, the same as the login button.
			TextFieldPassword.DoCommandBySelector = new NSControlCommand(HandleNSControlCommand);


		}

		bool HandleNSControlCommand(NSControl control, NSTextView textView, Selector commandSelector)
		{
			if (commandSelector.Name == "insertNewline:")
			{
				Login(null);
			}
			// Returning false leaves every command, including the newline, to the text view's
			// default handling.
			return false;
		}

		static void SetupTextField(NSTextField textField, NSView backgroundView)
		{
			textField.EditingBegan += (sender, e) =>
			{
				var layer = backgroundView.Layer;

				if (layer == null)
				{
					return;
				}

				layer.BorderColor = new MonoMac.CoreGraphics.CGColor(0.0f, 0.0f, 255f);
				layer.BorderWidth = 1.0f;
			};

			textField.EditingEnded += (sender, e) =>
			{
				var layer = backgroundView.Layer;

				if (layer == null)
				{
					return;
				}

				layer.BorderColor = new MonoMac.CoreGraphics.CGColor(0.0f, 0.0f, 0.0f, 0.0f);
				layer.BorderWidth = 1.0f;
			};
		}

		#region Actions

		[Action("Cancel:")]
		void Cancel(NSObject sender)
		{
			((OSXPlatform)this.Platform).PerformQuit();
		}

		[Action("Login:")]
		async void Login(NSObject sender)
		{
			if (_isBusy)
			{
				return;
			}

			this.ImageViewErrorMessage.Hidden = true;
			string errorMessage = null;

			try
			{
				string username = this.TextFieldUserName.StringValue;
				string password = this.TextFieldPassword.StringValue;

				this.SetAsBusy(true);

				// The login runs off the main thread; a null result means success, and any string
				// is an error message.
				errorMessage = await Task.Run(() =>
				{
					return ((OSXPlatform)this.Platform).PerformLogin(username, password);
				});
			}
			catch (Exception)
			{
				// Any exception from the login is reported as one connection message, though only
				// the error image is shown, not this text.
				errorMessage = "Can not connect to server. Please try again later";
			}

			this.SetAsBusy(false);
			this.ImageViewErrorMessage.Hidden = (errorMessage == null);
		}

		[Action("Accept:")]
		void Accept(NSObject sender)
		{
			((OSXPlatform)this.Platform).PerformQuit();
		}

		#endregion

		public void ShowSystemError(string message)
		{
			// Outlets must be touched on the main thread, so calls from other threads are
			// marshalled there.
			if (NSThread.IsMain)
			{
				ShowSystemErrorImpl(message);
			}
			else
			{
				this.InvokeOnMainThread(() =>
				{
					ShowSystemErrorImpl(message);
				});
			}
		}

		void ShowSystemErrorImpl(string message)
		{
			this.TextViewError.Value = message;
			this.ViewLoginBox.Hidden = true;
			this.ErrorBoxView.Hidden = false;
			this.ImageViewErrorMessage.Hidden = true;
			// Blocks in a modal loop until the application stops it.
			NSApplication.SharedApplication.RunModalForWindow(this.Window);
		}

		void SetAsBusy(bool busy)
		{
			_isBusy = busy;
			var enabled = !busy;

			this.TextFieldUserName.Enabled = enabled;
			this.TextFieldPassword.Enabled = enabled;
			this.ButtonLogin.Enabled = enabled;
			this.ButtonCancel.Enabled = enabled;
			this.ButtonAccept.Enabled = enabled;
		}
	}
}
