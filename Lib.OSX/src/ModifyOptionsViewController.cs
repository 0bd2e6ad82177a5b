/*
 * Provides an abstract options editor with a menu table on the left and a details table on the
 * right. BeginUI sets the header, stores the currency symbol and word-picker URL, and flattens
 * LHSGroups into MenuItems, which the menu source displays. Selecting a menu row stores its index,
 * lets the subclass react through BeginChangingPage, then rebuilds the detail fields through
 * FieldsFactory, giving each field a callback to SaveAndReload. EditPriceCellField and
 * EditPriceCellView define one detail row: two numeric text fields that write parsed values back
 * into the field, and a button that opens a document picker and stores the chosen ID.
 */
namespace Lib.OSX
{
	using System;
	using System.Collections.Generic;
	using MonoMac.AppKit;
	using MonoMac.Foundation;
	using Lib.Common.OptionsTool;
	using Lib.Common;
	using Lib.OSX.AppCore;
	
	[Register ("ModifyOptionsViewController")]
	public abstract class ModifyOptionsViewController : CANibViewController
	{
		protected NSColor TintColor;
		protected CellFieldsTableViewSource TbSourceDetails;
		protected ModifyOptionsMenuTableSource TbSourceMenu;
		protected string CurrencySymbol, WordPickerURL;
		/// <summary>
		/// An index into MenuItems, counting group title rows, not into the groups.
		/// </summary>
		private int _selectedItem;
		private LHSGroup[] _lHSGroups;

		public abstract void SaveAndReload ();

		public abstract void BeginChangingPage ();

		/// <summary>
		/// Initialize dereferences the table outlets, so they must already be connected when the
		/// base constructor returns.
		/// </summary>
		protected ModifyOptionsViewController (NSColor tintColor) : base (typeof(ModifyOptionsView))
		{
			this.TintColor = tintColor;
			this.Initialize ();

		}

		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSTextField LbTitle { get; set; }

		[Outlet]
		NSTableView TableViewDetail { get; set; }

		[Outlet]
		NSTableView TableViewMenu { get; set; }

		/// <summary>
		/// Each outlet that is set is disposed and nulled; null outlets are skipped, so repeated
		/// calls do nothing more.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (HeaderView != null)
			{
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (TableViewDetail != null)
			{
				TableViewDetail.Dispose ();
				TableViewDetail = null;
			}

			if (TableViewMenu != null)
			{
				TableViewMenu.Dispose ();
				TableViewMenu = null;
			}

			if (LbTitle != null)
			{
				LbTitle.Dispose ();
				LbTitle = null;
			}
		}

		void Initialize ()
		{
			
			this.TbSourceDetails = new CellFieldsTableViewSource ();
			this.TableViewDetail.Source = TbSourceDetails;
			this.TableViewDetail.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;

			this.TbSourceMenu = new ModifyOptionsMenuTableSource ();
			this.TableViewMenu.Source = TbSourceMenu;
			// Together with the next line, this keeps exactly one menu row selected.
			this.TableViewMenu.AllowsEmptySelection = false;
			this.TableViewMenu.AllowsMultipleSelection = false;
			this.TableViewMenu.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;

			// Every menu selection goes through HandleMenuSelected, which drives the page change.
			this.TbSourceMenu.MenuSelected += HandleMenuSelected;
		}

		/// <summary>
		/// Hides the base View with a cast; it throws if the loaded view is not a
		/// ModifyOptionsView.
		/// </summary>
		new public ModifyOptionsView View {
			get { return (ModifyOptionsView)base.View; }
		}

		public HeaderButtonsView HeaderButtonsView {
			get { return this.HeaderView; }
		}

