// Stand-in for MonoMac (Cocoa cannot run here): Foundation value types, collections, notifications and files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using MonoMac.AppKit;

namespace MonoMac.Foundation
{
	public class NSCoder : NSObject
	{
	}

	public class NSAutoreleasePool : NSObject, IDisposable
	{
	}

	public struct NSRange
	{
		public int Location;
		public int Length;

		public NSRange(int start, int len)
		{
			Location = start;
			Length = len;
		}
	}

	public enum NSUnderlineStyle
	{
		None = 0
	}

	public enum NSLigatureType
	{
		Default = 1
	}

	public class NSString : NSObject
	{
		readonly string _value;

		public NSString(string str)
		{
			// A null string becomes empty here, where MonoMac's NSString constructor throws
			// ArgumentNullException.
			_value = str ?? string.Empty;
		}

		public int Length
		{
			get { return _value.Length; }
		}

		public static implicit operator string(NSString str)
		{
			return str == null ? null : str._value;
		}

		public static explicit operator NSString(string str)
		{
			return str == null ? null : new NSString(str);
		}

		public override bool Equals(object obj)
		{
			var other = obj as NSString;
			return other != null && other._value == _value;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToString()
		{
			return _value;
		}
	}

	public class NSNumber : NSObject
	{
		readonly object _value;

		NSNumber(object value)
		{
			_value = value;
		}

		public static NSNumber FromInt32(int value)
		{
			return new NSNumber(value);
		}

		public virtual int Int32Value
		{
			get { return Convert.ToInt32(_value, CultureInfo.InvariantCulture); }
		}

		public override bool Equals(object obj)
		{
			var other = obj as NSNumber;
			return other != null && other._value.Equals(_value);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToString()
		{
			return Convert.ToString(_value, CultureInfo.InvariantCulture);
		}
	}

	public class NSDate : NSObject
	{
		static readonly DateTime _reference = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		NSDate(DateTime utc)
		{
			Utc = utc;
		}

		internal DateTime Utc { get; private set; }

		public static NSDate Now
		{
			get { return new NSDate(DateTime.UtcNow); }
		}

		public static NSDate DistantFuture
		{
			get { return new NSDate(new DateTime(4001, 1, 1, 0, 0, 0, DateTimeKind.Utc)); }
		}

		public static NSDate FromTimeIntervalSinceNow(double secs)
		{
			return new NSDate(DateTime.UtcNow.AddSeconds(secs));
		}

		public static implicit operator DateTime(NSDate d)
		{
			return d.Utc;
		}

		public static implicit operator NSDate(DateTime dt)
		{
			var utc = dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : DateTime.SpecifyKind(dt, DateTimeKind.Utc);
			return new NSDate(utc);
		}

		public override string ToString()
		{
			return Utc.ToString("yyyy-MM-dd HH:mm:ss +0000", CultureInfo.InvariantCulture);
		}
	}

	public class NSError : NSObject
	{
		public NSError(int code, string description)
		{
			Code = code;
			LocalizedDescription = description;
		}

		public virtual int Code { get; private set; }

		public virtual string LocalizedDescription { get; private set; }

		public override string ToString()
		{
			return LocalizedDescription;
		}
	}

	public class NSData : NSObject, IEnumerable<byte>
	{
		readonly byte[] _bytes;

		NSData(byte[] bytes)
		{
			_bytes = bytes;
		}

		public static NSData FromArray(byte[] buffer)
		{
			return new NSData((byte[])buffer.Clone());
		}

		public static NSData FromStream(Stream stream)
		{
			using (var copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				return new NSData(copy.ToArray());
			}
		}

		public static NSData FromFile(string path)
		{
			return File.Exists(path) ? new NSData(File.ReadAllBytes(path)) : null;
		}

		public virtual uint Length
		{
			get { return (uint)_bytes.Length; }
		}

		public byte[] ToArray()
		{
			return (byte[])_bytes.Clone();
		}

		public virtual Stream AsStream()
		{
			return new MemoryStream(_bytes, false);
		}

		public bool Save(string file, bool auxiliaryFile, out NSError error)
		{
			// auxiliaryFile is ignored and the bytes are written straight to the file, whereas
			// Cocoa, when asked for an auxiliary file, writes a temporary copy first and then
			// moves it into place.
			try
			{
				File.WriteAllBytes(file, _bytes);
				error = null;
				return true;
			}
			catch (Exception e)
			{
				error = new NSError(512, e.Message);
				return false;
			}
		}

