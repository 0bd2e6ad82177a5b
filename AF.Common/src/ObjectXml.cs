using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace AF.Common
{
    /// <summary>
    /// Writes the objects that pages store as XML and reads them back. A class is written as one
    /// element per public property that has a setter of any access (many module types use
    /// "internal set"); arrays and lists as "item" elements; null as nil="1"; and a value whose
    /// type differs from the declared one carries its type name.
    /// </summary>
    internal static class ObjectXml
    {
        private const string _itemElement = "item";
        private const string _nilAttribute = "nil";
        private const string _typeAttribute = "type";

        public static void Write(XElement element, object value, Type declaredType)
        {
            if (value == null)
            {
                element.SetAttributeValue(_nilAttribute, "1");
                return;
            }

            var type = value.GetType();
            // A list under a list type (List<T> for IList<T>) needs no type name.
            if (type != (Nullable.GetUnderlyingType(declaredType) ?? declaredType) && (ItemType(type) == null || ItemType(declaredType) == null))
            {
                element.SetAttributeValue(_typeAttribute, type.FullName);
            }

            if (IsSimple(type))
            {
                element.Value = ToText(value);
            }
            else if (value is IEnumerable && ItemType(type) != null)
            {
                var itemType = ItemType(type);
                foreach (var item in (IEnumerable)value)
                {
                    var itemElement = new XElement(_itemElement);
                    Write(itemElement, item, itemType);
                    element.Add(itemElement);
                }
            }
            else
            {
                foreach (var property in Properties(type))
                {
                    var propertyElement = new XElement(property.Name);
                    Write(propertyElement, property.GetValue(value, null), property.PropertyType);
                    element.Add(propertyElement);
                }
            }
        }

        public static object Read(XElement element, Type declaredType)
        {
            if (element.Attribute(_nilAttribute) != null)
            {
                return null;
            }

            var type = declaredType;
            var typeName = (string)element.Attribute(_typeAttribute);
            if (typeName != null)
            {
                type = FindType(typeName) ?? declaredType;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;

            if (IsSimple(type))
            {
                return FromText(element.Value, type);
            }

            var itemType = ItemType(type);
            if (itemType != null)
            {
                var items = element.Elements(_itemElement).Select(e => Read(e, itemType)).ToList();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(itemType, items.Count);
                    for (var i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                // An interface such as IList<T> gets a List<T>.
                var listType = type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type;
                var list = (IList)Activator.CreateInstance(listType, true);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }

            // Types without a parameterless constructor are created empty and filled from their
            // properties.
            var result = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : FormatterServices.GetUninitializedObject(type);
            foreach (var property in Properties(type))
            {
                var propertyElement = element.Element(property.Name);
                if (propertyElement != null)
                {
                    property.SetValue(result, Read(propertyElement, property.PropertyType), null);
                }
            }
            return result;
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                   type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (value is double)
            {
                return XmlConvert.ToString((double)value);
            }
            if (value is float)
            {
                return XmlConvert.ToString((float)value);
            }
            if (value is TimeSpan)
            {
                return XmlConvert.ToString((TimeSpan)value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (type == typeof(double))
            {
                return XmlConvert.ToDouble(text);
            }
            if (type == typeof(float))
            {
                return XmlConvert.ToSingle(text);
            }
            if (type == typeof(TimeSpan))
            {
                return XmlConvert.ToTimeSpan(text);
            }
            if (type == typeof(Guid))
            {
                return new Guid(text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The element type of an array or of a generic list (IList&lt;T&gt;, List&lt;T&gt;,
        /// IEnumerable&lt;T&gt;...), or null for anything else.
        /// </summary>
        private static Type ItemType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>) ||
                    definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Public, non-indexed properties with a getter and a setter of any access, each name once (the most
        /// derived wins), in declaration order.
        /// </summary>
        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            var names = new HashSet<string>();
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.GetIndexParameters().Length > 0 || !names.Add(property.Name))
                {
                    continue;
                }
                // A private setter of a base class is only visible from the declaring type.
                var declared = property.DeclaringType == type
                    ? property
                    : property.DeclaringType.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (declared != null && declared.GetGetMethod(true) != null && declared.GetSetMethod(true) != null)
                {
                    yield return declared;
                }
            }
        }

        /// <summary>
        /// Modules are loaded from files, so their types are found among the loaded assemblies
        /// rather than by an assembly-qualified name.
        /// </summary>
        private static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
