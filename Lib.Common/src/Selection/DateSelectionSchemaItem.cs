/*
 * Binds an add-edit row, with the base class's name and optional flag, to a nullable date property
 * of the edited item through a getter and setter fixed at construction.
 */
using System;

namespace Lib.Common.Selection
{
  /// <summary>
  /// A date row; null stands for no date.
  /// </summary>
  public class DateSelectionSchemaItem<TClass> : SelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    public Func<TClass, DateTime?> PropertyGetter { get; private set; }
    public Action<TClass, DateTime?> PropertySetter { get; private set; }

    public DateSelectionSchemaItem(string name, bool optional, Func<TClass, DateTime?> propertyGetter, Action<TClass, DateTime?> propertySetter)
      : base(name, optional)
    {
      // Both delegates are stored as given; their private setters keep them fixed afterwards.
      PropertyGetter = propertyGetter;
      PropertySetter = propertySetter;
    }
  }

} /* ... .Common.Selection namespace ... */
