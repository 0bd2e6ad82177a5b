// Stand-in for MonoMac (Cocoa cannot run here): reads plain Interface Builder XIB XML, creates its
// objects (custom classes by [Register] name), connects outlets and actions, then sends AwakeFromNib.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.PdfKit;
using MonoMac.WebKit;

namespace MonoMac.AppKit
{
	public class NSNib : NSObject
	{
		readonly XDocument _document;

		public NSNib(NSData nibData, NSBundle bundle)
		{
			using (var stream = nibData.AsStream())
			{
				_document = XDocument.Load(stream);
			}
			Bundle = bundle;
		}

		public NSNib(string nibName, NSBundle bundle)
		{
			var nib = (bundle ?? NSBundle.MainBundle).FindNib(nibName);
			if (nib == null)
			{
				throw new InvalidOperationException("Nib not found: " + nibName);
			}
			_document = nib._document;
			Bundle = bundle;
		}

		public virtual NSBundle Bundle { get; private set; }

		/// <summary>
		/// Creates the nib's objects with the owner as File's Owner; the top-level objects are returned.
		/// </summary>
		public virtual bool InstantiateNibWithOwner(NSObject owner, out NSArray topLevelObjects)
		{
			var objects = _document.Root.Element("objects") ?? _document.Root;
			var loader = new NibLoader(owner);
			var top = loader.Load(objects.Elements());
			topLevelObjects = new NSArray(top);
			// Always returns true, and any failure while loading throws instead. Cocoa's method
			// reports failure by returning false.
			return true;
		}
	}

	/// <summary>
	/// One instantiation of a nib (or of a table's prototype cell view).
	/// </summary>
	internal sealed class NibLoader
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Dictionary<string, Type> _elementClasses = new Dictionary<string, Type>
		{
			{ "window", typeof(NSWindow) },
			{ "panel", typeof(NSPanel) },
			{ "view", typeof(NSView) },
			{ "customView", typeof(NSView) },
			{ "clipView", typeof(NSView) },
			{ "textField", typeof(NSTextField) },
			{ "searchField", typeof(NSTextField) },
			{ "secureTextField", typeof(NSSecureTextField) },
			{ "comboBox", typeof(NSComboBox) },
			{ "button", typeof(NSButton) },
			{ "popUpButton", typeof(NSPopUpButton) },
			{ "imageView", typeof(NSImageView) },
			{ "tableView", typeof(NSTableView) },
			{ "outlineView", typeof(NSOutlineView) },
			{ "tableCellView", typeof(NSTableCellView) },
			{ "tableRowView", typeof(NSTableRowView) },
			{ "scrollView", typeof(NSScrollView) },
			{ "textView", typeof(NSTextView) },
			{ "datePicker", typeof(NSDatePicker) },
			{ "webView", typeof(WebView) },
			{ "pdfView", typeof(PdfView) },
			{ "box", typeof(NSBox) },
			{ "progressIndicator", typeof(NSProgressIndicator) },
			{ "segmentedControl", typeof(NSSegmentedControl) },
			{ "slider", typeof(NSSlider) },
			{ "matrix", typeof(NSMatrix) },
			{ "customObject", typeof(NSObject) },
			{ "viewController", typeof(NSViewController) },
			{ "windowController", typeof(NSWindowController) },
			{ "menu", typeof(NSMenu) },
			{ "tableColumn", typeof(NSTableColumn) },
		};

		static readonly Dictionary<string, Type> _classCache = new Dictionary<string, Type>();

		readonly NSObject _owner;
		readonly Assembly _preferred;
		readonly Dictionary<string, object> _ids = new Dictionary<string, object>();
		readonly List<NSObject> _created = new List<NSObject>();
		readonly List<KeyValuePair<NSObject, XElement>> _connections = new List<KeyValuePair<NSObject, XElement>>();
		readonly List<KeyValuePair<NSObject, XElement>> _runtimeAttributes = new List<KeyValuePair<NSObject, XElement>>();
		readonly List<NSWindow> _visibleAtLaunch = new List<NSWindow>();

