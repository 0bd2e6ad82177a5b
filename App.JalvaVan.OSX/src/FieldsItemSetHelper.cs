/*
 * Builds view-model fields for the macOS UI from set items and summary items, and keeps each field
 * bound to its source item. CreateField picks a per-type builder from the item's concrete type.
 * Each builder copies the item's label, value, format and document path into a new field, stores
 * the item in Tag, and subscribes to PropertyChanged so edits made in the field are written back
 * to the item. Option items are edited through a popup list opened by the field's Selector or by
 * ShowEditorPopup. A choice there clears every selection in the option tree, marks the chosen
 * option and recomputes the field's description.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lib.OSX;
using App.JalvaVan.Common.Externals;
using MonoMac.AppKit;
using MonoMac.Foundation;


namespace App.JalvaVan.OSX
{
	public static class FieldsItemSetHelper
	{
		#region Create fields
		
		/// <summary>
		/// Summary items become checkbox fields. A null sequence gives null, not an empty array.
		/// With includeHeader the array starts with a header field whose title is empty, so three
		/// items yield four fields.
		/// </summary>
		public static ViewModelField[] CreateFields(IEnumerable<SummaryItem> items, bool includeHeader = true)
		{
			if (items == null)
			{
				return null;
			}
			var fields = new List<ViewModelField>();
			if (includeHeader)
			{
				fields.Add(new HeaderField { Title = string.Empty });
			}
			foreach (var summaryItem in items)
			{
				var field = CreateFieldForSummaryItem(summaryItem);
				if (field != null)
				{
					fields.Add(field);
				}
			}
			return fields.ToArray();
		}

		/// <summary>
		/// Unlike the other overloads, set is not checked for null. The result always starts with a
		/// header titled from the set, and items of unsupported types are dropped because
		/// CreateField returns null for them.
		/// </summary>
		public static ViewModelField[] CreateFields(Set set)
		{
			var fields = new List<ViewModelField>();
			fields.Add(new HeaderField { Title = set.Title });
			foreach (var item in set.Items)
			{
				var field = CreateField(item);
				if (field != null)
				{
					fields.Add(field);
				}
			}
			return fields.ToArray();
		}

		/// <summary>
		/// Same as the Set overload but with no header; a null sequence gives null.
		/// </summary>
		public static ViewModelField[] CreateFields(IEnumerable<SetItem> items)
		{
			if (items == null)
			{
				return null;
			}
			var fields = new List<ViewModelField>();
			foreach (var item in items)
			{
				var field = CreateField(item);
				if (field != null)
				{
					fields.Add(field);
				}
			}
			return fields.ToArray();
		}

		/// <summary>
		/// The type checks run in this order and the first match wins. A null item or an
		/// unrecognised subtype fails every `as` cast and yields null.
		/// </summary>
		public static ViewModelField CreateField(SetItem item)
		{
			var numberItem = item as NumberSetItem;
			if (numberItem != null)
			{
				return CreateFieldForNumberItem(numberItem);
			}
			var optionItem = item as OptionSetItem;
			if (optionItem != null)
			{
				return CreateFieldForOptionItem(optionItem);
			}
			var booleanItem = item as BooleanSetItem;
			if (booleanItem != null)
			{
				return CreateFieldForBooleanItem(booleanItem);
			}
			var dateItem = item as DateSetItem;
			if (dateItem != null)
			{
				return CreateFieldForDateItem(dateItem);
			}
			var textItem = item as TextSetItem;
			if (textItem != null)
			{
				// Text items become entry fields.
				return CreateFieldForTextItem(textItem);
			}

			return null;
		}

		/// <summary>
		/// Returns a task for the popup. With no window, or when the item maps to neither a numeric
		/// nor an option field, the task is already completed with a null result.
		/// </summary>
		public static Task ShowEditorPopup(NSWindow window, SetItem item, bool canCancel = true)
		{
			var tcs = new TaskCompletionSource<object>();
			if (window == null)
			{
				tcs.TrySetResult(null);
				return tcs.Task;
			}
			
			var field = CreateField(item);
			if (field is NumericField)
			{
				var popup = new NumericSelectionPopupController()
				{
					Title = field.Title,
					SelectionDescription = item.Description,
				};
				return popup.ShowAsync(window, (NumericField)field);
			}
			else if (field is OptionField)
			{
                // The option path shows the item's description in the popup, and applies canCancel
                // through the setup callback after the popup is built.
                return ShowOptionFieldEditorPopupAsync(window, (OptionField)field, true, delegate(PopupListSelectorViewController popup)
                {
					popup.CanCancel = canCancel;
				});
			}

			tcs.TrySetResult(null);
			return tcs.Task;
		}

		#endregion

		#region Create specific fields

		/// <summary>
		/// BooleanEnable is true only for the Edit format, while Format still carries the Display
		/// and Export mappings.
		/// </summary>
		private static ViewModelField CreateFieldForBooleanItem(BooleanSetItem booleanItem)
		{
			var field = new BooleanField
			{
				Tag = booleanItem,

				Title = booleanItem.Label,
				On = booleanItem.Selected,
				Document = booleanItem.RelatedDocumentPath,
				BooleanEnable = (booleanItem.Format == SetItem.SetItemFormat.SetItemFormat_Edit),
				Format = ToFieldFormat(booleanItem.Format),
			};
			// Only changes to "On" are copied back to Selected; every other property notification
			// is ignored.
			field.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
				if (e.PropertyName != "On")
				{
					return;
				}
				var bfield = (BooleanField)sender;
				booleanItem.Selected = bfield.On;
			};
			return field;
		}

		private static ViewModelField CreateFieldForDateItem(DateSetItem dateItem)
		{
			var field = new DateField
			{
				Tag = dateItem,

				Title = dateItem.Label,
				DateTime = dateItem.Date,
				Document = dateItem.RelatedDocumentPath,
				Format = ToFieldFormat(dateItem.Format),
			};
			// Only a "DateTime" change writes back, and it stores the field's value into the
			// item's Date.
			field.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
				if (e.PropertyName != "DateTime")
				{
					return;
				}
				var dfield = (DateField)sender;
				dateItem.Date = dfield.DateTime.Value;
			};
			return field;
		}

		private static ViewModelField CreateFieldForTextItem(TextSetItem textItem)
		{
			var field = new EntryField
			{
				Tag = textItem,

				Title = textItem.Label,
				Value = textItem.Text,
				Document = textItem.RelatedDocumentPath,
				Format = ToFieldFormat(textItem.Format),
			};
			field.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
				if (e.PropertyName != "Value")
				{
					return;
				}
				var efield = (EntryField)sender;
				textItem.Text = efield.Value;
			};
			return field;
		}

		/// <summary>
		/// The switch is hidden when the item is not selectable. It is enabled only for the Edit
		/// format.
		/// </summary>
		private static ViewModelField CreateFieldForNumberItem(NumberSetItem numberItem)
		{
			var field = new NumericField
			{
				Tag = numberItem,

				Document = numberItem.RelatedDocumentPath,
				Title = numberItem.Label,
				MinimumValue = numberItem.MinimumValue,
				MaximumValue = numberItem.MaximumValue,
				Value = numberItem.Value,
				On = numberItem.Selected,
				BooleanHidden = !numberItem.Selectable,
				Format = ToFieldFormat(numberItem.Format),
				BooleanEnable = (numberItem.Format == SetItem.SetItemFormat.SetItemFormat_Edit),
			};
			// A "Value" change is copied straight to the item. Other property names fall through
			// the switch untouched.
			field.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
				var nfield = (NumericField)sender;
				switch (e.PropertyName)
				{
					case "Value":
						numberItem.Value = nfield.Value;
						break;
					// Selected follows the switch only for selectable items. The clamp below runs
					// whenever the item ends up selected, including a non-selectable item that was
					// already selected. Example: Min 1, Max 5, Value 8 gives Math.Min(8, 5) = 5,
					// then Math.Max(1, 5) = 5.
					case "On":
						if (numberItem.Selectable)
						{
							numberItem.Selected = nfield.On;
						}
                        if (numberItem.Selected)
                        {
							// Force re-assigning so that we force clamping when value is updated
							numberItem.Value = Math.Max(numberItem.MinimumValue , Math.Min(numberItem.Value, numberItem.MaximumValue));
						}
						break;
				}
			};
			return field;
		}

		/// <summary>
		/// Checkable comes from the item's Enabled flag. Only "IsChecked" changes are written back
		/// to Selected.
		/// </summary>
		private static ViewModelField CreateFieldForSummaryItem(SummaryItem summaryItem)
		{
			var field = new CheckboxField
			{
				Title = summaryItem.Label,
				Checkable = summaryItem.Enabled,
				IsChecked = summaryItem.Selected,
				Tag = summaryItem,
				IsBottomLineHidden = true,
			};
			field.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
				var cfield = (CheckboxField)sender;
				if (e.PropertyName == "IsChecked")
				{
					summaryItem.Selected = cfield.IsChecked;
				}
			};
			return field;
		}

		/// <summary>
		/// OptionDescription starts as the path of the currently selected option. Selector wires
		/// the field to OptionFieldSelectorFunc, which opens the popup.
		/// </summary>
		private static ViewModelField CreateFieldForOptionItem(OptionSetItem optionItem)
		{
			var field = new OptionField
			{
				Tag = optionItem,

				Title = optionItem.Label,
				OptionDescription = GetSelectedOptionLabel(optionItem.Options),
				BooleanHidden = !optionItem.Selectable,
				On = optionItem.Selected,
				Document = optionItem.RelatedDocumentPath,
				Selector = OptionFieldSelectorFunc,
				Format = ToFieldFormat(optionItem.Format),
				BooleanEnable = (optionItem.Format == SetItem.SetItemFormat.SetItemFormat_Edit),
			};
			field.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
				// For non-selectable items the switch state is never copied back.
				if (e.PropertyName != "On" || !optionItem.Selectable)
				{
					return;
				}
				var bfield = (BooleanField)sender;
				optionItem.Selected = bfield.On;
			};
			return field;
        }
        
        /// <summary>
        /// Does nothing when the sender is not an NSView or its view has no window. Being async
        /// void, callers cannot await it or observe its completion.
        /// </summary>
        private static async void OptionFieldSelectorFunc(object sender, OptionField field)
		{
            var view = sender as NSView;
            if (view == null ||
				view.Window == null)
			{
				return;
			}
			await ShowOptionFieldEditorPopupAsync(view.Window, field);
        }

		/// <summary>
		/// field.Tag must hold an OptionSetItem, or the cast throws.
		/// </summary>
		private static async Task ShowOptionFieldEditorPopupAsync(NSWindow window, OptionField field, bool showDescription = false, Action<PopupListSelectorViewController> setup = null)
		{
			var optionItem = (OptionSetItem)field.Tag;
			var items = GetPopupListItems(optionItem);

			var popup = new PopupListSelectorViewController
			{
				Title = field.Title,
				Items = items
			};
			if (showDescription)
			{
				popup.SelectionDescription = ((SetItem)field.Tag).Description;
			}
			if (setup != null)
			{
				// Setup runs after Title, Items and the description are set, so it can adjust any
				// of them before the popup is shown.
				setup(popup);
			}
			var item = await popup.ShowAsync(window);
			// A null result leaves the options and the description unchanged.
			if (item != null)
			{
				// The whole tree is cleared first, so after a choice exactly one option at any
				// nesting level stays selected.
				DeselectedItems(optionItem.Options);

				var option = (OptionSetItemOption)item.Tag;
				option.Selected = true;
				// Recomputed from the tree rather than taken from the chosen item, so a nested
				// choice shows its full path.
				field.OptionDescription = GetSelectedOptionLabel(((OptionSetItem)field.Tag).Options);
			}
		}

		#endregion

		#region Utils

		/// <summary>
		/// Returns null when the item has no options; otherwise the top-level options map
		/// one-to-one to popup items.
		/// </summary>
		private static PopupListItem[] GetPopupListItems(OptionSetItem option)
		{
			if (option.Options == null)
			{
				return null;
			}

			return GetPopupListItems(option.Options);
		}

		/// <summary>
		/// Recurses into each option's Items, so the popup mirrors the option tree. A null child
		/// array becomes null Items. Each popup item keeps its option in Tag for the write-back
		/// after selection.
		/// </summary>
		private static PopupListItem[] GetPopupListItems(OptionSetItemOption[] options)
		{
			if (options == null)
			{
				return null;
			}

			var items = new List<PopupListItem>(options.Length);
			foreach (var option in options)
			{
				var item = new PopupListItem
				{
					Text = option.Title,

					Items = GetPopupListItems(option.Items),
					IsSelected = option.Selected,
					Tag = option,
				};
				items.Add(item);
			}
			return items.ToArray();
		}

		/// <summary>
		/// Depth-first: children are cleared before their parent, and a null subtree is skipped.
		/// </summary>
		private static void DeselectedItems(IEnumerable<OptionSetItemOption> options)
		{
			if (options == null)
			{
				return;
			}
			foreach (var option in options)
			{
				DeselectedItems(option.Items);
				option.Selected = false;
			}
		}

		/// <summary>
		/// Searches depth-first and returns at the first hit. A selected option returns its own
		/// title even if a child is selected too. Otherwise a selected descendant is prefixed with
		/// each ancestor's title: parent "A" with selected child "B" gives "A - B". When nothing is
		/// selected the result is an empty string.
		/// </summary>
		private static string GetSelectedOptionLabel(IEnumerable<OptionSetItemOption> options)
		{
			if (options == null)
			{
				return string.Empty;
			}
			foreach (var option in options)
			{
				if (option.Selected)
				{
					return option.Title;
				}
				var label = GetSelectedOptionLabel(option.Items);
				if (!string.IsNullOrEmpty(label))
				{
					return option.Title + " - " + label;
				}
			}
			return string.Empty;
		}

		#endregion

		#region ViewModelField Helpers

		/// <summary>
		/// Edit maps to Enabled, Display to Disabled and Export to LabelOnly. Any other value also
		/// falls back to Enabled.
		/// </summary>
		private static ViewModelField.FieldFormat ToFieldFormat(SetItem.SetItemFormat format)
		{
			switch (format)
			{
				case SetItem.SetItemFormat.SetItemFormat_Edit:
					return ViewModelField.FieldFormat.Enabled;
				case SetItem.SetItemFormat.SetItemFormat_Display:
					return ViewModelField.FieldFormat.Disabled;
				case SetItem.SetItemFormat.SetItemFormat_Export:
					return ViewModelField.FieldFormat.LabelOnly;
				default:
					break;
			}
			return ViewModelField.FieldFormat.Enabled;
		}

		#endregion
	}
}
