using System.Linq;

namespace Lib.Common.Selection
{
  /// <summary>
  /// Defines the contract used to call-back and do various client/customer list item 
  /// related functionality.
  /// </summary>
  public interface ISelectionHandler<TClass>
    where TClass : class, new()
  {
    /// <summary>
    /// A new item has been added to the list.
    /// </summary>
    /// <param name="item">The item added.</param>
    void ItemAdded(TClass item);

    /// <summary>
    /// An item has been eddited in the list.
    /// </summary>
    /// <param name="item">The item edited.</param>
    void ItemEdited(TClass item);

    /// <summary>
    /// An item has been deleted from the list.
    /// </summary>
    /// <param name="item">The item deleted.</param>
    void ItemDeleted(TClass item);

    /// <summary>
    /// An item has been selected.
    /// </summary>
    /// <param name="item">The item selected.</param>
    void ItemSelected(TClass item);

    /// <summary>
    /// The setting for the show-all has been toggled.
    /// </summary>
    /// <param name="value">The new value assigned.</param>
    void SetShowAllValue(bool value);

    /// <summary>
    /// User has cancelled the list.
    /// </summary>
    /// <param name="option">The option selected by the user.</param>
    void SelectionCancelled(string option);
  }

} /* ... .Common.Selection namespace ... */
