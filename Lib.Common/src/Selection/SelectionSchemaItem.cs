namespace Lib.Common.Selection
{
  /// <summary>
  /// One named row of the add-edit screen, bound to a property of the item being edited.
  /// </summary>
  public abstract class SelectionSchemaItem<TClass>
    where TClass : class, new()
  {
    public string Name { get; private set; }

    /// <summary>
    /// False when the row must be filled in.
    /// </summary>
    public bool Optional { get; protected set; }

    protected SelectionSchemaItem(string name, bool optional)
    {
      Name = name;
      Optional = optional;
    }
  }

} /* ... .Common.Selection namespace ... */