		/// <summary>
		/// The setter clears the existing list instead of replacing it, so the menu source that
		/// received it in BeginUI sees the new rows. Each non-empty group title becomes a row with
		/// a null item, followed by that group's entries. For example, groups ("Pricing", [A, B])
		/// and ("", [C]) give rows ("Pricing", null), (A), (B), (C). Setting null leaves an empty
		/// list.
		/// </summary>
		public LHSGroup[] LHSGroups {
			get { return this._lHSGroups; }
			set {
				this._lHSGroups = value;
				if (MenuItems != null) {
					MenuItems.Clear ();
				} else {
					this.MenuItems = new List<Tuple<string, LHSMenuItem>> ();
				}

				if (this._lHSGroups != null) {
					foreach (var item in this._lHSGroups) {
						if (!string.IsNullOrEmpty (item.Title)) {
							this.MenuItems.Add (new Tuple<string, LHSMenuItem> (item.Title, null));
						}
						if (item.Items != null) {
							foreach (var subitem in item.Items) {
								this.MenuItems.Add (new Tuple<string, LHSMenuItem> (subitem.Title, subitem));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stays null until LHSGroups is first set.
		/// </summary>
		public IList<Tuple<string, LHSMenuItem>> MenuItems { get; private set; }

		protected void BeginUI (string title, string currencySymbol, string wordPickerURL, LHSGroup[] groups)
		{
			this.HeaderView.Title = title;
			this.HeaderView.BackgroundColor = this.TintColor;
			this.CurrencySymbol = currencySymbol;
			this.WordPickerURL = wordPickerURL;
			// Must precede the menu source assignment below, because this setter builds MenuItems.
			this.LHSGroups = groups;
			this.LbTitle.TextColor = this.TintColor;


			this.TbSourceMenu.MenuItems = this.MenuItems;
			this.TbSourceMenu.TintColor = this.TintColor;
			this.TableViewMenu.ReloadData ();
		}

		/// <summary>
		/// A negative index means no row, and it is ignored. Otherwise BeginChangingPage runs
		/// before the new page's fields load.
		/// </summary>
		void HandleMenuSelected (int index)
		{
			if (index < 0) {
				return;
			}
			this._selectedItem = index;
			this.BeginChangingPage ();
			this.ReloadSelectedPageData ();

		}

		protected virtual void ReloadSelectedPageData ()
		{
			// The stored index must be within MenuItems, or the indexer throws.
			var selectedMenuItem = this.MenuItems [this._selectedItem].Item2;

			// Group title rows carry a null item, so selecting one leaves the previous page's
			// title and fields shown.
			if (selectedMenuItem != null) {
				DebugUtils.WriteLine ("--- ReloadSelectedPageData: {0} - {1}", selectedMenuItem.Title, this.GetType ());

				this.LbTitle.StringValue = selectedMenuItem.Title;

				var definitionFields = this.BuildFields (selectedMenuItem);
				this.TbSourceDetails.Fields = definitionFields;
				if (this.TableViewDetail != null) {
					this.TableViewDetail.ReloadData ();
				}
			}
		}

		protected virtual BaseCellField[] BuildFields (LHSMenuItem lhsMenuItem)
		{
			// Every field built here gets a callback that calls the subclass's SaveAndReload.
			return FieldsFactory.BuildFields (lhsMenuItem, this.CurrencySymbol, this.WordPickerURL, this.TintColor, () => SaveAndReload ());
		}
	}

	/// <summary>
	/// Holds the values for one price row, which EditPriceCellView edits; each Action, when set, is
	/// called after its value changes.
	/// </summary>
	public class EditPriceCellField : BaseCellField
	{
		public double Percentages { get; set; }

		public double MinimumCharges { get; set; }

		/// <summary>
		/// Null means no associated document; the picker then receives -1.
		/// </summary>
		public int? AssociatedDocumentID { get; set; }

		public string WordPickerURL { get; set; }

		public Action<double> ActionPercentagesChanged { get; set; }

		public Action<double> ActionMinimumChargesChanged { get; set; }

		public Action<int?> ActionAssociatedDocumentIDChanged { get; set; }

	}


	public class EditPriceCellView : BaseCellView<EditPriceCellField>
	{



		NSLabel _lbTitle;
		NSTextField _txtPercentages, _txtCharge;
		BNSButton _btnPicker;

		public EditPriceCellView ()
		{
		}

		/// <summary>
		/// Copies the model into the controls; the picker button and both text fields follow
		/// Field.Enabled.
		/// </summary>
		protected override void UpdateField ()
		{
			this._lbTitle.StringValue = this.TypedField.Title;
			this._btnPicker.Enabled = this.Field.Enabled;
			this._txtCharge.StringValue = this.TypedField.MinimumCharges.Format ();
			this._txtPercentages.StringValue = this.TypedField.Percentages.Format ();

			ControlUtils.EnableTextField (this._txtCharge, this.Field.Enabled, false);
			ControlUtils.EnableTextField (this._txtPercentages, this.Field.Enabled, false);
		}

		/// <summary>
		/// Splits the row into quarters with 10-point gaps. With a content view at x 0 and width
		/// 400, the title spans 10–90, percentages 110–190, charge 210–290 and the button 310–390,
		/// all vertically centred.
		/// </summary>
		protected override void Initialize (NSBackgroundView contentView)
		{
			this._lbTitle = new NSLabel () { TranslatesAutoresizingMaskIntoConstraints = false };
			this._lbTitle.Font = this.DefaultFont;
			contentView.AddSubview (_lbTitle);

			this._txtPercentages = new NSTextField () { TranslatesAutoresizingMaskIntoConstraints = false, Bezeled = true, BezelStyle = NSTextFieldBezelStyle.RoundedBezel };
			this._txtPercentages.Font = this.DefaultFont;
			this._txtPercentages.Changed += HandleTxtPercentagesChanged;
			this._txtPercentages.EditingEnded += HandleTxtPercentagesEnded;
			contentView.AddSubview (_txtPercentages);

			this._txtCharge = new NSTextField () { TranslatesAutoresizingMaskIntoConstraints = false, Bezeled = true, BezelStyle = NSTextFieldBezelStyle.RoundedBezel };
			this._txtCharge.Font = this.DefaultFont;
			this._txtCharge.Changed += HandleTxtChargesChanged;
			this._txtCharge.EditingEnded += HandleTxtChargesEnded;
			contentView.AddSubview (_txtCharge);

			this._btnPicker = new BNSButton () { TranslatesAutoresizingMaskIntoConstraints = false };
			// The image is loaded from a resource embedded in this class's assembly.
			this._btnPicker.SetImageResource ("Lib.OSX.Resources.Edit2-32.png", this.GetType ().Assembly);
			contentView.AddSubview (_btnPicker);
			this._btnPicker.Clicked += HandleButtonClicked;

			_lbTitle.AddConstraint (ConstraintFactory.StaticHeight (_lbTitle, 25));
			_txtPercentages.AddConstraint (ConstraintFactory.StaticHeight (_txtPercentages, 25));
			_txtCharge.AddConstraint (ConstraintFactory.StaticHeight (_txtCharge, 25));
			_btnPicker.AddConstraint (ConstraintFactory.StaticHeight (_btnPicker, 30));
			contentView.AddConstraints (new NSLayoutConstraint[] {
				ConstraintFactory.CenterY(_lbTitle, contentView),
				ConstraintFactory.CenterY(_txtPercentages, contentView),
				ConstraintFactory.CenterY(_txtCharge, contentView),
				ConstraintFactory.CenterY(_btnPicker, contentView),
				
				NSLayoutConstraint.Create(_txtPercentages, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterX, 1, -10),
				NSLayoutConstraint.Create(_txtCharge, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterX, 1, 10),
				
				
				NSLayoutConstraint.Create(_lbTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1, 10),
				
				NSLayoutConstraint.Create(_btnPicker, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -10),
				
				NSLayoutConstraint.Create(_txtPercentages, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterX, 0.5f, 10),
				NSLayoutConstraint.Create(_txtCharge, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 3f/4f, -10),
				NSLayoutConstraint.Create(_lbTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterX, 1/2f, -10), 
				
				NSLayoutConstraint.Create(_btnPicker, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 3f/4f, 10),
				
			});
		}

		/// <summary>
		/// Opens the picker in this cell's window, waits for its result, stores the result and then
		/// notifies the field's callback.
		/// </summary>
		async void HandleButtonClicked (object sender, NSEvent e)
		{
			var documentPicker = new DocumentPickerViewController (TypedField.Title, 
									TypedField.WordPickerURL, 
									TypedField.AssociatedDocumentID ?? -1, 
									TypedField.TintColor);
			documentPicker.ShowPopup (this.Window);

			var documentId = await documentPicker.ResultAsync ();
			TypedField.AssociatedDocumentID = documentId;
			if (TypedField.ActionAssociatedDocumentIDChanged != null) {
				TypedField.ActionAssociatedDocumentIDChanged (TypedField.AssociatedDocumentID);
			}
		}

		/// <summary>
		/// Runs on each text change, so the model and its callback are updated at every keystroke
		/// with whatever ParseDouble returns.
		/// </summary>
		void HandleTxtPercentagesChanged (object sender, EventArgs e)
		{
			TypedField.Percentages = this._txtPercentages.StringValue.ParseDouble ();
			if (TypedField.ActionPercentagesChanged != null) {
				TypedField.ActionPercentagesChanged (TypedField.Percentages);
			}
		}

		void HandleTxtChargesChanged (object sender, EventArgs e)
		{
			TypedField.MinimumCharges = this._txtCharge.StringValue.ParseDouble ();
			if (TypedField.ActionMinimumChargesChanged != null) {
				TypedField.ActionMinimumChargesChanged (TypedField.MinimumCharges);
			}

		}

		/// <summary>
		/// When editing ends, the text is rewritten from the stored value, so the field shows the
		/// formatted form of what was parsed.
		/// </summary>
		void HandleTxtPercentagesEnded (object sender, EventArgs e)
		{
			this._txtPercentages.StringValue = TypedField.Percentages.Format ();
		}

		/// <summary>
		/// The same as for percentages: the charge text is rewritten from the parsed
		/// MinimumCharges.
		/// </summary>
		void HandleTxtChargesEnded (object sender, EventArgs e)
		{
			this._txtCharge.StringValue = TypedField.MinimumCharges.Format ();
		}


	}
}