		public NibLoader(NSObject owner)
		{
			_owner = owner;
			_preferred = owner != null ? owner.GetType().Assembly : null;
			_ids["-2"] = owner;
			_ids["-1"] = null;
			_ids["-3"] = NSApplication.SharedApplication;
		}

		public List<NSObject> Load(IEnumerable<XElement> elements)
		{
			var top = new List<NSObject>();
			foreach (var element in elements.ToList())
			{
				var obj = Create(element);
				if (obj != null && !IsPlaceholder(element))
				{
					top.Add(obj);
				}
			}
			Finish();
			return top;
		}

		/// <summary>
		/// A fresh copy of a prototype cell view, connected within itself and to the owner.
		/// </summary>
		public static NSView InstantiatePrototype(XElement element, NSObject owner)
		{
			var loader = new NibLoader(owner);
			var view = loader.Create(element) as NSView;
			loader.Finish(false);
			return view;
		}

		static bool IsPlaceholder(XElement element)
		{
			var id = (string)element.Attribute("id");
			return id == "-1" || id == "-2" || id == "-3";
		}

		void Finish(bool awakeOwner = true)
		{
			foreach (var pair in _runtimeAttributes)
			{
				foreach (var attribute in pair.Value.Elements("userDefinedRuntimeAttribute"))
				{
					SetRuntimeAttribute(pair.Key, attribute);
				}
			}
			foreach (var pair in _connections)
			{
				foreach (var connection in pair.Value.Elements())
				{
					Connect(pair.Key, connection);
				}
			}
			foreach (var obj in _created)
			{
				obj.AwakeFromNib();
			}
			if (awakeOwner && _owner != null && !_created.Contains(_owner))
			{
				_owner.AwakeFromNib();
			}
			foreach (var window in _visibleAtLaunch)
			{
				window.OrderFront(null);
			}
		}

		#region objects

		NSObject Create(XElement element)
		{
			var id = (string)element.Attribute("id");
			NSObject obj;
			if (IsPlaceholder(element))
			{
				obj = _ids[id] as NSObject;
			}
			else
			{
				var type = ClassFor(element);
				if (type == null)
				{
					return null;
				}
				obj = Instantiate(type);
				_created.Add(obj);
				if (id != null)
				{
					_ids[id] = obj;
				}
			}
			if (obj != null)
			{
				Configure(obj, element);
			}
			foreach (var child in element.Elements())
			{
				if (child.Name.LocalName == "connections")
				{
					if (obj != null)
					{
						_connections.Add(new KeyValuePair<NSObject, XElement>(obj, child));
					}
				}
				else if (child.Name.LocalName == "userDefinedRuntimeAttributes" && obj != null)
				{
					_runtimeAttributes.Add(new KeyValuePair<NSObject, XElement>(obj, child));
				}
			}
			return obj;
		}

		Type ClassFor(XElement element)
		{
			var name = element.Name.LocalName;
			Type type;
			_elementClasses.TryGetValue(name, out type);
			var customClass = (string)element.Attribute("customClass");
			if (customClass == null)
			{
				return type;
			}
			var custom = FindClass(customClass);
			if (custom == null)
			{
				Console.Error.WriteLine("Unknown class in nib: " + customClass);
				return type;
			}
			return custom;
		}

		Type FindClass(string name)
		{
			var key = (_preferred != null ? _preferred.FullName : string.Empty) + "|" + name;
			Type type;
			lock (_classCache)
			{
				if (_classCache.TryGetValue(key, out type))
				{
					return type;
				}
			}
			type = typeof(NSObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(NSObject).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace != null && t.Namespace.StartsWith("MonoMac.", StringComparison.Ordinal))
				?? Runtime.FindClass(name, _preferred);
			if (type != null)
			{
				lock (_classCache)
				{
					_classCache[key] = type;
				}
			}
			return type;
		}

