/*
 * Turns options-tool menu items into arrays of cell fields for a form. BuildFields dispatches on
 * the page's runtime type: row pages map each group to an optional header plus one field per row,
 * button pages to a label and buttons, and multi-button pages to two-column button fields. Each
 * editable field's callback writes the user's change straight back into the row object it came
 * from, so the menu model holds the edited values. DebugOptions prints the menu hierarchy, and
 * GenerateOptionalExtraFields builds switch fields from boolean rows.
 */
using System;
using Lib.Common.OptionsTool;
using MonoMac.AppKit;
using Lib.Common.OptionsTool.Items;
using System.Collections.Generic;

namespace Lib.OSX
{
	/// <summary>
	/// Fields factory.
	/// </summary>
	public static class FieldsFactory
	{
		public static BaseCellField[] BuildFields(LHSMenuItem otPage, string currencySymbol, string wordPickerURL, NSColor tintColor, Action actionReloadOptions)
		{
			// Checks run in this order and the first match wins; any other page type gives null
			// rather than an empty array.
			if (otPage is LHSWithRowsMenuItem) {
				return CreateRowsMenuItemPage (otPage, currencySymbol, wordPickerURL, tintColor, actionReloadOptions);
			}
			if (otPage is LHSButtonMenuItem) {
				return CreateButtonMenuItemPage (otPage, tintColor);
			}
			if (otPage is LHSMultipleButtonsMenuItem) {
				return CreateMultipleButtonsMenuPage (otPage, tintColor);
			}
			return null;
		}

		private static BaseCellField[] CreateRowsMenuItemPage (LHSMenuItem otPage, string currencySymbol, string wordPickerURL, NSColor tintColor, Action actionReloadOptions)
		{
			var item = otPage as LHSWithRowsMenuItem;

			var itemFields = new List<BaseCellField>();

			// Field order follows the groups, with a group's header before its rows, so a group
			// with a header and three rows adds four fields.
			foreach (var group in item.Groups) {
				if (group.Titles != null) {
					var isValid = false;
					// A header is added only when at least one title is non-empty; null titles or
					// all-empty titles add none.
					foreach (var title in group.Titles) {
						if(!string.IsNullOrEmpty(title)) {
							isValid = true;
							break;
						}
					}
					if (isValid) {
						var tableHeaderCellField = new TableHeaderCellField () {
							Titles = group.Titles,
							TintColor = tintColor
						};
						itemFields.Add (tableHeaderCellField);
					}
				}
				if (group.Rows != null) {
					foreach (var row in group.Rows) {
						// Every row yields exactly one field, falling back to an empty label for
						// row types that no branch matches.
						var baseCellField = CreateCellFieldFromRow(row, currencySymbol, wordPickerURL, tintColor, actionReloadOptions);
						itemFields.Add(baseCellField);
					}
				}
			}

			return itemFields.ToArray();
		}

		private static BaseCellField[] CreateButtonMenuItemPage (LHSMenuItem otPage, NSColor tintColor)
		{
			var item = otPage as LHSButtonMenuItem;

			var itemFields = new List<BaseCellField>();

			// The label is added when the page's Title is set, but it shows the item's Text.
			if(otPage.Title!=null)
			{
				var labelCellField = new LabelCellField()
				{
					Title = item.Text,					
					Alignment = NSTextAlignment.Center
				};
				itemFields.Add (labelCellField);
			}

			if (item.ButtonText != null) {
				// ButtonClickAction is indexed in step with ButtonText, so it must hold at least
				// as many entries.
				for (int i = 0; i<item.ButtonText.Length; ++i) {
					var buttonText = item.ButtonText [i];
					// The local copy made on each iteration gives each button its own action,
					// fixed when the page is built.
					var buttonClickAction = item.ButtonClickAction [i];

					var buttonCellField = new ButtonCellField () {
						Title = buttonText,
						TintColor = tintColor,
						ActionClicked = () => {
							if (buttonClickAction != null) {
								buttonClickAction();
							}
						}
					};
					itemFields.Add (buttonCellField);
				}
			}
			return itemFields.ToArray ();
		}

		private static BaseCellField[] CreateMultipleButtonsMenuPage (LHSMenuItem otPage, NSColor tintColor)
		{
			var item = otPage as LHSMultipleButtonsMenuItem;

			var itemFields = new List<BaseCellField>();

			// Nothing is built when the page has no Title.
			if (otPage.Title != null) {
				foreach (var itemField in item.Items) {
					var buttonCellField = new LayoutButton2ColCellField () {
						Title = itemField.Title,
						Description = itemField.Description,
						ButtonTitle = itemField.ButtonTitle,
						TintColor = tintColor,
						ActionClicked = () => {
							// The item's ButtonClickAction is read at click time, so a later
							// change to it is picked up.
							if (itemField.ButtonClickAction != null) {
								itemField.ButtonClickAction();
							}
						}
					};
					itemFields.Add (buttonCellField);
				}
			}
			return itemFields.ToArray();
		}

