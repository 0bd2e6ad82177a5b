// Stand-in for MonoMac (Cocoa cannot run here): web and PDF views that keep what they were given,
// dispatch queues on the main loop or the thread pool, network reachability from the machine's
// interfaces and name lookup, and one marker type for each namespace the code only imports.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.WebKit
{
	public enum WebNavigationType
	{
		LinkClicked = 0,
		Other = 5
	}

	public class WebFrame : NSObject
	{
		internal WebFrame(WebView webView)
		{
			WebView = webView;
		}

		public virtual WebView WebView { get; private set; }

		public void LoadHtmlString(string htmlString, NSUrl baseUrl)
		{
			WebView.Navigate(baseUrl != null ? baseUrl.AbsoluteString : "about:blank", htmlString, WebNavigationType.Other);
		}

		public virtual void StopLoading()
		{
			WebView.StopLoading();
		}
	}

	public class WebFrameLoadDelegate : NSObject
	{
		public WebFrameLoadDelegate()
		{
		}

		public virtual void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
		{
		}

		public virtual void FinishedLoad(WebView sender, WebFrame forFrame)
		{
		}

		public virtual void FailedProvisionalLoad(WebView sender, NSError error, WebFrame forFrame)
		{
		}

		public virtual void FailedLoadWithError(WebView sender, NSError error, WebFrame forFrame)
		{
		}
	}

	public class WebPolicyDelegate : NSObject
	{
		public WebPolicyDelegate()
		{
		}

		public static NSString WebActionNavigationTypeKey
		{
			get { return new NSString("WebActionNavigationTypeKey"); }
		}

		public virtual void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
		{
			WebView.DecideUse(decisionToken);
		}
	}

	/// <summary>
	/// Keeps the address or HTML it was given; a navigation asks the policy delegate, then tells the
	/// frame-load delegate it started and finished (on the main loop). Nothing is fetched or shown.
	/// </summary>
	public class WebView : NSView
	{
		sealed class Decision : NSObject
		{
			public bool? Use;
		}

		int _generation;

		public WebView()
		{
			MainFrame = new WebFrame(this);
		}

		public WebView(RectangleF frame, string frameName, string groupName) : base(frame)
		{
			MainFrame = new WebFrame(this);
		}

		public virtual WebFrame MainFrame { get; private set; }

		public virtual string CustomUserAgent { get; set; }

		public virtual bool DrawsBackground { get; set; }

		public WebFrameLoadDelegate FrameLoadDelegate { get; set; }

		public WebPolicyDelegate PolicyDelegate { get; set; }

		public virtual NSObject WeakFrameLoadDelegate
		{
			get { return FrameLoadDelegate; }
			set { FrameLoadDelegate = value as WebFrameLoadDelegate; }
		}

		/// <summary>
		/// The HTML given to LoadHtmlString for the current page (null for an address).
		/// </summary>
		public virtual string Html { get; private set; }

		public virtual bool IsLoading { get; private set; }

		public virtual string MainFrameUrl
		{
			get { return _mainFrameUrl; }
			set { Navigate(value ?? string.Empty, null, WebNavigationType.Other); }
		}

		string _mainFrameUrl;

		public static void DecideUse(NSObject decisionToken)
		{
			var decision = decisionToken as Decision;
			if (decision != null)
			{
				decision.Use = true;
			}
		}

		public static void DecideIgnore(NSObject decisionToken)
		{
			var decision = decisionToken as Decision;
			if (decision != null)
			{
				decision.Use = false;
			}
		}

		/// <summary>
		/// The user clicks a link to the address.
		/// </summary>
		public virtual void ClickLink(string url)
		{
			Navigate(url, null, WebNavigationType.LinkClicked);
		}

		internal void Navigate(string url, string html, WebNavigationType type)
		{
			if (PolicyDelegate != null)
			{
				var info = new NSMutableDictionary();
				info.Add(WebPolicyDelegate.WebActionNavigationTypeKey, NSNumber.FromInt32((int)type));
				var decision = new Decision();
				PolicyDelegate.DecidePolicyForNavigation(this, info, new NSUrlRequest(new NSUrl(url)), MainFrame, decision);
				if (decision.Use == false)
				{
					return;
				}
			}
			_mainFrameUrl = url;
			Html = html;
			IsLoading = true;
			var generation = ++_generation;
			MainLoop.Post(() =>
			{
				if (generation != _generation)
				{
					return;
				}
				if (FrameLoadDelegate != null)
				{
					FrameLoadDelegate.StartedProvisionalLoad(this, MainFrame);
				}
				if (generation != _generation)
				{
					return;
				}
				IsLoading = false;
				if (FrameLoadDelegate != null)
				{
					FrameLoadDelegate.FinishedLoad(this, MainFrame);
				}
			});
		}

		internal void StopLoading()
		{
			_generation++;
			IsLoading = false;
		}
	}
}

