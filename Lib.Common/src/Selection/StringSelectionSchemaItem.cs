using System;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A free-text row of at most MaxLength characters.
  /// </summary>
  public class StringSelectionSchemaItem<TClass> : SelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    public Func<TClass, string> PropertyGetter { get; private set; }
    public Action<TClass, string> PropertySetter { get; private set; }

    /// <summary>
    /// Zero places no limit.
    /// </summary>
    public int MaxLength { get; protected set; }

    public StringSelectionSchemaItem(string name, bool optional, Func<TClass, string> propertyGetter, Action<TClass, string> propertySetter, int maxLength)
      : base(name, optional)
    {
      PropertyGetter = propertyGetter;
      PropertySetter = propertySetter;
      MaxLength = maxLength;
    }
  }

} /* ... .Common.Selection namespace ... */
