// Stand-in for MonoMac (Cocoa cannot run here): the application (main thread, main loop, modal sessions,
// action dispatch), alerts and open/save panels that ask on the console, and the workspace that prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	public class NSApplicationDelegate : NSObject
	{
		public NSApplicationDelegate()
		{
		}

		public virtual void DidFinishLaunching(NSNotification notification)
		{
		}
	}

	public class NSApplication : NSResponder
	{
		sealed class ModalSession
		{
			public NSWindow Window;
			public int? Code;
		}

		static readonly NSApplication _shared = new NSApplication();
		readonly List<NSWindow> _windows = new List<NSWindow>();
		readonly List<NSEvent> _events = new List<NSEvent>();
		readonly Stack<ModalSession> _modals = new Stack<ModalSession>();
		NSWindow _keyWindow;
		int _terminations;

		NSApplication()
		{
		}

		public static NSApplication SharedApplication
		{
			get { return _shared; }
		}

		public static bool CheckForIllegalCrossThreadCalls { get; set; } = true;

		/// <summary>
		/// Makes the calling thread the main thread.
		/// </summary>
		public static void Init()
		{
			MainLoop.MarkMainThread();
		}

		/// <summary>
		/// Loads the MainMenu nib (which makes the delegate), sends DidFinishLaunching (its exceptions
		/// propagate) and runs the main loop until Terminate.
		/// </summary>
		public static void Main(string[] args)
		{
			MainLoop.MarkMainThread();
			var app = _shared;
			var terminations = app._terminations;
			var nib = NSBundle.MainBundle.FindNib("MainMenu");
			if (nib == null)
			{
				throw new InvalidOperationException("Nib not found: MainMenu");
			}
			NSArray topLevelObjects;
			nib.InstantiateNibWithOwner(app, out topLevelObjects);
			if (app.Delegate == null)
			{
				app.Delegate = topLevelObjects.OfType<NSApplicationDelegate>().FirstOrDefault();
			}
			app.Running = true;
			var launched = NSNotification.FromName("NSApplicationDidFinishLaunchingNotification", app);
			if (app.Delegate != null)
			{
				app.Delegate.DidFinishLaunching(launched);
			}
			try
			{
				MainLoop.Run(DateTime.MaxValue, () => app._terminations != terminations);
			}
			finally
			{
				app.Running = false;
			}
		}

		public NSApplicationDelegate Delegate { get; set; }

		/// <summary>
		/// The event being dispatched: a control's mouse tracking sets it (nothing else dispatches here).
		/// </summary>
		public virtual NSEvent CurrentEvent { get; internal set; }

		public virtual bool Running { get; private set; }

		/// <summary>
		/// True once Terminate was called (the stand-in does not end the process).
		/// </summary>
		public virtual bool Terminated
		{
			get { return _terminations > 0; }
		}

		/// <summary>
		/// Ends Main's loop and every modal session.
		/// </summary>
		public virtual void Terminate(NSObject sender)
		{
			_terminations++;
			Running = false;
			MainLoop.Post(() => { });
		}

		#region windows

		public virtual NSWindow KeyWindow
		{
			get { return _keyWindow != null && _keyWindow.IsVisible ? _keyWindow : null; }
		}

		public virtual NSWindow[] Windows
		{
			get { return _windows.ToArray(); }
		}

		internal void WindowShown(NSWindow window)
		{
			if (!_windows.Contains(window))
			{
				_windows.Add(window);
			}
		}

		internal void KeyWindowChanged(NSWindow window)
		{
			_keyWindow = window;
		}

		internal void WindowHidden(NSWindow window)
		{
			if (_keyWindow == window)
			{
				_keyWindow = _windows.LastOrDefault(w => w != window && w.IsVisible);
			}
		}

		internal void WindowClosed(NSWindow window)
		{
			_windows.Remove(window);
			foreach (var session in _modals)
			{
				if (session.Window == window && session.Code == null)
				{
					session.Code = (int)NSRunResponse.Stopped;
				}
			}
			MainLoop.Post(() => { });
		}

		#endregion

		#region modal sessions

		/// <summary>
		/// Shows the window and runs the main loop until StopModal, AbortModal, the window's Close or Terminate.
		/// </summary>
		public virtual int RunModalForWindow(NSWindow theWindow)
		{
			var session = new ModalSession { Window = theWindow };
			var terminations = _terminations;
			_modals.Push(session);
			try
			{
				theWindow.MakeKeyAndOrderFront(this);
				MainLoop.Run(DateTime.MaxValue, () => session.Code != null || _terminations != terminations);
			}
			finally
			{
				_modals.Pop();
			}
			return session.Code ?? (int)NSRunResponse.Aborted;
		}

		public virtual void StopModal()
		{
			StopModalWithCode((int)NSRunResponse.Stopped);
		}

		public virtual void StopModalWithCode(int returnCode)
		{
			if (_modals.Count > 0)
			{
				_modals.Peek().Code = returnCode;
			}
			MainLoop.Post(() => { });
		}

		public virtual void AbortModal()
		{
			StopModalWithCode((int)NSRunResponse.Aborted);
		}

		#endregion

		#region events and actions

		/// <summary>
		/// Queues an event for NextEvent (there is no other source of events here).
		/// </summary>
		public virtual void PostEvent(NSEvent theEvent, bool atStart)
		{
			lock (_events)
			{
				if (atStart)
				{
					_events.Insert(0, theEvent);
				}
				else
				{
					_events.Add(theEvent);
				}
			}
		}

		/// <summary>
		/// The first posted event the mask takes, else null (nothing waits for input).
		/// </summary>
		public virtual NSEvent NextEvent(NSEventMask mask, NSDate expiration, string mode, bool deqFlag)
		{
			lock (_events)
			{
				var next = _events.FirstOrDefault(e => (e.Mask & mask) != 0);
				if (next != null && deqFlag)
				{
					_events.Remove(next);
				}
				return next;
			}
		}

		/// <summary>
		/// Sends the action to the target, or when it is null to the first object of the responder
		/// chain that answers it (the sender's views, its window, the window's delegate and controller,
		/// the application and its delegate).
		/// </summary>
		public virtual bool SendAction(Selector theAction, NSObject theTarget, NSObject sender)
		{
			if (theTarget != null)
			{
				return Messaging.Send(theTarget, theAction, sender);
			}
			foreach (var candidate in ResponderChain(sender))
			{
				if (Messaging.Send(candidate, theAction, sender))
				{
					return true;
				}
			}
			return false;
		}

		IEnumerable<NSObject> ResponderChain(NSObject sender)
		{
			var view = sender as NSView;
			var window = view != null ? view.Window : KeyWindow;
			if (window != null && window.FirstResponder != null && window.FirstResponder != window)
			{
				for (var r = window.FirstResponder; r != null; r = r.NextResponder)
				{
					yield return r;
				}
			}
			for (var v = view; v != null; v = v.Superview)
			{
				yield return v;
			}
			if (window != null)
			{
				yield return window;
				if (window.Delegate != null)
				{
					yield return window.Delegate;
				}
				if (window.WindowController != null)
				{
					yield return window.WindowController;
				}
			}
			yield return this;
			if (Delegate != null)
			{
				yield return Delegate;
			}
		}

		#endregion
	}

	public enum NSRunResponse
	{
		Stopped = -1000,
		Aborted = -1001,
		Continues = -1002
	}

	/// <summary>
	/// Console input for modal questions; several readers share one stream.
	/// </summary>
	internal static class ConsoleAnswer
	{
		static readonly object _lock = new object();

		public static string Ask(IEnumerable<string> lines)
		{
			lock (_lock)
			{
				foreach (var line in lines)
				{
					Console.Out.WriteLine(line);
				}
				Console.Out.Flush();
				var answer = Console.In.ReadLine();
				return answer == null ? null : answer.Trim();
			}
		}
	}

	/// <summary>
	/// Running the alert prints the message and the numbered buttons and reads the answer (the
	/// button's number or title) from standard input; no answer picks the first button.
	/// </summary>
	public class NSAlert : NSObject
	{
		const int FirstButtonReturn = 1000;
		readonly List<NSButton> _buttons = new List<NSButton>();
		bool _legacy;

		public NSAlert()
		{
			MessageText = string.Empty;
			InformativeText = string.Empty;
		}

		public static NSAlert WithMessage(string message, string defaultButton, string alternateButton, string otherButton, string full)
		{
			var alert = new NSAlert { MessageText = message ?? string.Empty, InformativeText = full ?? string.Empty, _legacy = true };
			alert.AddLegacyButton(defaultButton ?? "OK", 1);
			if (alternateButton != null)
			{
				alert.AddLegacyButton(alternateButton, 0);
			}
			if (otherButton != null)
			{
				alert.AddLegacyButton(otherButton, -1);
			}
			return alert;
		}

		void AddLegacyButton(string title, int code)
		{
			_buttons.Add(new NSButton { Title = title, Tag = code });
		}

		public virtual string MessageText { get; set; }

		public virtual string InformativeText { get; set; }

		public virtual NSAlertStyle AlertStyle { get; set; }

		public virtual NSButton AddButton(string title)
		{
			var button = new NSButton { Title = title, Tag = FirstButtonReturn + _buttons.Count };
			_buttons.Add(button);
			return button;
		}

		public virtual int RunModal()
		{
			return Ask();
		}

		public int RunSheetModal(NSWindow window)
		{
			return Ask();
		}

		int Ask()
		{
			var buttons = _buttons.Count > 0 ? _buttons : new List<NSButton> { new NSButton { Title = "OK", Tag = FirstButtonReturn } };
			var lines = new List<string> { "Alert: " + MessageText };
			if (!string.IsNullOrEmpty(InformativeText))
			{
				lines.Add("  " + InformativeText);
			}
			for (var i = 0; i < buttons.Count; i++)
			{
				lines.Add(string.Format("  [{0}] {1}", i + 1, buttons[i].Title));
			}
			var answer = ConsoleAnswer.Ask(lines);
			var chosen = buttons[0];
			int number;
			if (!string.IsNullOrEmpty(answer))
			{
				if (int.TryParse(answer, out number) && number >= 1 && number <= buttons.Count)
				{
					chosen = buttons[number - 1];
				}
				else
				{
					chosen = buttons.FirstOrDefault(b => string.Equals(b.Title, answer, StringComparison.OrdinalIgnoreCase)) ?? chosen;
				}
			}
			return chosen.Tag;
		}
	}

	/// <summary>
	/// Running the panel prints its question and reads a path from standard input; no answer cancels (0), a path answers OK (1).
	/// </summary>
	public class NSSavePanel : NSPanel
	{
		public NSSavePanel()
		{
		}

		public static NSSavePanel SavePanel
		{
			get { return new NSSavePanel(); }
		}

		public virtual string NameFieldStringValue { get; set; }

		public virtual string Filename { get; protected set; }

		public virtual NSUrl Url
		{
			get { return Filename == null ? null : NSUrl.FromFilename(Filename); }
		}

		public virtual int RunModal()
		{
			var answer = ConsoleAnswer.Ask(new[] { string.Format("Save panel: {0} (path, empty to cancel)", NameFieldStringValue) });
			if (string.IsNullOrEmpty(answer))
			{
				Filename = null;
				return 0;
			}
			if (Directory.Exists(answer) && !string.IsNullOrEmpty(NameFieldStringValue))
			{
				answer = Path.Combine(answer, NameFieldStringValue);
			}
			Filename = Path.GetFullPath(answer);
			return 1;
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
		public NSOpenPanel()
		{
		}

		public static NSOpenPanel OpenPanel
		{
			get { return new NSOpenPanel(); }
		}

		public virtual int RunModal(string[] types)
		{
			var kinds = types == null || types.Length == 0 ? "any" : string.Join(", ", types);
			var answer = ConsoleAnswer.Ask(new[] { string.Format("Open panel ({0}): path, empty to cancel", kinds) });
			if (string.IsNullOrEmpty(answer))
			{
				Filename = null;
				return 0;
			}
			Filename = Path.GetFullPath(answer);
			return 1;
		}
	}

	/// <summary>
	/// Opening prints what would open (one line) on standard output.
	/// </summary>
	public class NSWorkspace : NSObject
	{
		static readonly NSWorkspace _shared = new NSWorkspace();

		public static NSWorkspace SharedWorkspace
		{
			get { return _shared; }
		}

		public virtual bool OpenUrl(NSUrl url)
		{
			Console.Out.WriteLine("OpenUrl: " + url);
			Console.Out.Flush();
			return true;
		}

		public virtual bool OpenFile(string fullPath)
		{
			Console.Out.WriteLine("OpenFile: " + fullPath);
			Console.Out.Flush();
			return true;
		}
	}
}
