/*
 * Feeds a table view from an array of cell fields, showing only those marked visible when the
 * array is assigned. For each row, the table's reusable view under the field's CellId is tried
 * first. If there is none, a factory registered for the field's exact type is used, and otherwise
 * a plain label. Row height and selectability also come from the row's field.
 */
using System;
using MonoMac.AppKit;
using System.Linq;
using MonoMac.Foundation;
using System.Collections.Generic;
using System.Collections;


namespace Lib.OSX
{
	public class CellFieldsTableViewSource: NSTableViewSource
	{
		private BaseCellField[] _fields;

		/// <summary>
		/// A helper property to populate the filter _fields and return to the table
		/// </summary>
		/// <value>The fields.</value>
		public BaseCellField[] Fields
		{
			get
			{
				return _fields;
			}
			set
			{
				_fields = value;
				if (_fields != null)
				{
					// Visibility is read only here, so changing IsVisible on a field later has no
					// effect until Fields is assigned again.
					_visibleFields = _fields.Where(f => f.IsVisible).ToArray();
				}
				else
				{
					_visibleFields = null;
				}
			}
		}
	
		private BaseCellField[] _visibleFields;

		/// <summary>
		/// Keys are exact runtime types, so a subclass of a registered field type finds no factory
		/// and falls back to a label.
		/// </summary>
		private readonly 
		IDictionary<Type, Func<BaseCellView>> _registerViews = new Dictionary<Type, Func<BaseCellView>>()
		{
			{typeof(TableHeaderCellField),()=> new TableHeaderCellCellView()},
			{typeof(SectionHeaderCellField), ()=> new SectionHeaderCellView()},
			{typeof(TitlePriceEditableCellField), () => new TitlePriceEditableCellView()},
			{typeof(ButtonCellField), () => new ButtonCellView()},
			{typeof(LabelCellField), () => new LabelCellView()},
			{typeof(EditDocumentTemplateCellField), () => new EditDocumentTemplateCellView()},
			{typeof(EditNumberCellField), () => new EditNumberCellView()},
			{typeof(EditStringCellField), () => new EditStringCellView()},
			{typeof(ToogleBooleanCellField), () => new ToogleBooleanCellView()},
			{typeof(ComboboxCellField), () => new ComboboxPopupCellView()},
			{typeof(LayoutButton2ColCellField), () => new LayoutButton2ColCellView()},
			{typeof(BooleanCellField), () => new BooleanCellView()},
			{typeof(DatePickerCellField), () => new DatePickerCellView()},
			{typeof(EditPriceCellField), () => new EditPriceCellView()},
		}; 

		public override float GetRowHeight (NSTableView tableView, int row)
		{
			var field = GetField(row);
			if (field is LayoutButton2ColCellField)
				return 70;

			// The height is the measured text height plus 20 points of padding; for example, text
			// measuring 40 high gives a 60-point row.
			if (field is EditStringCellField) {
				var text = ((EditStringCellField)field).Value;	
				return ControlUtils.CalculateSize (text).Height + 20;
			}
			return BaseCellView.CsDefaultHeight;
		}

		public override int GetRowCount (NSTableView tableView)
		{
			return _visibleFields != null ? _visibleFields.Length: 0;
		}

		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			var field = GetField(row );

			var view = tableView.MakeView( field.CellId, this) as BaseCellView;
			if (view == null && _registerViews.ContainsKey(field.GetType()))
			{				
				view =  _registerViews[field.GetType()].Invoke();
			}

			if (view != null)
			{
				// Each returned view is given the row's field, so reused views are rebound to the
				// current row.
				view.Field = GetField(row);
				return view;
			}

			return new NSLabel();
		}

		public override bool ShouldSelectRow (NSTableView tableView, int row)
		{
			return GetField(row).ShouldSelectRow;
		}

		private BaseCellField GetField(int row)
		{
			// A row past the end yields null rather than throwing.
			return _visibleFields.Length > row ? _visibleFields[row] : null;
		}
	}


}