		private static BaseCellField CreateCellFieldFromRow(LabelRow labelRow, string currencySymbol, string wordPickerURL, NSColor tintColor, Action actionReloadOptions)
		{
			#region Verify Types

			// Types are tested in order and the first match decides; the generic arguments must
			// match, so a GenericLabelRow<double, double> skips this branch.
			if (labelRow is GenericLabelRow<double, string>) {
				var doubleRow = labelRow as GenericLabelRow<double, string>;

				var doubleCellField = new EditNumberCellField()
				{
					Title = doubleRow.Label,
					Value = doubleRow.Value,
					SuffixSymbol = doubleRow.Value2,
					Enabled = doubleRow.Enabled,
					TintColor = tintColor,

					Hint = doubleRow.Hint,
					ActionValueChanged = (double v) =>
					{
						// Each callback writes the edited value back into the row it came from.
						doubleRow.Value = v;
					},
				};

				return doubleCellField;
			
			
			} else if (labelRow is GenericLabelRow<bool, string, string>) {
				var booleanRow = labelRow as GenericLabelRow<bool, string, string>;

				var toogleCellField = new ToogleBooleanCellField()
				{
					Title = booleanRow.Label,
					LeftLabel = booleanRow.Value2,
					RightLabel = booleanRow.Value3,
					Value = booleanRow.Value,
					Enabled = booleanRow.Enabled,						
					TintColor = tintColor,

					Hint = booleanRow.Hint,
					ActionValueChanged = (bool h) =>
					{
						booleanRow.Value = h;
					},
				};

				return toogleCellField;
			
			} else if (labelRow is GenericLabelRow<string>) {
				var stringRow = labelRow as GenericLabelRow<string>;

				var stringCellField = new EditStringCellField ()
				{
					Title = stringRow.Label,
					Value = stringRow.Value,
					Enabled = stringRow.Enabled,					
					BottomLineVisible = true,
					TintColor = tintColor,

					Hint = stringRow.Hint,
					ActionValueChanged = (string obj) => {
						stringRow.Value = obj;
					},
				};

				return stringCellField;


			} else if (labelRow is GenericLabelRow<DateTime>) {
				var dateRow = labelRow as GenericLabelRow<DateTime>;

				var dateCellField = new DatePickerCellField ()
				{
					Title = dateRow.Label,
					Value = dateRow.Value,
					Enabled = dateRow.Enabled,
					TintColor = tintColor,

					Hint = dateRow.Hint,
					ActionValueChanged = (DateTime obj) => {
						dateRow.Value = obj;
					},
				};

				return dateCellField;



			} else if (labelRow is SelectRow) {
				var selectRow = labelRow as SelectRow;

				var options = new string[selectRow.Options.Length];
				var selectedIndex = 0;
				// The last option marked Selected wins, and 0 is used when none is; for options A,
				// B (selected), C (selected) the index is 2.
				for (var i = 0; i < selectRow.Options.Length; i++) {
					options [i] = selectRow.Options [i].Value;
					selectedIndex = selectRow.Options[i].Selected ? i : selectedIndex;
				}

				var comboCellField = new ComboboxCellField ()
				{
					Title = selectRow.Label,
					Options = options,
					SelectedIndex = selectedIndex,
					Enabled = selectRow.Enabled,
					TintColor = tintColor,

					Hint = selectRow.Hint,
					SelectedIndexChanged = (index) => {
						// Marks the chosen option among the row's options, then runs the caller's
						// reload action when one is given.
						SelectRowOption.SetSelectedOption(selectRow.Options, selectRow.Options[index]);
						if (actionReloadOptions != null) {
							actionReloadOptions();
						}
					},
				};

				return comboCellField;
			} else if (labelRow is GenericLabelRow<double, double> && labelRow.AssociatedDocumentID.HasValue == true) {
				var doubleRow = labelRow as GenericLabelRow<double, double>;
				var doubleCellField = new EditPriceCellField()
				{
					Title = labelRow.Label,
					Percentages = doubleRow.Value,
					MinimumCharges = doubleRow.Value2,
					AssociatedDocumentID = doubleRow.AssociatedDocumentID,
					Enabled = doubleRow.Enabled,
					TintColor = tintColor,

					Hint = doubleRow.Hint,

					WordPickerURL = wordPickerURL,
					ActionAssociatedDocumentIDChanged = (obj) => {
						doubleRow.AssociatedDocumentID = obj;
					},

					ActionPercentagesChanged = (double v) =>
					{
						doubleRow.Value = v;
					},
					ActionMinimumChargesChanged = (double h) =>
					{
						doubleRow.Value2 = h;
					}
				};

				return doubleCellField;
				} else if (labelRow.AssociatedDocumentID.HasValue == true) {
				// Document
				var documentCellField = new EditDocumentTemplateCellField ()
				{
					Title = labelRow.Label,
					WordPickerURL = wordPickerURL,
					BottomLineVisible = true,
					AssociatedDocumentID = labelRow.AssociatedDocumentID,
					Enabled = labelRow.Enabled,
					TintColor = tintColor,

					ActionAssociatedDocumentIDChanged = (obj) => {
						// Any other row with a document ID becomes a document template field, and
						// ID changes are written back to that row.
						labelRow.AssociatedDocumentID = obj;
					},
				};

				return documentCellField;
			}
			#endregion
			// Rows that match no branch, including those without a document ID, show as an empty
			// label.
			var field = new LabelCellField()
			{
				Title = string.Empty
			};

			return field;
		}

