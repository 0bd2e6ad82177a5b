using System;
using System.Linq;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A county row whose options are the counties of the country the bound country row reports;
  /// it has none until then.
  /// </summary>
  public class CountySelectionSchemaItem<TClass> : StringOptionSelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    public CountySelectionSchemaItem(string name, bool optional, Func<TClass, string> propertyGetter, Action<TClass, string> propertySetter)
      : base(name, optional, propertyGetter, propertySetter, new string[0])
    {
    }

    /// <summary>
    /// A county that is not among the new options is cleared in the item.
    /// </summary>
    internal void UpdateForCountry(TClass item, string[] counties)
    {
      Options = counties;
      if (!counties.Contains(PropertyGetter(item)))
        PropertySetter(item, "");
    }
  }

} /* ... .Common.Selection namespace ... */
