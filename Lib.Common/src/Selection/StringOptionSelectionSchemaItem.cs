using System;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A row whose text is picked from a list of options.
  /// </summary>
  public class StringOptionSelectionSchemaItem<TClass> : SelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    public Func<TClass, string> PropertyGetter { get; private set; }
    public Action<TClass, string> PropertySetter { get; private set; }
    /// <summary>
    /// The options array is held as passed, not copied, so later changes to it show here.
    /// Subclasses may replace it.
    /// </summary>
    public string[] Options { get; protected set; }

    public StringOptionSelectionSchemaItem(string name, bool optional, Func<TClass, string> propertyGetter, Action<TClass, string> propertySetter, string[] options)
      : base(name, optional)
    {
      PropertyGetter = propertyGetter;
      PropertySetter = propertySetter;
      Options = options;
    }
  }

} /* ... .Common.Selection namespace ... */
