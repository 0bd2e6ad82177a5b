using System;

namespace Lib.Common.Selection
{
  /// <summary>
  /// An item of a selection list and the functions that give its name, details, tick, whether it
  /// can be selected, its group and its accepted text. Optional providers stay null.
  /// </summary>
  public class SelectionItem<TClass>
    where TClass : class, new()
  {
    public TClass Item { get; private set; }
    public Func<TClass, string> NameProvider { get; private set; }
    public Func<TClass, string> DetailsProvider { get; private set; }
    public Func<TClass, bool> TickProvider { get; private set; }
    public Func<TClass, bool> SelectableProvider { get; private set; }
    public Func<TClass, string> GroupProvider { get; private set; }
    public Func<TClass, string> AcceptedProvider { get; private set; }

    public SelectionItem(TClass item, Func<TClass, string> nameProvider, Func<TClass, string> detailsProvider,
      Func<TClass, bool> tickProvider = null, Func<TClass, bool> selectableProvider = null,
      Func<TClass, string> groupProvider = null, Func<TClass, string> acceptedProvider = null)
    {
      Item = item;
      NameProvider = nameProvider;
      DetailsProvider = detailsProvider;
      TickProvider = tickProvider;
      SelectableProvider = selectableProvider;
      GroupProvider = groupProvider;
      AcceptedProvider = acceptedProvider;
    }
  }

} /* ... .Common.Selection namespace ... */