		public IEnumerator<byte> GetEnumerator()
		{
			return ((IEnumerable<byte>)_bytes).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class NSUrl : NSObject
	{
		readonly string _url;

		public NSUrl(string path)
		{
			_url = path;
		}

		public static NSUrl FromFilename(string url)
		{
			return new NSUrl(new Uri(System.IO.Path.GetFullPath(url)).AbsoluteUri);
		}

		public virtual string AbsoluteString
		{
			get { return _url; }
		}

		public virtual bool IsFileUrl
		{
			get { return _url.StartsWith("file:", StringComparison.OrdinalIgnoreCase); }
		}

		public virtual string Path
		{
			get
			{
				Uri uri;
				if (Uri.TryCreate(_url, UriKind.Absolute, out uri))
				{
					return uri.IsFile ? uri.LocalPath : Uri.UnescapeDataString(uri.AbsolutePath);
				}
				return _url;
			}
		}

		public override bool Equals(object obj)
		{
			var other = obj as NSUrl;
			return other != null && other._url == _url;
		}

		public override int GetHashCode()
		{
			return _url.GetHashCode();
		}

		public override string ToString()
		{
			return _url;
		}
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest(NSUrl url)
		{
			Url = url;
		}

		public virtual NSUrl Url { get; private set; }
	}

	public class NSArray : NSObject, IEnumerable<NSObject>
	{
		readonly List<NSObject> _items;

		internal NSArray(IEnumerable<NSObject> items)
		{
			_items = items.ToList();
		}

		public virtual uint Count
		{
			get { return (uint)_items.Count; }
		}

		public NSObject this[int index]
		{
			get { return _items[index]; }
		}

		public IEnumerator<NSObject> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		internal readonly Dictionary<NSObject, NSObject> _items = new Dictionary<NSObject, NSObject>();

		public NSDictionary()
		{
		}

		public virtual uint Count
		{
			get { return (uint)_items.Count; }
		}

		public NSObject this[NSObject key]
		{
			get { return ObjectForKey(key); }
		}

		public virtual NSObject ObjectForKey(NSObject key)
		{
			NSObject value;
			return key != null && _items.TryGetValue(key, out value) ? value : null;
		}

		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary()
		{
		}

		public void Add(NSObject key, NSObject value)
		{
			_items[key] = value;
		}

		public new NSObject this[NSObject key]
		{
			get { return ObjectForKey(key); }
			set { _items[key] = value; }
		}
	}

	public class NSIndexSet : NSObject, IEnumerable<uint>
	{
		internal readonly SortedSet<uint> _indexes = new SortedSet<uint>();

		public NSIndexSet()
		{
		}

		public NSIndexSet(int value)
		{
			_indexes.Add((uint)value);
		}

		public NSIndexSet(uint value)
		{
			_indexes.Add(value);
		}

		internal NSIndexSet(IEnumerable<int> values)
		{
			foreach (var v in values)
			{
				_indexes.Add((uint)v);
			}
		}

		public static NSIndexSet FromArray(int[] items)
		{
			return new NSIndexSet(items);
		}

		public virtual int Count
		{
			get { return _indexes.Count; }
		}

		public virtual uint FirstIndex
		{
			// An empty set gives uint.MaxValue here; Cocoa returns NSNotFound, which is
			// NSIntegerMax, so 2147483647 on 32-bit builds.
			get { return _indexes.Count == 0 ? uint.MaxValue : _indexes.Min; }
		}

		public virtual bool Contains(uint index)
		{
			return _indexes.Contains(index);
		}

		public IEnumerator<uint> GetEnumerator()
		{
			return _indexes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class NSNotification : NSObject
	{
		NSNotification(string name, NSObject obj, NSDictionary userInfo)
		{
			Name = name;
			Object = obj;
			UserInfo = userInfo;
		}

		public static NSNotification FromName(string name, NSObject obj)
		{
			return new NSNotification(name, obj, null);
		}

		public static NSNotification FromName(string name, NSObject obj, NSDictionary userInfo)
		{
			return new NSNotification(name, obj, userInfo);
		}

		public virtual string Name { get; private set; }

		public virtual NSObject Object { get; private set; }

		public virtual NSDictionary UserInfo { get; private set; }
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs(NSNotification notification)
		{
			Notification = notification;
		}

		public NSNotification Notification { get; private set; }
	}

	public class NSNotificationCenter : NSObject
	{
		sealed class Observer : NSObject
		{
			public string Name;
			public NSObject From;
			public Action<NSNotification> Notify;
		}

		static readonly NSNotificationCenter _default = new NSNotificationCenter();
		readonly List<Observer> _observers = new List<Observer>();

		public static NSNotificationCenter DefaultCenter
		{
			get { return _default; }
		}

		public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject)
		{
			var observer = new Observer { Name = aName, From = fromObject, Notify = notify };
			lock (_observers)
			{
				_observers.Add(observer);
			}
			return observer;
		}

		public virtual void RemoveObserver(NSObject observer)
		{
			lock (_observers)
			{
				_observers.Remove(observer as Observer);
			}
		}

		public virtual void PostNotification(NSNotification notification)
		{
			List<Observer> matching;
			lock (_observers)
			{
				matching = _observers.Where(o => (o.Name == null || o.Name == notification.Name) && (o.From == null || o.From == notification.Object)).ToList();
			}
			foreach (var observer in matching)
			{
				observer.Notify(notification);
			}
		}

		public virtual void PostNotificationName(string aName, NSObject anObject)
		{
			PostNotification(NSNotification.FromName(aName, anObject));
		}
	}

	public class NSFileManager : NSObject
	{
		static readonly NSFileManager _default = new NSFileManager();

		public static NSFileManager DefaultManager
		{
			get { return _default; }
		}

		public virtual bool Copy(string srcPath, string dstPath, out NSError error)
		{
			try
			{
				if (Directory.Exists(srcPath))
				{
					CopyDirectory(srcPath, dstPath);
				}
				else
				{
					File.Copy(srcPath, dstPath);
				}
				error = null;
				return true;
			}
			catch (Exception e)
			{
				error = new NSError(512, e.Message);
				return false;
			}
		}

		static void CopyDirectory(string src, string dst)
		{
			if (Directory.Exists(dst))
			{
				throw new IOException("File exists: " + dst);
			}
			Directory.CreateDirectory(dst);
			foreach (var file in Directory.GetFiles(src))
			{
				File.Copy(file, Path.Combine(dst, Path.GetFileName(file)));
			}
			foreach (var dir in Directory.GetDirectories(src))
			{
				CopyDirectory(dir, Path.Combine(dst, Path.GetFileName(dir)));
			}
		}
	}

	public class NSAttributedString : NSObject
	{
		public NSAttributedString(string str)
		{
			Value = str ?? string.Empty;
		}

		public NSAttributedString(string str, NSStringAttributes attributes) : this(str)
		{
			// Only font, foreground color and paragraph style are taken from the attributes; any
			// other attributes they hold are dropped, unlike Cocoa, which applies all of them to
			// the string.
			if (attributes != null)
			{
				Font = attributes.Font;
				ForegroundColor = attributes.ForegroundColor;
				ParagraphStyle = attributes.ParagraphStyle;
			}
		}

		public NSAttributedString(string str, NSFont font = null, NSColor foregroundColor = null, NSColor backgroundColor = null, NSColor strokeColor = null, NSColor underlineColor = null, NSColor strikethroughColor = null, NSUnderlineStyle underlineStyle = NSUnderlineStyle.None, NSUnderlineStyle strikethroughStyle = NSUnderlineStyle.None, NSParagraphStyle paragraphStyle = null, float strokeWidth = 0, NSShadow shadow = null, NSUrl link = null, bool superscript = false, NSTextAttachment attachment = null, NSLigatureType ligature = NSLigatureType.Default, float baselineOffset = 0, float kerningAdjustment = 0, float obliqueness = 0, float expansion = 0, NSCursor cursor = null, string toolTip = null, int characterShape = 0, NSGlyphInfo glyphInfo = null, NSArray writingDirection = null, bool markedClauseSegment = false, NSTextLayoutOrientation verticalGlyphForm = NSTextLayoutOrientation.Horizontal, NSTextAlternatives textAlternatives = null, NSSpellingState spellingState = NSSpellingState.None) : this(str)
		{
			// Of all these parameters only font, foreground color, paragraph style and link are
			// kept; every other one is ignored, unlike MonoMac, which turns each given value into
			// an attribute of the string.
			Font = font;
			ForegroundColor = foregroundColor;
			ParagraphStyle = paragraphStyle;
			Link = link;
		}

		public virtual string Value { get; protected set; }

		public NSFont Font { get; private set; }

		public NSColor ForegroundColor { get; private set; }

		public NSParagraphStyle ParagraphStyle { get; private set; }

		public NSUrl Link { get; private set; }

		/// <summary>
		/// An estimate from the font size; nothing is laid out.
		/// </summary>
		public virtual SizeF Size
		{
			get
			{
				var pointSize = Font != null ? Font.PointSize : 13f;
				var lines = Value.Split('\n');
				return new SizeF(lines.Max(l => l.Length) * pointSize * 0.55f, lines.Length * pointSize * 1.25f);
			}
		}

		public override string ToString()
		{
			return Value;
		}
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString(string str) : base(str)
		{
		}

		public virtual void Append(NSAttributedString attrString)
		{
			// Only the text is appended: the appended string's font, color, paragraph style and
			// link are lost and this string keeps its own, whereas Cocoa keeps the attributes of
			// each character range.
			Value += attrString.Value;
		}
	}

	public class NSAppleEventDescriptor : NSObject
	{
	}

	/// <summary>
	/// Executing prints the script it would run on standard output and reports no error.
	/// </summary>
	public class NSAppleScript : NSObject
	{
		public NSAppleScript(string source)
		{
			Source = source;
		}

		public virtual string Source { get; private set; }

		public NSAppleEventDescriptor ExecuteAndReturnError(out NSDictionary errorInfo)
		{
			Console.Out.WriteLine("AppleScript: " + Source);
			Console.Out.Flush();
			errorInfo = null;
			return new NSAppleEventDescriptor();
		}
	}
}