namespace MonoMac.PdfKit
{
	public enum PdfDisplayMode
	{
		SinglePageContinuous = 1
	}

	/// <summary>
	/// Keeps the file's address; the page count is read from the file.
	/// </summary>
	public class PdfDocument : NSObject
	{
		public PdfDocument()
		{
		}

		public PdfDocument(NSUrl url)
		{
			DocumentUrl = url;
			if (url != null && url.IsFileUrl && File.Exists(url.Path))
			{
				// PDFKit parses the whole document; this stub only counts page objects in the raw
				// file text, where the lookahead keeps /Pages and longer names such as /PageLabel
				// out, and a missing or non-file address leaves PageCount at 0.
				PageCount = Regex.Matches(File.ReadAllText(url.Path, System.Text.Encoding.GetEncoding(28591)), @"/Type\s*/Page(?![s\w])").Count;
			}
		}

		public virtual NSUrl DocumentUrl { get; private set; }

		public virtual int PageCount { get; private set; }
	}

	public class PdfView : NSView
	{
		readonly NSView _documentView = new NSView();

		public PdfView()
		{
			AddSubview(_documentView);
		}

		public virtual bool AutoScales { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public virtual PdfDisplayMode DisplayMode { get; set; }

		public virtual bool DisplaysPageBreaks { get; set; }

		public virtual PdfDocument Document { get; set; }

		public virtual NSView DocumentView
		{
			get { return _documentView; }
		}
	}
}

namespace MonoMac.CoreFoundation
{
	public class DispatchObject : NSObject
	{
	}

	public struct DispatchTime
	{
		public static readonly DispatchTime Now = new DispatchTime(0);
		readonly long _utcTicks;

		DispatchTime(long utcTicks)
		{
			_utcTicks = utcTicks;
		}

		public DispatchTime(DispatchTime when, long deltaNanoseconds)
		{
			// Native dispatch times are counted in nanoseconds; this stub turns them into 100 ns
			// ticks from the clock read here, so a delta of 1,500,000,000 gives 15,000,000 ticks
			// (1.5 s), and any remainder under 100 ns is dropped.
			var start = when._utcTicks == 0 ? DateTime.UtcNow.Ticks : when._utcTicks;
			_utcTicks = start + deltaNanoseconds / 100;
		}

		internal TimeSpan Delay
		{
			get
			{
				if (_utcTicks == 0)
				{
					return TimeSpan.Zero;
				}
				var left = new DateTime(_utcTicks, DateTimeKind.Utc) - DateTime.UtcNow;
				return left < TimeSpan.Zero ? TimeSpan.Zero : left;
			}
		}
	}

	/// <summary>
	/// The main queue runs on the main loop; other queues run their blocks one at a time on the thread pool.
	/// </summary>
	public class DispatchQueue : DispatchObject
	{
		static readonly DispatchQueue _main = new DispatchQueue("com.apple.main-thread", true);
		readonly bool _isMain;
		readonly object _lock = new object();
		Action _tail;
		bool _running;
		readonly System.Collections.Generic.Queue<Action> _pending = new System.Collections.Generic.Queue<Action>();

		DispatchQueue(string label, bool isMain)
		{
			Label = label;
			_isMain = isMain;
		}

		public DispatchQueue(string label) : this(label, false)
		{
		}

		public static DispatchQueue MainQueue
		{
			get { return _main; }
		}

		public string Label { get; private set; }

		public void DispatchAsync(NSAction action)
		{
			Enqueue(() => action());
		}

		public void DispatchAfter(DispatchTime when, NSAction action)
		{
			if (_isMain)
			{
				MainLoop.AddTimer(when.Delay, TimeSpan.Zero, () => action(), null);
				return;
			}
			var delay = when.Delay;
			System.Threading.Tasks.Task.Delay(delay).ContinueWith(t => Enqueue(() => action()));
		}

		void Enqueue(Action action)
		{
			if (_isMain)
			{
				MainLoop.Post(action);
				return;
			}
			lock (_lock)
			{
				_pending.Enqueue(action);
				if (_running)
				{
					return;
				}
				_running = true;
			}
			ThreadPool.QueueUserWorkItem(_ => Drain());
		}

		void Drain()
		{
			while (true)
			{
				Action next;
				lock (_lock)
				{
					if (_pending.Count == 0)
					{
						_running = false;
						return;
					}
					next = _pending.Dequeue();
				}
				next();
			}
		}
	}
}

namespace MonoMac.SystemConfiguration
{
	[Flags]
	public enum NetworkReachabilityFlags
	{
		Reachable = 2,
		ConnectionRequired = 4,
		IsLocalAddress = 65536
	}

