using Lib.Common.Pages;
using Lib.Common.Selection;
using System;
using System.Collections.Generic;

namespace Lib.Common.Modes
{
  /// <summary>
  /// Defines the contract used to talk to the quote-selection mode of operation of the application.
  /// </summary>
  public interface IQuoteSelectionModeUserInterface :
    IModeUserInterface
  {
    /// <summary>
    /// Begin using the quote-selection user interface.
    /// </summary>
    /// <param name="title">The title to show.</param>
    /// <param name="showDashboard">Indicates whether or not the show-dashboard button is visible.</param>
    /// <param name="items">The items to show for selection.</param>
    void Begin(string title, bool showDashboard, Func<IList<SelectionItem<QuotePage>>> items);
  }

  /// <summary>
  /// Defines the contract used by the the supplied controller when it transitions modes.
  /// </summary>
  public interface IQuoteSelectionModeController :
    IModeController
  {
    /// <summary>
    /// A quote page has been deleted.
    /// </summary>
    /// <param name="item">The item deleted.</param>
    void ItemDeleted(QuotePage item);

    /// <summary>
    /// A quote page has been selected.
    /// </summary>
    /// <param name="item">The item selected.</param>
    void ItemSelected(QuotePage item);

    /// <summary>
    /// A quote page needs duplicating.
    /// </summary>
    /// <param name="item">The item to duplicate.</param>
    void ItemDuplication(QuotePage item);

    /// <summary>
    /// The dashboard button has been activated.
    /// </summary>
    void ShowDashboard();

    /// <summary>
    /// The show-clients button has been pressed.
    /// </summary>
    void ShowClients();
  }

} /* ... .Common.Modes ... */