		public static void DebugOptions(LHSGroup[] groups)
		{
			// The output lists each group's title and item count (0 when Items is null), then each
			// item's title and its type name with the Lib.Common.OptionsTool. prefix removed, and,
			// for row items, their group titles and row labels.
			DebugUtils.DebugConsole(() =>
				{
					foreach (var group in groups) {
						DebugUtils.WriteLine ("++ {0}: {1} ++", group.Title, group.Items != null ? group.Items.Length : 0);

						if (group.Items != null) {
							foreach (var menuItem in group.Items) {
								DebugUtils.WriteLine (string.Empty);
								DebugUtils.WriteLine ("\t{0}: {1}", menuItem.Title, menuItem.GetType ().ToString ().Replace ("Lib.Common.OptionsTool.", string.Empty));

								if (menuItem is LHSWithRowsMenuItem) {
									var rowItem = menuItem as LHSWithRowsMenuItem;

									foreach (var rowGroup in rowItem.Groups) {
										if (rowGroup.Titles != null) {
											foreach (var rowGroupTitle in rowGroup.Titles) {
												DebugUtils.WriteLine ("\t ++ {0}", rowGroupTitle);
											}
										}

										if (rowGroup.Rows != null) {
											foreach (var row in rowGroup.Rows) {
												DebugUtils.WriteLine ("\t\t{0}", row.Label);
											}
										}
									}
								}
							}
						}
					}
				});
		}

		/// <summary>
		/// Generates the optional extra fields. OLD METHOD. USE BuildFields(...)
		/// </summary>
		/// <returns>The optional extra fields.</returns>
		/// <param name="extraItems">Extra items.</param>
		/// <param name="tintColor">Tint color.</param>
		public static BaseCellField[] GenerateOptionalExtraFields(LHSMenuGroup[] extraItems, NSColor tintColor)
		{
			var extraFields = new List<BaseCellField> ();
			// Each group gives a centred, disabled label with its first title, or an empty one
			// when Titles is null, followed by its switch fields; when Titles is present it must
			// hold at least one entry, and Rows must not be null.
			for (var j = 0; j < extraItems.Length; ++j) {
				var menuItem = extraItems [j];
				var menuTitle = (menuItem.Titles != null ? menuItem.Titles [0] : string.Empty);
				var labelField = new LabelCellField () {
					Title = menuTitle,
					Enabled = false,
					Alignment = NSTextAlignment.Center,
					TintColor = tintColor
				};
				extraFields.Add (labelField);

				var rows = menuItem.Rows;

				for (var i = 0; i < rows.Length; ++i) {
					// Only rows that are GenericLabelRow<bool> become switches; any other row is
					// skipped.
					var row = rows [i] as GenericLabelRow<bool>;
					if (row != null) {
						var field = new BooleanCellField () {
							Title = row.Label,
							Value = row.Value,
							Enabled = row.Enabled,
							ActionValueChanged = (bool obj) => {
								// The row is declared inside the loop, so each switch writes to
								// its own row.
								row.Value = obj;
								DebugUtils.WriteLine ("___ Updated: {0} - {1}", row.Value, row.Label);
							},
							TintColor = tintColor
						};
						extraFields.Add (field);
					}
				}
			}
			return extraFields.ToArray ();
		}
	}
}
