/*
 * Shows quotes in one table, in groups with a header row for each. QuoteSelectionGroupTableSource
 * flattens the groups into a single row list and returns a header cell or an item cell for each
 * row. In edit mode, item cells show a selection checkbox that writes IsTicked back to the row's
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.Selection;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.XamMac;


namespace Lib.OSX
{
    /// <summary>
    /// One group: a label for its header row and the quotes listed under it, in order.
    /// </summary>
    public class QuoteGroupViewModel
    {
        public QuoteGroupViewModel(string groupLabel, SelectionItemViewModel<QuotePage>[] quotes)
        {
            GroupLabel = groupLabel;
            Quotes = quotes;
        }

        public string GroupLabel { get; private set; }

        public SelectionItemViewModel<QuotePage>[] Quotes { get; private set; }
    }

    [Register("QuoteSelectionGroupHeaderModeCell")]
    public class QuoteSelectionGroupHeaderModeCell : CANibContentView
    {
        #region Outlets
        [Outlet]
        NSTextField LabelTitle { get; set; }
        #endregion

        void ReleaseDesignerOutlets()
        {
            if (LabelTitle != null)
            {
                LabelTitle.Dispose();
                LabelTitle = null;
            }
        }

        public QuoteSelectionGroupHeaderModeCell()
        {
        }

        /// <summary>
        /// A null label shows as an empty title.
        /// </summary>
        public void Populate(QuoteGroupViewModel group)
        {
            LabelTitle.StringValue = group.GroupLabel ?? string.Empty;
        }
    }

    [Register("QuoteSelectionGroupItemCell")]
    public class QuoteSelectionGroupItemCell : CANibContentView
    {
        #region Outlets
        [Outlet]
        NSButton CheckBoxIsProposalGenerated { get; set; }

        [Outlet]
        NSButton CheckboxSelected { get; set; }

        [Outlet]
        NSTextField LabelAccepted { get; set; }

        [Outlet]
        NSTextField LabelDatail { get; set; }

        [Outlet]
        NSTextField LabelName { get; set; }
        #endregion

        void ReleaseDesignerOutlets()
        {
            if (CheckBoxIsProposalGenerated != null)
            {
                CheckBoxIsProposalGenerated.Dispose();
                CheckBoxIsProposalGenerated = null;
            }
            if (LabelAccepted != null)
            {
                LabelAccepted.Dispose();
                LabelAccepted = null;
            }
            if (LabelDatail != null)
            {
                LabelDatail.Dispose();
                LabelDatail = null;
            }
            if (LabelName != null)
            {
                LabelName.Dispose();
                LabelName = null;
            }
            if (CheckboxSelected != null)
            {
                CheckboxSelected.Dispose();
                CheckboxSelected = null;
            }
        }

        /// <summary>
        /// Kept so the checkbox handler can write the tick back to the row being shown.
        /// </summary>
        SelectionItemViewModel<QuotePage> _itemViewModel;

        public QuoteSelectionGroupItemCell()
        {
        }

        /// <summary>
        /// Cells are reused, so the selection checkbox is always set from IsTicked; the accepted label
        /// and proposal marker keep their previous values when their provider is null.
        /// </summary>
        public void Populate(SelectionItemViewModel<QuotePage> itemViewModel)
        {
            _itemViewModel = itemViewModel;
            LabelName.StringValue = _itemViewModel.Name ?? string.Empty;
            LabelDatail.StringValue = _itemViewModel.Details ?? string.Empty;
            ControlUtils.EnableTextField(LabelName, _itemViewModel.Selectable, false);
            ControlUtils.EnableTextField(LabelDatail, _itemViewModel.Selectable, false);

            if (_itemViewModel.SelectionItem.AcceptedProvider != null)
            {
                var val = _itemViewModel.SelectionItem.AcceptedProvider(_itemViewModel.SelectionItem.Item);
                LabelAccepted.StringValue = val ?? string.Empty;
            }
            if (_itemViewModel.SelectionItem.TickProvider != null)
            {
                var val = _itemViewModel.SelectionItem.TickProvider(_itemViewModel.SelectionItem.Item);
                CheckBoxIsProposalGenerated.Hidden = !val;
            }
            CheckboxSelected.Hidden = !_itemViewModel.IsEditing;
            CheckboxSelected.State = _itemViewModel.IsTicked ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        /// <summary>
        /// Outside edit mode the checkbox change is ignored; in edit mode it sets IsTicked, which
        /// raises that view model's change event.
        /// </summary>
        [Action("HandleCheckboxSelectionChanged:")]
        void HandleCheckboxSelectionChanged(NSObject sender)
        {
            if (_itemViewModel == null || !_itemViewModel.IsEditing)
                return;
            bool ticked = CheckboxSelected.State == NSCellStateValue.On;
            _itemViewModel.IsTicked = ticked;
            
        }
        
        


    }

    public class QuoteSelectionGroupTableSource : NSTableViewSource
    {
        const string GROUP_HEADER_ID = "QuoteSelectionGroupHeaderModeCell";
        const string ITEM_ID = "QuoteSelectionGroupItemCell";

        /// <summary>
        /// _data holds the flattened rows: each group followed by its quotes. Null means no rows.
        /// </summary>
        QuoteGroupViewModel[] _groups;
        object[] _data;

        public QuoteSelectionGroupTableSource()
        {
        }

        public bool IsEditing { get; set; }

        /// <summary>
        /// The setter compares references, so putting new content into the same array does not
        /// rebuild the rows; assign a new array.
        /// </summary>
        public QuoteGroupViewModel[] Groups
        {
            get { return _groups; }
            set
            {
                if (_groups == value)
                    return;
                _groups = value;
                Update();
            }
        }

        public override int GetRowCount(NSTableView tableView)
        {
            if (_data == null)
                return 0;
            return _data.Length;
        }

        /// <summary>
        /// The table's edit flag is copied into the item view model before Populate, so checkbox
        /// visibility follows edit mode. When the table has no reusable cell for the identifier, a
        /// new one is made with that identifier.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
        {
            var entry = _data[row];
            QuoteGroupViewModel entryAsGrouped = entry as QuoteGroupViewModel;
            if (entryAsGrouped != null)
            {
                var view = (QuoteSelectionGroupHeaderModeCell)tableView.MakeView(GROUP_HEADER_ID, this);
                if (view == null)
                {
                    view = new QuoteSelectionGroupHeaderModeCell
                    {
                        Identifier = GROUP_HEADER_ID
                    };
                }
                view.Populate(entryAsGrouped);
                return view;
            }
            else
            {
                var entryAsItem = entry as SelectionItemViewModel<QuotePage>;
                entryAsItem.IsEditing = IsEditing;
                var view = (QuoteSelectionGroupItemCell)tableView.MakeView(ITEM_ID, this);
                if (view == null)
                {
                    view = new QuoteSelectionGroupItemCell
                    {
                        Identifier = ITEM_ID
                    };
                }
                view.Populate(entryAsItem);
                return view;
            }
        }

        /// <summary>
        /// Header rows are 30 points high and quote rows 25.
        /// </summary>
        public override float GetRowHeight(NSTableView tableView, int row)
        {
            var entry = _data[row];
            if (entry is QuoteGroupViewModel)
            {
                return 30;
            }
            else
            {
                return 25;
            }
        }

        /// <summary>
        /// Example: group A with quotes a1 and a2, then group B with b1, gives rows A, a1, a2, B,
        /// b1, so GetRowCount returns 5.
        /// </summary>
        void Update()
        {
            if (_groups == null)
            {
                _data = null;
            }
            else
            {
                var data = new List<object>();
                foreach (var group in _groups)
                {
                    data.Add(group);
                    foreach (var quoteViewModel in group.Quotes)
                    {
                        data.Add(quoteViewModel);
                    }
                }
                _data = data.ToArray();
            }
        }

        /// <summary>
        /// Returns null for header rows.
        /// </summary>
        public SelectionItemViewModel<QuotePage> GetQuoteItemViewModel(int row)
        {
            var entry = _data[row];
            return entry as SelectionItemViewModel<QuotePage>;
        }
    }
}
