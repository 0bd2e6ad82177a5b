using System;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A postcode row; whether it must be filled in and how long it may be follow the country the
  /// bound country row reports.
  /// </summary>
  public class PostcodeSelectionSchemaItem<TClass> : StringSelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    private readonly bool _optional;

    public PostcodeSelectionSchemaItem(string name, bool optional, Func<TClass, string> propertyGetter, Action<TClass, string> propertySetter)
      : base(name, optional, propertyGetter, propertySetter, 0)
    {
      _optional = optional;
    }

    /// <summary>
    /// A mandatory country makes the row required; a postcode longer than maximumLength (when
    /// above zero) is cut to that length in the item.
    /// </summary>
    internal void UpdateForCountry(TClass item, bool mandatory, int maximumLength)
    {
      Optional = _optional && !mandatory;
      MaxLength = maximumLength;
      string postcode = PropertyGetter(item);
      if (maximumLength > 0 && postcode != null && postcode.Length > maximumLength)
        PropertySetter(item, postcode.Substring(0, maximumLength));
    }
  }

} /* ... .Common.Selection namespace ... */
