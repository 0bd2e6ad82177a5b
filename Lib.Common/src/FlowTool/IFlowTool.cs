namespace Lib.Common.FlowTool
{
  /// <summary>
  /// Defines the contract provided by the flow-tool control.
  /// </summary>
  public interface IFlowTool
  {
    /// <summary>
    /// Asynchronously begin using the control.
    /// </summary>
    /// <param name="leftButtons">The various buttons to put at the top left of the control.</param>
    /// <param name="title">The title to show against the control.</param>
    /// <param name="rightButtons">The various buttons to put at the top right of the control.</param>
    /// <param name="sections">The available segments & groups to show to the user.</param>
    /// <param name="menuItems">The various menu items to put at the top of the control.</param>
    /// <param name="leftTileStack">The available tiles to show at the left.</param>
    /// <param name="rightTileStack">The available tiles to show at the right.</param>
    /// <param name="handler">The call-back used to tell the implemntor about user interface events.</param>
    void Begin(IFlowToolButton[] leftButtons, string title, IFlowToolButton[] rightButtons,
      IFlowToolSection[] sections, IFlowToolMenuItem[] menuItems, IFlowToolTile[] leftTileStack, IFlowToolTile[] rightTileStack, IFlowToolHandler handler);

    /// <summary>
    /// Update the available menu items.
    /// </summary>
    /// <param name="menuItems">The new menu items to use.</param>
    void UpdateMenuItems(IFlowToolMenuItem[] menuItems);

    /// <summary>
    /// Update the left tile stack.
    /// </summary>
    /// <param name="leftTileStack">The new tiles to show.</param>
    void UpdateLeftTileStack(IFlowToolTile[] leftTileStack);

    /// <summary>
    /// Update the right tile stack.
    /// </summary>
    /// <param name="rightTileStack">The new tiles to show.</param>
    void UpdateRighttileStack(IFlowToolTile[] rightTileStack);
  }

  /// <summary>
  /// The handler used to call-back and tell the control about events.
  /// </summary>
  public interface IFlowToolHandler
  {
    /// <summary>
    /// A left or right button has been pressed.
    /// </summary>
    /// <param name="button">The button in use.</param>
    void ButtonSelection(IFlowToolButton button);

    /// <summary>
    /// A flow-tool row has been activated by the user.
    /// </summary>
    /// <param name="row">The row in question.</param>
    void RowActivity(IFlowToolRow row);

    /// <summary>
    /// A flow-tool row has been selected by the user.
    /// </summary>
    /// <param name="row">The row in question.</param>
    void RowSelected(IFlowToolRow row);

    /// <summary>
    /// A menu item at the top of the screen has been actuated by the user.
    /// </summary>
    /// <param name="item">The menu item being actuated.</param>
    void MenuItemActivity(IFlowToolMenuItem item);

    /// <summary>
    /// A tile has been activated by the user.
    /// </summary>
    /// <param name="tile">The tile in question.</param>
    void TileActivity(IFlowToolTile tile);

    /// <summary>
    /// The selected section has been changed.
    /// </summary>
    /// <param name="section">The new section.</param>
    void SectionChanged(int section);
  }

  /// <summary>
  /// Descriptor representing a button at the left or right of the control.
  /// </summary>
  public interface IFlowToolButton
  {
    /// <summary>
    /// The text to show on the button.
    /// </summary>
    string Text { get; set; }

    /// <summary>
    /// Whether or not the button is visible.
    /// </summary>
    bool Visible { get; set; }
  }

  /// <summary>
  /// Descriptor representing a group in a segment.
  /// </summary>
  public interface IFlowToolGroup
  {
    /// <summary>
    /// The rows in the group.
    /// </summary>
    IFlowToolRow[] Rows { get; set; }

    /// <summary>
    /// The title to show for the group.
    /// </summary>
    string Title { get; set; }

    /// <summary>
    /// The tag value assigned to the group.
    /// </summary>
    object Tag { get; set; }
  }

  /// <summary>
  /// Descriptor representing a flow tool section.
  /// </summary>
  public interface IFlowToolSection
  {
    /// <summary>
    /// The groups to show in the section.
    /// </summary>
    IFlowToolGroup[] Groups { get; set; }

    /// <summary>
    /// The title to show for the section.
    /// </summary>
    string Title { get; set; }

     /// <summary>
     /// Indicates whether or not the section is available to show to the user.
     /// </summary>
    bool Available { get; set; }

    /// <summary>
    /// The tag value assigned to the section.
    /// </summary>
    object Tag { get; set; }
  }

  /// <summary>
  /// Descriptor representing a menu item at the top of the screen.
  /// </summary>
  public interface IFlowToolMenuItem
  {
    /// <summary>
    /// Indicates whether or not the item has been selected.
    /// </summary>
    bool Selected { get; set; }

    /// <summary>
    /// Wheter or not the menu item can be pressed.
    /// </summary>
    bool Enabled { get; set; }

    /// <summary>
    /// The label to show for the menu item.
    /// </summary>
    string Label { get; set; }
  }

  /// <summary>
  /// Identies a row within a group.
  /// </summary>
  public interface IFlowToolRow
  {
    /// <summary>
    /// The label to show at the top left of the row.
    /// </summary>
    string Label { get; set; }

    /// <summary>
    /// The tag value assigned to the row.
    /// </summary>
    object Tag { get; set; }
  }

  /// <summary>
  /// Identifies a row showing a simple label.
  /// </summary>
  public interface ILabelFlowToolRow : IFlowToolRow
  {
    /// <summary>
    /// The value to show at the left of the row.
    /// </summary>
    string Value { get; set; }
  }

  /// <summary>
  /// Providess a row with the ability to show a number captured by a +/- stepper.
  /// </summary>
  public interface INumberFlowToolRow : IFlowToolRow
  {
    /// <summary>
    /// The minimum number the stepper will allow.
    /// </summary>
    int MinimumValue { get; set; }

    /// <summary>
    /// The maximum value the stepper will allow.
    /// </summary>
    int MaximimValue { get; set; }

    /// <summary>
    /// The current value stored in the stepper.
    /// </summary>
    int Value { get; set; }
  }

  /// <summary>
  /// Identifies a row containing a text area.
  /// </summary>
  public interface ITextAreaFlowToolRow : IFlowToolRow
  {
    /// <summary>
    /// The value to show in the text area.
    /// </summary>
    string Value { get; set; }
  }

  /// <summary>
  /// Identifies a row providing a single-line text box.
  /// </summary>
  public interface ITextBoxFlowToolRow : IFlowToolRow
  {
    /// <summary>
    /// The value to show at the text box.
    /// </summary>
    string Value { get; set; }
  }

  /// <summary>
  /// Identifies a simple text tile.
  /// </summary>
  public interface ITextFlowToolTile : IFlowToolTile
  {
    /// <summary>
    /// The value to show in the tile.
    /// </summary>
    string Value { get; set; }

    /// <summary>
    /// Readonly flag, defaults to false.
    /// </summary>
    bool ReadOnly { get; set; }
  }

  /// <summary>
  /// Identifies a special tile that shows a price along-side a currency-symbol, and sales tax suffix text.
  /// </summary>
  public interface IPriceFlowToolTile : IFlowToolTile
  {
    /// <summary>
    /// The currency symbol to use in the tile.
    /// </summary>
    string CurrencySymbol { get; set; }

    /// <summary>
    /// The sales-tax suffix to use.
    /// </summary>
    string SalesTaxSuffix { get; set; }

    /// <summary>
    /// The price to display.
    /// </summary>
    double Price { get; set; }

    /// <summary>
    /// The tag-line to display.
    /// </summary>
    string TagLine { get; set; }

    /// <summary>
    /// Whether or not the tag-line is visible.
    /// </summary>
    bool TagLineVisible { get; set; }
  }

  /// <summary>
  /// Defines various price-modifier modes.
  /// </summary>
  public enum PriceMode
  {
    /// <summary>
    /// Noting applied.
    /// </summary>
    Normal,

    /// <summary>
    /// Its a fixed amount discount.
    /// </summary>
    FixedDiscount,

    /// <summary>
    /// Its a percentage amount discount.
    /// </summary>
    PercentageDiscount,

    /// <summary>
    /// Its a fixed amount addition.
    /// </summary>
    FixedSum,

    /// <summary>
    /// The value entered replaces the price.
    /// </summary>
    FinalFigure,

    None = Normal,
    Discount = PercentageDiscount,
  }

  /// <summary>
  /// Identifies a tile that retains the output of a price-mode seelctor.
  /// </summary>
  public interface IPriceModeFlowToolTile : IFlowToolTile
  {
    /// <summary>
    /// Indicates whether or not a running sum is to be used, set to false use as an override.
    /// </summary>
    bool RunningSum { get; set; }

    /// <summary>
    /// The current price-mode.
    /// </summary>
    PriceMode Mode { get; set; }

    /// <summary>
    /// The schedule price value entered.
    /// </summary>
    double Value { get; set; }
  }

  /// <summary>
  /// Identifies a price-options tile.
  /// </summary>
  public interface IPriceOptionsFlowToolTile : IFlowToolTile
  {
    /// <summary>
    /// True if the pricing is monthly rather than up front.
    /// </summary>
    bool MonthlyNotUpFront { get; set; }
  }

  /// <summary>
  /// A tile containing a series of stepped 'pips' that are selected by the user.
  /// </summary>
  public interface IServiceLevelFlowToolTile : IFlowToolTile
  {
    /// <summary>
    /// How many levels are available.
    /// </summary>
    int Levels { get; }

    /// <summary>
    /// Get and set the status of each pip.
    /// </summary>
    /// <param name="index">The zero-based index of the pip in question.</param>
    /// <returns>True if marked, false otherwise.</returns>
    bool this[int index] { get; set; }
  }

} /* ... .Common.FlowTool namespace ... */
