/*
 * Turns an array of view-model fields into the rows of an AppKit table, one field per row.
 * GetRowCount sizes the table from Fields. GetViewForItem picks a builder by the field's runtime
 * type. Each builder reuses a cell view from the table under its identifier, or creates one, then
 * binds the field to it. GetRowHeight and ShouldSelectRow look at the same Fields entry, so every
 * per-row call indexes Fields directly with the row the table passes in.
 */
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	public class FieldsTableViewSource : CATableViewSource
	{
		/// <summary>
		/// Rows are shown in array order, and a null array counts as zero rows. The parameterless
		/// constructor leaves this null until it is set.
		/// </summary>
		public ViewModelField[] Fields { get; set; }
		/// <summary>
		/// Height for any field type that GetRowHeight gives no fixed height; the constructor sets
		/// it to 42.
		/// </summary>
		public float DefaultRowHeight { get; set; }

		/// <summary>
		/// Reuse identifiers. Each builder asks the table for a recycled view under its identifier
		/// and stamps the same string on new views, so each field type keeps its own pool of cells.
		/// </summary>
		private const string BooleanViewIdentifier = "boolean";
		private const string BooleanToggleViewIdentifier = "booleantoggle";
		private const string NumericBooleanViewIdentifier = "numeric_boolean";
		private const string OptionBooleanViewIdentifier = "option_boolean";
		private const string NumericViewIdentifier = "numeric";
		private const string OptionViewIdentifier = "option";
		private const string EntryViewIdentifier = "entry";
		private const string StringViewIdentifier = "string";
		private const string HeaderViewIdentifier = "header";
		private const string SectionViewViewIdentifier = "section";
		public const string CheckboxViewIdentifier = "checkbox";
		public const string DateViewIdentifier = "date";
		public const string ComboboxViewIdentifier = "combobox";
		public const string ButtonActionViewIdentifier = "buttonaction";
		public const string DocumentPickerFieldIdentifier = "documentpicker";

		/// <summary>
		/// Starts with no fields, so the table shows zero rows until Fields is assigned.
		/// </summary>
		public FieldsTableViewSource() : this(null)
		{
		}

		public FieldsTableViewSource(ViewModelField[] fields)
		{
			Fields = fields;
			DefaultRowHeight = 42f;
		}

		/// <summary>
		/// MakeView returns null when the table has neither a recycled view nor a template for the
		/// identifier; a new view is then created and tagged so it can be reused later. A recycled
		/// view may still hold an earlier field, so BindField runs on every call, not only for new
		/// views.
		/// </summary>
		protected virtual NSView MakeDateView(NSTableView tableView, DateField dateField, int row)
		{
			DateFieldView dateFieldView = (DateFieldView)tableView.MakeView(DateViewIdentifier, this);
			if(dateFieldView == null) {
				dateFieldView = DateFieldView.Create();
				dateFieldView.Identifier = DateViewIdentifier;
			}
			dateFieldView.BindField(dateField);
			return dateFieldView;
		}

		/// <summary>
		/// Same reuse-or-create-then-bind steps as MakeDateView, keyed by the combobox identifier.
		/// </summary>
		protected virtual NSView MakeComboboxView(NSTableView tableView, ComboboxField comboboxField, int row)
		{
			var columnView = (ComboboxFieldView)tableView.MakeView(ComboboxViewIdentifier, this);
			if (columnView == null){
				columnView = ComboboxFieldView.Create();
				columnView.Identifier = ComboboxViewIdentifier;
			}
			columnView.BindField(comboboxField);
			return columnView;
		}

		protected virtual NSView MakeCheckboxView(NSTableView tableView, CheckboxField checkboxField, int row)
		{
			var columnView = (CheckboxFieldView)tableView.MakeView(CheckboxViewIdentifier, this);
			if (columnView == null){
				columnView = CheckboxFieldView.Create();
				columnView.Identifier = CheckboxViewIdentifier;
			}
			columnView.BindField(checkboxField);
			return columnView;
		}

		protected virtual NSView MakeStringView(NSTableView tableView, StringField stringField, int row)
		{
			StringFieldView stringFieldView = (StringFieldView)tableView.MakeView(StringViewIdentifier, this);
			if (stringFieldView == null)
			{
				stringFieldView = StringFieldView.Create();
				stringFieldView.Identifier = StringViewIdentifier;
			}
			stringFieldView.BindField(stringField);
			return stringFieldView;
		}
		protected virtual NSView MakeNumericView(NSTableView tableView, NumericField numericField, int row)
		{
			NumericFieldView view = (NumericFieldView)tableView.MakeView(NumericViewIdentifier, this);
			if (view == null)
			{
				view = NumericFieldView.Create();
				view.Identifier = NumericViewIdentifier;
			}
			view.BindField(numericField);
			return view;
		}

		protected virtual NSView MakeOptionView(NSTableView tableView, OptionField optionField, int row)
		{
			OptionFieldView view = (OptionFieldView)tableView.MakeView(OptionViewIdentifier, this);
			if (view == null)
			{
				view = OptionFieldView.Create();
				view.Identifier = OptionViewIdentifier;
			}
			view.BindField(optionField);
			return view;
		}

		protected virtual NSView MakeEntryFieldView(NSTableView tableView, EntryField entryField, int row)
		{
			EntryFieldView view = (EntryFieldView)tableView.MakeView(EntryViewIdentifier, this);
			if (view == null)
			{
				view = EntryFieldView.Create();
				view.Identifier = EntryViewIdentifier;
			}
			view.BindField(entryField);
			return view;
		}

		protected virtual NSView MakeHeaderFieldView(NSTableView tableView, HeaderField headerField, int row)
		{
			HeaderFieldView view = (HeaderFieldView)tableView.MakeView(HeaderViewIdentifier, this);
			if(view == null) {
				view = HeaderFieldView.Create();
				view.Identifier = HeaderViewIdentifier;
			}
			view.BindField(headerField);
			return view;
		}

		protected virtual NSView MakeSectionFieldView(NSTableView tableView, SectionField sectionField, int row)
		{
			SectionFieldView view = (SectionFieldView)tableView.MakeView(SectionViewViewIdentifier, this);
			if (view == null)
			{
				view = SectionFieldView.Create();
				view.Identifier = SectionViewViewIdentifier;
			}
			view.BindField(sectionField);
			return view;
		}

		protected virtual NSView MakeBooleanView(NSTableView tableView, BooleanField booleanField, int row)
		{
			BooleanFieldView view = (BooleanFieldView)tableView.MakeView(BooleanViewIdentifier, this);
			if (view == null)
			{
				view = BooleanFieldView.Create();
				view.Identifier = BooleanViewIdentifier;
			}
			view.BindField(booleanField);
			return view;
		}

		protected virtual NSView MakeButtonActioNView(NSTableView tableView, ButtonActionField buttonActionField, int row)
		{
			var view = (ButtonActionFieldView)tableView.MakeView(ButtonActionViewIdentifier, this);
			if (view == null){
				view = ButtonActionFieldView.Create();
				view.Identifier = ButtonActionViewIdentifier;
			}
			view.BindField(buttonActionField);
			return view;
		}

		protected virtual NSView MakeWordDocumentPickerView(NSTableView tableView, WordDocumentPickerField documentPickerField, int row)
		{
			var view = (WordDocumentPickerFieldView)tableView.MakeView(DocumentPickerFieldIdentifier, this);
			if (view == null){
				view = WordDocumentPickerFieldView.Create();
				view.Identifier = DocumentPickerFieldIdentifier;
			}
			view.BindField(documentPickerField);
			return view;
		}
		/// <summary>
		/// Unlike the other builders this one is private, so a subclass cannot override how toggle
		/// rows are built.
		/// </summary>
		private NSView MakeBooleanToggleFieldView(NSTableView tableView, BooleanToggleField booleanToggleField, int row)
		{
			BooleanToggleFieldView view = (BooleanToggleFieldView)tableView.MakeView(BooleanToggleViewIdentifier, this);
			if (view == null)
			{
				view = BooleanToggleFieldView.Create();
				view.Identifier = BooleanToggleViewIdentifier;
			}
			view.BindField(booleanToggleField);
			return view;
		}

		#region implemented abstract members of TableViewDataSource
		public override int GetRowCount(NSTableView tableView)
		{
			// With null Fields the count is zero, so the table makes no per-row calls that would
			// index the array.
			return Fields != null ? Fields.Length : 0;
		}

		/// <summary>
		/// Chooses a builder through a chain of as-casts, and the first type that matches wins. A
		/// field type that derives from another listed type gets the view of whichever check comes
		/// first, so reordering the checks can change which view a subclass receives. A null entry,
		/// or a type not listed, falls through every cast and gets a bare NSTextField.
		/// </summary>
		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			// No bounds or null check here; row comes from the table and is below the count from
			// GetRowCount.
			var field = Fields[row];

			BooleanToggleField booleanToggleField = field as BooleanToggleField;
			if (booleanToggleField != null)
			{
				return this.MakeBooleanToggleFieldView(tableView, booleanToggleField, row);
			}

			HeaderField headerField = field as HeaderField;
			if(headerField != null)
			{
				return this.MakeHeaderFieldView(tableView, headerField, row);
			}

			SectionField sectionField = field as SectionField;
			if (sectionField != null)
			{
				return this.MakeSectionFieldView(tableView, sectionField, row);
			}

			EntryField entryField = field as EntryField;
			if (entryField != null)
			{
				return this.MakeEntryFieldView(tableView, entryField, row);
			}

			NumericField numericField = field as NumericField;
			if (numericField != null)
			{
				return this.MakeNumericView(tableView, numericField, row);
			}

			OptionField optionField = field as OptionField;
			if (optionField != null)
			{
				return this.MakeOptionView(tableView, optionField, row);
			}

			BooleanField booleanField = field as BooleanField;
			if (booleanField != null)
			{
				return this.MakeBooleanView(tableView, booleanField, row);
			}

			StringField stringField = field as StringField;
			if (stringField != null)
			{
				return this.MakeStringView(tableView, stringField, row);
			}
			CheckboxField checkboxField = field as CheckboxField;
			if (checkboxField != null){
				return this.MakeCheckboxView(tableView, checkboxField, row);
			}

			ComboboxField comboboxField = field as ComboboxField;
			if (comboboxField != null){
				return this.MakeComboboxView(tableView, comboboxField, row);
			}

			DateField dateField = field as DateField;
			if (dateField != null){
				return this.MakeDateView(tableView, dateField, row);
			}

			ButtonActionField buttonActionField = field as ButtonActionField;
			if (buttonActionField != null){
				return this.MakeButtonActioNView(tableView, buttonActionField, row);
			}

			WordDocumentPickerField documentPickerField = field as WordDocumentPickerField;
			if (documentPickerField != null){
				return this.MakeWordDocumentPickerView(tableView, documentPickerField, row);
			}
			return new NSTextField();
		}

		/// <summary>
		/// Fixed heights by type: header 70, section 60, checkbox 24, boolean 42, button action
		/// 100. Anything else gets DefaultRowHeight, so with the constructor default a StringField
		/// row is 42. The checks run in order and the first match returns.
		/// </summary>
		public override float GetRowHeight(NSTableView tableView, int row)
		{
			var field = Fields[row];
			if (field is HeaderField)
			{
				return 70f;
			}
			if (field is SectionField)
			{
				return 60f;
			}
			if (field is CheckboxField)
			{
				return 24f;
			}
			if (field is BooleanField)
			{
				return 42f;
			}
			if (field is ButtonActionField)
			{
				return 100f;
			}
			return this.DefaultRowHeight;
		}

		public override bool ShouldSelectRow(NSTableView tableView, int row)
		{
			var field = Fields[row];
			// Any field implementing INotSelectionField acts as a marker that blocks selecting its
			// row; every other row can be selected.
			if (field is INotSelectionField)
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