	public enum StatusCode
	{
		OK = 0,
		Failed = 1001
	}

	/// <summary>
	/// Reachability as the machine's network interfaces (for an address) and name lookup (for a host
	/// name) say; when scheduled, a change of the network reports the new flags on the main loop.
	/// </summary>
	public class NetworkReachability : INativeObject, IDisposable
	{
		public delegate void Notification(NetworkReachabilityFlags flags);

		readonly IPAddress _address;
		readonly string _host;
		Notification _callback;
		bool _scheduled;
		NetworkReachabilityFlags _last;

		public NetworkReachability(IPAddress ip)
		{
			_address = ip;
		}

		public NetworkReachability(string address)
		{
			IPAddress ip;
			if (IPAddress.TryParse(address, out ip))
			{
				_address = ip;
			}
			else
			{
				_host = address;
			}
		}

		public IntPtr Handle
		{
			get { return IntPtr.Zero; }
		}

		/// <summary>
		/// SCNetworkReachability returns false when it cannot work out the flags; this stub always
		/// returns true and gives no flags for a failed or empty name lookup.
		/// </summary>
		public bool TryGetFlags(out NetworkReachabilityFlags flags)
		{
			flags = Compute();
			return true;
		}

		NetworkReachabilityFlags Compute()
		{
			if (_host != null)
			{
				try
				{
					var addresses = Dns.GetHostAddresses(_host);
					if (addresses.Length == 0)
					{
						return 0;
					}
					return addresses.All(IPAddress.IsLoopback) ? NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsLocalAddress : (HasNetwork() ? NetworkReachabilityFlags.Reachable : 0);
				}
				catch (SocketException)
				{
					return 0;
				}
				catch (ArgumentException)
				{
					return 0;
				}
			}
			if (IPAddress.IsLoopback(_address))
			{
				return NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsLocalAddress;
			}
			return HasNetwork() ? NetworkReachabilityFlags.Reachable : 0;
		}

		/// <summary>
		/// An interface other than loopback is up and has an address.
		/// </summary>
		static bool HasNetwork()
		{
			try
			{
				return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus != OperationalStatus.Down
					&& n.NetworkInterfaceType != NetworkInterfaceType.Loopback
					&& n.GetIPProperties().UnicastAddresses.Any(a => !IPAddress.IsLoopback(a.Address)));
			}
			catch (NetworkInformationException)
			{
				return false;
			}
		}

		public StatusCode SetNotification(Notification callback)
		{
			_callback = callback;
			return StatusCode.OK;
		}

		/// <summary>
		/// MonoMac's Schedule() uses the current run loop; this stub ignores run loops, listens for
		/// the machine's address and availability changes, reports on the main loop, and still
		/// returns true when those events are not supported.
		/// </summary>
		public bool Schedule()
		{
			if (_scheduled)
			{
				return true;
			}
			_scheduled = true;
			_last = Compute();
			try
			{
				NetworkChange.NetworkAddressChanged += OnNetworkChanged;
				NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
			}
			catch (Exception e) when (e is NotSupportedException || e is NotImplementedException || e is NetworkInformationException)
			{
			}
			return true;
		}

		public bool Unschedule()
		{
			if (!_scheduled)
			{
				return true;
			}
			_scheduled = false;
			try
			{
				NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
				NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
			}
			catch (Exception e) when (e is NotSupportedException || e is NotImplementedException || e is NetworkInformationException)
			{
			}
			return true;
		}

		void OnNetworkChanged(object sender, EventArgs e)
		{
			var flags = Compute();
			var callback = _callback;
			if (!_scheduled || flags == _last || callback == null)
			{
				return;
			}
			_last = flags;
			MainLoop.Post(() => callback(flags));
		}

		public void Dispose()
		{
			Unschedule();
			_callback = null;
		}
	}
}

namespace MonoMac
{
	/// <summary>
	/// The code imports these namespaces without using anything from them.
	/// </summary>
	public static class NamespaceMarker
	{
	}
}

namespace MonoMac.CoreLocation
{
	public static class NamespaceMarker
	{
	}
}

namespace MonoMac.CoreImage
{
	public static class NamespaceMarker
	{
	}
}

namespace MonoMac.CoreText
{
	public static class NamespaceMarker
	{
	}
}

namespace MonoMac.Security
{
	public static class NamespaceMarker
	{
	}
}

namespace MonoMac.Dispatch
{
	public static class NamespaceMarker
	{
	}
}
