namespace Lib.Common.OptionsTool
{
  /// <summary>
  /// Defines the contract used by the LHS decending buttons.
  /// </summary>
  public interface ILHSButtonItem
  {
    /// <summary>
    /// The text to show on the buttons.
    /// </summary>
    string Text { get; }

    /// <summary>
    /// The various buttons to show.
    /// </summary>
    string[] ButtonText { get; }
  }

} /* ... .Common.OptionsTool ... */