		/// <summary>
		/// Through the [Export("initWithCoder:")] constructor, else the (IntPtr) one, else the parameterless one.
		/// </summary>
		static NSObject Instantiate(Type type)
		{
			if (type == typeof(NSApplication))
			{
				return NSApplication.SharedApplication;
			}
			var constructors = type.GetConstructors(Members);
			var withCoder = constructors.FirstOrDefault(c => IsSingle(c, typeof(NSCoder)) && c.GetCustomAttributes(typeof(ExportAttribute), false).Cast<ExportAttribute>().Any(e => e.Selector == "initWithCoder:"));
			var withHandle = constructors.FirstOrDefault(c => IsSingle(c, typeof(IntPtr)));
			var plain = constructors.FirstOrDefault(c => c.GetParameters().Length == 0);
			var anyCoder = constructors.FirstOrDefault(c => IsSingle(c, typeof(NSCoder)));
			try
			{
				if (withCoder != null)
				{
					return (NSObject)withCoder.Invoke(new object[] { new NSCoder() });
				}
				if (withHandle != null)
				{
					return (NSObject)withHandle.Invoke(new object[] { NSObject.NewHandle() });
				}
				if (plain != null)
				{
					return (NSObject)plain.Invoke(new object[0]);
				}
				if (anyCoder != null)
				{
					return (NSObject)anyCoder.Invoke(new object[] { new NSCoder() });
				}
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			throw new InvalidOperationException("No constructor to create " + type.FullName + " from a nib");
		}

		static bool IsSingle(ConstructorInfo c, Type parameterType)
		{
			var p = c.GetParameters();
			return p.Length == 1 && p[0].ParameterType == parameterType;
		}

		/// <summary>
		/// Attributes of the element (and of its cell), then its children: subviews, content views, columns, prototypes.
		/// </summary>
		void Configure(NSObject obj, XElement element)
		{
			var cell = element.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "cell");
			Func<string, string> attr = name => (string)element.Attribute(name) ?? (cell != null ? (string)cell.Attribute(name) : null);

			var view = obj as NSView;
			if (view != null)
			{
				ConfigureView(view, element, attr);
			}
			var window = obj as NSWindow;
			if (window != null)
			{
				ConfigureWindow(window, element, attr);
			}
			var controller = obj as NSViewController;
			if (controller != null)
			{
				var child = element.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "view");
				if (child != null)
				{
					controller.View = Create(child) as NSView;
				}
			}
		}

		void ConfigureWindow(NSWindow window, XElement element, Func<string, string> attr)
		{
			if (attr("title") != null)
			{
				window.Title = attr("title");
			}
			var contentRect = Rect(element, "contentRect");
			if (contentRect.HasValue)
			{
				window.SetFrame(NSWindow.FrameRectFor(contentRect.Value, window.StyleMask), false);
			}
			if (attr("visibleAtLaunch") == "YES")
			{
				_visibleAtLaunch.Add(window);
			}
			var content = element.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "contentView");
			if (content != null)
			{
				var view = Create(content) as NSView;
				if (view != null)
				{
					window.ContentView = view;
				}
			}
		}

		void ConfigureView(NSView view, XElement element, Func<string, string> attr)
		{
			var frame = Rect(element, "frame");
			if (frame.HasValue)
			{
				view.Frame = frame.Value;
			}
			var mask = element.Elements("autoresizingMask").FirstOrDefault();
			if (mask != null)
			{
				view.AutoresizingMask = ResizingMask(mask);
			}
			if (attr("identifier") != null)
			{
				view.Identifier = attr("identifier");
			}
			if (attr("hidden") == "YES")
			{
				view.Hidden = true;
			}
			if (attr("translatesAutoresizingMaskIntoConstraints") == "NO")
			{
				view.TranslatesAutoresizingMaskIntoConstraints = false;
			}

			var control = view as NSControl;
			if (control != null)
			{
				ConfigureControl(control, element, attr);
			}
			else if (attr("tag") != null)
			{
				var tagProperty = FindProperty(view.GetType(), "tag");
				int tag;
				if (tagProperty != null && tagProperty.PropertyType == typeof(int) && int.TryParse(attr("tag"), out tag))
				{
					tagProperty.SetValue(view, tag, null);
				}
			}
			var box = view as NSBox;
			if (box != null && attr("title") != null)
			{
				box.Title = attr("title");
			}
			var text = view as NSText;
			if (text != null)
			{
				if (attr("editable") == "NO")
				{
					text.Editable = false;
				}
				if (attr("selectable") == "NO")
				{
					text.Selectable = false;
				}
				var value = attr("string") ?? attr("stringValue") ?? (string)element.Element("string");
				if (value != null)
				{
					text.Value = value;
				}
			}

			// Child elements build only subviews and content or document views here. Layout
			// constraints in the XIB are not created, whereas AppKit's nib loading adds them to
			// their views.
			foreach (var child in element.Elements())
			{
				var name = child.Name.LocalName;
				var key = (string)child.Attribute("key");
				if (name == "subviews")
				{
					foreach (var sub in child.Elements())
					{
						var subview = Create(sub) as NSView;
						if (subview != null)
						{
							AddChild(view, subview, sub);
						}
					}
				}
				else if (key == "contentView" || key == "documentView")
				{
					if (view is NSScrollView && name == "clipView")
					{
						foreach (var sub in child.Elements("subviews").Elements())
						{
							var subview = Create(sub) as NSView;
							if (subview != null)
							{
								AddChild(view, subview, sub);
							}
						}
						continue;
					}
					var content = Create(child) as NSView;
					if (content != null)
					{
						AddChild(view, content, child);
					}
				}
			}

			var table = view as NSTableView;
			if (table != null)
			{
				ConfigureTable(table, element);
			}
		}

		static void AddChild(NSView parent, NSView child, XElement element)
		{
			var scroll = parent as NSScrollView;
			if (scroll != null && scroll.DocumentView == null && element.Name.LocalName != "scroller")
			{
				scroll.DocumentView = child;
				return;
			}
			parent.AddSubview(child);
		}

		void ConfigureControl(NSControl control, XElement element, Func<string, string> attr)
		{
			int tag;
			if (attr("tag") != null && int.TryParse(attr("tag"), out tag))
			{
				control.Tag = tag;
			}
			if (attr("enabled") == "NO")
			{
				control.Enabled = false;
			}
			var button = control as NSButton;
			var textField = control as NSTextField;
			if (button != null)
			{
				if (attr("title") != null)
				{
					button.Title = attr("title");
				}
				if (attr("state") == "on")
				{
					button.State = NSCellStateValue.On;
				}
				var type = ButtonType(attr("type"));
				if (type.HasValue)
				{
					button.SetButtonType(type.Value);
				}
			}
			else if (textField != null)
			{
				var value = attr("stringValue") ?? attr("title");
				if (value != null)
				{
					textField.StringValue = value;
				}
				if (attr("placeholderString") != null)
				{
					textField.PlaceholderString = attr("placeholderString");
				}
				if (attr("editable") == "NO")
				{
					textField.Editable = false;
				}
				if (attr("selectable") == "NO")
				{
					textField.Selectable = false;
				}
			}
			else if (control.Cell != null && attr("stringValue") != null)
			{
				control.StringValue = attr("stringValue");
			}

			var popup = control as NSPopUpButton;
			if (popup != null)
			{
				foreach (var item in element.Descendants("menuItem"))
				{
					popup.AddItem((string)item.Attribute("title") ?? string.Empty);
				}
			}
			var segmented = control as NSSegmentedControl;
			if (segmented != null)
			{
				var selected = element.Descendants("segment").ToList().FindIndex(e => (string)e.Attribute("selected") == "YES");
				if (selected >= 0)
				{
					segmented.SelectedSegment = selected;
				}
			}
			var matrix = control as NSMatrix;
			if (matrix != null)
			{
				foreach (var cellElement in element.Descendants("buttonCell"))
				{
					var cell = new NSButtonCell { Title = (string)cellElement.Attribute("title") };
					var type = ButtonType((string)cellElement.Attribute("type"));
					if (type.HasValue)
					{
						cell.SetButtonType(type.Value);
					}
					if ((string)cellElement.Attribute("state") == "on")
					{
						cell.State = NSCellStateValue.On;
					}
					if ((string)cellElement.Attribute("tag") != null)
					{
						cell.Tag = int.Parse((string)cellElement.Attribute("tag"), CultureInfo.InvariantCulture);
					}
					var id = (string)cellElement.Attribute("id");
					if (id != null)
					{
						_ids[id] = cell;
					}
					matrix.AddCell(cell);
				}
			}
			var combo = control as NSComboBox;
			if (combo != null)
			{
				foreach (var value in element.Descendants("objectValues").Elements())
				{
					combo.Add(new NSString((string)value.Attribute("value") ?? value.Value));
				}
			}
			var slider = control as NSSlider;
			if (slider != null)
			{
				double number;
				if (double.TryParse(attr("minValue"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					slider.MinValue = number;
				}
				if (double.TryParse(attr("maxValue"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					slider.MaxValue = number;
				}
				if (double.TryParse(attr("doubleValue"), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					slider.DoubleValue = number;
				}
			}
		}

		static NSButtonType? ButtonType(string type)
		{
			switch (type)
			{
				case "radio":
					return NSButtonType.Radio;
				case "check":
				case "switch":
					return NSButtonType.Switch;
				case "push":
				case "pushOnPushOff":
					return type == "push" ? NSButtonType.MomentaryPushIn : NSButtonType.PushOnPushOff;
				case "toggle":
					return NSButtonType.Toggle;
				default:
					return null;
			}
		}

		/// <summary>
		/// Columns (with identifier, title, width) and prototype cell views registered for MakeView.
		/// </summary>
		void ConfigureTable(NSTableView table, XElement element)
		{
			foreach (var columnElement in element.Elements("tableColumns").Elements("tableColumn"))
			{
				var column = Create(columnElement) as NSTableColumn ?? new NSTableColumn();
				column.Identifier = (string)columnElement.Attribute("identifier") ?? column.Identifier;
				var header = columnElement.Elements().FirstOrDefault(e => e.Name.LocalName == "tableHeaderCell");
				column.Title = (string)columnElement.Attribute("title") ?? (header != null ? (string)header.Attribute("title") : null);
				float width;
				if (float.TryParse((string)columnElement.Attribute("width"), NumberStyles.Float, CultureInfo.InvariantCulture, out width))
				{
					column.Width = width;
				}
				if ((string)columnElement.Attribute("hidden") == "YES")
				{
					column.Hidden = true;
				}
				table.AddColumn(column);
			}
			foreach (var prototypes in element.Descendants("prototypeCellViews"))
			{
				foreach (var prototype in prototypes.Elements())
				{
					var identifier = (string)prototype.Attribute("identifier");
					if (identifier == null)
					{
						continue;
					}
					var template = prototype;
					table.RegisterPrototype(identifier, owner => InstantiatePrototype(template, owner));
				}
			}
		}

		static RectangleF? Rect(XElement element, string key)
		{
			var rect = element.Elements("rect").FirstOrDefault(e => (string)e.Attribute("key") == key);
			if (rect == null)
			{
				return null;
			}
			Func<string, float> number = name => float.Parse((string)rect.Attribute(name) ?? "0", CultureInfo.InvariantCulture);
			return new RectangleF(number("x"), number("y"), number("width"), number("height"));
		}

		static NSViewResizingMask ResizingMask(XElement mask)
		{
			var result = NSViewResizingMask.NotSizable;
			Action<string, NSViewResizingMask> flag = (name, value) =>
			{
				if ((string)mask.Attribute(name) == "YES")
				{
					result |= value;
				}
			};
			flag("flexibleMinX", NSViewResizingMask.MinXMargin);
			flag("widthSizable", NSViewResizingMask.WidthSizable);
			flag("flexibleMaxX", NSViewResizingMask.MaxXMargin);
			flag("flexibleMinY", NSViewResizingMask.MinYMargin);
			flag("heightSizable", NSViewResizingMask.HeightSizable);
			flag("flexibleMaxY", NSViewResizingMask.MaxYMargin);
			return result;
		}

		#endregion

		#region connections

		void Connect(NSObject source, XElement connection)
		{
			object destination;
			switch (connection.Name.LocalName)
			{
				case "outlet":
					var property = (string)connection.Attribute("property");
					var destinationId = (string)connection.Attribute("destination");
					if (property == null || destinationId == null || !_ids.TryGetValue(destinationId, out destination))
					{
						return;
					}
					SetOutlet(source, property, destination);
					break;
				case "action":
					var selector = (string)connection.Attribute("selector");
					var targetId = (string)connection.Attribute("target");
					var control = source as NSControl;
					if (selector == null || control == null)
					{
						return;
					}
					object target = null;
					if (targetId != null)
					{
						_ids.TryGetValue(targetId, out target);
					}
					control.Target = target as NSObject;
					control.Action = new Selector(selector);
					break;
			}
		}

		/// <summary>
		/// Through the property the outlet names ([Outlet("name")], else by name, public or not).
		/// </summary>
		static void SetOutlet(NSObject source, string name, object value)
		{
			var table = source as NSTableView;
			if (table != null && (name == "dataSource" || name == "delegate") && value is NSTableViewSource)
			{
				table.Source = (NSTableViewSource)value;
				return;
			}
			var property = FindProperty(source.GetType(), name);
			// A missing outlet property is only logged and then skipped. AppKit's key-value coding
			// raises NSUnknownKeyException for such a key while the nib loads.
			if (property == null)
			{
				Console.Error.WriteLine("Nib outlet not found: {0}.{1}", source.GetType().Name, name);
				return;
			}
			if (value != null && !property.PropertyType.IsInstanceOfType(value))
			{
				Console.Error.WriteLine("Nib outlet {0}.{1} cannot take a {2}", source.GetType().Name, name, value.GetType().Name);
				return;
			}
			property.SetValue(source, value, null);
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var p in t.GetProperties(Members | BindingFlags.DeclaredOnly))
				{
					var export = (ExportAttribute)Attribute.GetCustomAttribute(p, typeof(ExportAttribute), false);
					if (export != null && export.Selector == name && p.GetSetMethod(true) != null)
					{
						return p;
					}
				}
			}
			// The case-insensitive pass accepts property names that differ from the key in case
			// beyond its first letter. Cocoa's key-value coding does not match such names.
			foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					var p = t.GetProperties(Members | BindingFlags.DeclaredOnly).FirstOrDefault(x => string.Equals(x.Name, name, comparison) && x.GetSetMethod(true) != null && x.GetIndexParameters().Length == 0);
					if (p != null)
					{
						return p;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An Interface Builder runtime attribute: the property exported or named by the key path.
		/// </summary>
		static void SetRuntimeAttribute(NSObject obj, XElement attribute)
		{
			var keyPath = (string)attribute.Attribute("keyPath");
			var property = keyPath == null ? null : FindProperty(obj.GetType(), keyPath);
			// An unknown or absent key path is skipped silently here. Cocoa's setValue:forKeyPath:
			// raises NSUnknownKeyException for it.
			if (property == null)
			{
				return;
			}
			var valueElement = attribute.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "value");
			var type = property.PropertyType;
			if (type == typeof(NSColor) && valueElement != null && valueElement.Name.LocalName == "color")
			{
				property.SetValue(obj, Color(valueElement), null);
				return;
			}
			var text = (string)attribute.Attribute("value") ?? (valueElement != null ? (string)valueElement.Attribute("value") : null);
			if (text == null)
			{
				return;
			}
			object value;
			if (type == typeof(bool))
			{
				value = text == "YES" || text == "true";
			}
			else if (type == typeof(string))
			{
				value = text;
			}
			else if (type.IsPrimitive)
			{
				value = Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}
			else
			{
				// Only bool, string, primitive numbers and colors are set here, and other values
				// are dropped. AppKit also sets the point, size, rect, range, image and other
				// attribute types Interface Builder stores.
				return;
			}
			property.SetValue(obj, value, null);
		}

		static NSColor Color(XElement color)
		{
			Func<string, float, float> number = (name, fallback) =>
			{
				float v;
				return float.TryParse((string)color.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fallback;
			};
			var white = number("white", -1);
			if (white >= 0)
			{
				return NSColor.FromWhite(white, number("alpha", 1));
			}
			return NSColor.FromRgba(number("red", 0), number("green", 0), number("blue", 0), number("alpha", 1));
		}

		#endregion
	}
}
