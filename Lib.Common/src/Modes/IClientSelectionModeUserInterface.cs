using Lib.Common.Pages;
using Lib.Common.Selection;
using System;
using System.Collections.Generic;

namespace Lib.Common.Modes
{
  /// <summary>
  /// Defines the contract used to talk to the client-selection mode of operation of the application.
  /// </summary>
  public interface IClientSelectionModeUserInterface :
    IModeUserInterface
  {
    /// <summary>
    /// Begin using the client-selection user interface.
    /// </summary>
    /// <param name="getItems">The item factory to return the list of available clients.</param>
    /// <param name="itemFactory">Returns a new item factory used when adding new items to the list.</param>
    /// <param name="addEditSchema">The schema to use when adding or editting clients.</param>
    /// <param name="showAll">Indicates whether or not the show-all is showing initially.</param>
    /// <param name="showOptions">Indicates whether or not the options button is showing initially.</param>
    /// <param name="showDashboard">Indicates whether or not the dasboard button is showing initially.</param>
    /// <param name="selectClientMessage">The message to show on the left hand side of the screen to the user. Optional argument, define null to use default.</param>
    void Begin(Func<IList<SelectionItem<ClientPage>>> getItems, IList<SelectionSchemaItem<ClientPage>> addEditSchema,
      Func<SelectionItem<ClientPage>> itemFactory, bool showAll, bool showOptions, bool showDashboard, string selectClientMessage);
  }

  /// <summary>
  /// Defines the contract used by the the supplied controller when it transitions modes.
  /// </summary>
  public interface IClientSelectionModeController :
    IModeController
  {
    /// <summary>
    /// A client page has been added to the list of items.
    /// </summary>
    /// <param name="item">The item added.</param>
    void ItemAdded(ClientPage item);

    /// <summary>
    /// A client page has been edited.
    /// </summary>
    /// <param name="item">The item edited.</param>
    void ItemEdited(ClientPage item);

    /// <summary>
    /// A client page has been deleted.
    /// </summary>
    /// <param name="item">The item deleted.</param>
    void ItemDeleted(ClientPage item);

    /// <summary>
    /// A client page has been selected.
    /// </summary>
    /// <param name="item">The item selected.</param>
    void ItemSelected(ClientPage item);

    /// <summary>
    /// Show-all settings has changed.
    /// </summary>
    /// <param name="value">The new value to use.</param>
    void SetShowAllValue(bool value);

    /// <summary>
    /// The show-options button has been pressed.
    /// </summary>
    void ShowOptions();

    /// <summary>
    /// The dashboard button has been activated.
    /// </summary>
    void ShowDashboard();

    /// <summary>
    /// The synchronise button has been pressed.
    /// </summary>
    void Synchronise();

    /// <summary>
    /// The logout button has been pressed.
    /// </summary>
    void Logout();
  }

} /* ... .Common.Modes ... */
