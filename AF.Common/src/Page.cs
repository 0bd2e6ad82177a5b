using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AF.Common
{
    /// <summary>
    /// Base of every stored page: keyed fields, where one key may hold several fields told apart
    /// by Index, and objects stored under a key. Serialise writes it as XML, for example
    /// &lt;page version="3"&gt;&lt;string key="name" index="0"&gt;Jo&lt;/string&gt;&lt;object key="qo"&gt;...&lt;/object&gt;&lt;/page&gt;,
    /// and Deserialise reads it back.
    /// </summary>
    public class Page
    {
        private const string _pageElement = "page";
        private const string _objectElement = "object";
        private const string _versionAttribute = "version";
        private const string _keyAttribute = "key";
        private const string _indexAttribute = "index";

        private readonly List<Field> _fields = new List<Field>();

        /// <summary>
        /// Objects given to SetObject are kept as they are and written when the page is
        /// serialised, so later changes to them are stored too; objects read from storage stay
        /// XML until GetObject asks for them.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<Type, object>> _objects = new Dictionary<string, KeyValuePair<Type, object>>();
        private readonly Dictionary<string, XElement> _storedObjects = new Dictionary<string, XElement>();

        public Page()
        {
            LocalDateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Copies the fields, the objects (as stored copies, so the two pages share nothing) and
        /// the version; the copy has no path until it is written.
        /// </summary>
        public Page(Page original)
            : this()
        {
            foreach (var field in original._fields)
            {
                _fields.Add(field.Clone());
            }
            foreach (var element in original.ObjectElements())
            {
                _storedObjects[(string)element.Attribute(_keyAttribute)] = element;
            }
            PageVersion = original.PageVersion;
        }

        /// <summary>
        /// The full path the page was read from or last written to; null for a new page.
        /// </summary>
        public string Path { get; internal set; }

        public string Summary { get; internal set; }

        /// <summary>
        /// When the page was last written (UTC).
        /// </summary>
        public DateTime LocalDateTime { get; internal set; }

        /// <summary>
        /// Pages are only handed out while they exist, so this is false for every page read.
        /// </summary>
        public bool Deleted { get; internal set; }

        public int PageVersion { get; set; }

        protected T GetField<T>(string key) where T : Field
        {
            return _fields.OfType<T>().Where(f => f.Key == key).OrderBy(f => f.Index).FirstOrDefault();
        }

        protected IList<T> GetFields<T>(string key) where T : Field
        {
            return _fields.OfType<T>().Where(f => f.Key == key).OrderBy(f => f.Index).ToList();
        }

        /// <summary>
        /// Replaces the field with the same key and index.
        /// </summary>
        protected void SetField(Field field)
        {
            _fields.RemoveAll(f => f.Key == field.Key && f.Index == field.Index);
            _fields.Add(field);
        }

        /// <summary>
        /// Removes every field of this type under the key.
        /// </summary>
        protected void ClearField<T>(string key) where T : Field
        {
            _fields.RemoveAll(f => f.Key == key && f is T);
        }

        /// <summary>
        /// Returns the cache when it is set; otherwise fills it from the object stored under the
        /// key, leaving it null when there is none.
        /// </summary>
        protected T GetObject<T>(string key, ref T cache)
        {
            if (cache == null)
            {
                KeyValuePair<Type, object> entry;
                XElement element;
                if (_objects.TryGetValue(key, out entry))
                {
                    cache = (T)entry.Value;
                }
                else if (_storedObjects.TryGetValue(key, out element))
                {
                    cache = (T)ObjectXml.Read(element, typeof(T));
                }
            }
            return cache;
        }

        protected void SetObject<T>(string key, T value)
        {
            _storedObjects.Remove(key);
            _objects[key] = new KeyValuePair<Type, object>(typeof(T), value);
        }

        protected static TResult DefaultValue<TField, TResult>(TField field, Func<TField, TResult> selector, TResult defaultValue) where TField : Field
        {
            return field == null ? defaultValue : selector(field);
        }

        protected static IEnumerable<TResult> DefaultValues<TField, TResult>(IEnumerable<TField> fields, Func<TField, TResult> selector) where TField : Field
        {
            return fields == null ? Enumerable.Empty<TResult>() : fields.Select(selector);
        }

        /// <summary>
        /// Called before the page is written, so a subclass can store the objects it caches.
        /// </summary>
        protected virtual void BeforeSerialise()
        {
        }

        /// <summary>
        /// Called after the page has been read.
        /// </summary>
        protected virtual void AfterDeserialise()
        {
        }

        public byte[] Serialise()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    ToXml().WriteTo(writer);
                }
                return stream.ToArray();
            }
        }

        public static T Deserialise<T>(byte[] content) where T : Page, new()
        {
            using (var stream = new MemoryStream(content))
            {
                return FromXml<T>(XElement.Load(stream));
            }
        }

        internal XElement ToXml()
        {
            BeforeSerialise();
            var element = new XElement(_pageElement, new XAttribute(_versionAttribute, PageVersion));
            foreach (var field in _fields)
            {
                element.Add(new XElement(field.TypeName, new XAttribute(_keyAttribute, field.Key ?? ""), new XAttribute(_indexAttribute, field.Index), field.Text));
            }
            element.Add(ObjectElements());
            return element;
        }

        internal static T FromXml<T>(XElement element) where T : Page, new()
        {
            var page = new T();
            page._fields.Clear();
            page._objects.Clear();
            page._storedObjects.Clear();
            page.PageVersion = (int?)element.Attribute(_versionAttribute) ?? 0;
            foreach (var child in element.Elements())
            {
                var key = (string)child.Attribute(_keyAttribute);
                if (child.Name.LocalName == _objectElement)
                {
                    page._storedObjects[key] = child;
                    continue;
                }
                var field = Field.Create(child.Name.LocalName);
                if (field != null)
                {
                    field.Key = key;
                    field.Index = (int?)child.Attribute(_indexAttribute) ?? 0;
                    field.Text = child.Value;
                    page._fields.Add(field);
                }
            }
            page.AfterDeserialise();
            return page;
        }

        private IEnumerable<XElement> ObjectElements()
        {
            var elements = _storedObjects.Values.Select(e => new XElement(e)).ToList();
            foreach (var entry in _objects)
            {
                var element = new XElement(_objectElement, new XAttribute(_keyAttribute, entry.Key));
                ObjectXml.Write(element, entry.Value.Value, entry.Value.Key);
                elements.Add(element);
            }
            return elements;
        }
    }
}
