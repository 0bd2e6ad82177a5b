using System;
using System.Collections.Generic;
using System.Linq;

namespace Lib.Common.Selection
{
  /// <summary>
  /// The contract used to select items from a scrollable list.
  /// </summary>
  public interface ISelectionTool<TClass>
    where TClass : class, new()
  {
    /// <summary>
    /// Begin using the tool.
    /// </summary>
    /// <param name="title">The title to show.</param>
    /// <param name="getItems">Function that returns the items to show.</param>
    /// <param name="addEditSchema">The schema to use when adding or editting.</param>
    /// <param name="showTicks">Indicates whether or not tick boxes are to be shown against the list items.</param>
    /// <param name="allowDelete">Indicates whether or not the list item delete button is to show.</param>
    /// <param name="addTitle">The title to show at the top of the add-edit screen when adding.</param>
    /// <param name="itemFactory">Returns a new item factory used when adding new items to the list.</param>
    /// <param name="editTitle">The title to show at the top of the add-edit screen when editing.</param>
    /// <param name="showAll">Initial show-all settings.</param>
    /// <param name="handler">The call-back handler.</param>
    /// <param name="rightOptions">User actionable options to show when the list is shown.</param>
    /// <param name="cancelOptions">User actionable options to show when the list is cancelled.</param>
    void Begin(string title, Func<IList<SelectionItem<TClass>>> getItems, IList<SelectionSchemaItem<TClass>> addEditSchema,
      bool showTicks, bool allowDelete, string addTitle, Func<SelectionItem<TClass>> itemFactory, string editTitle, Func<SelectionItem<TClass>, string, bool> searchPredicate, bool showAll,
      ISelectionHandler<TClass> handler, string[] rightOptions, params string[] cancelOptions);
  }

} /* ... .Common.Selection namespace ... */
