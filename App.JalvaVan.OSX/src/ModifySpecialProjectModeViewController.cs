/*
 * Edits one special project, covering its description, its fixed price and whether it is paid
 * monthly or up front, and keeps a totals panel in step with those edits. The owning controller
 * calls Begin with the project and three provider callbacks. BeginImpl then fills the view while
 * _willIgnoreViewEvent is set, so change handlers cannot write half-filled values back. Later
 * edits to the price field or the payment radio buttons copy the whole view into the project and
 * redraw the totals from the providers. The back button copies the view into the project and
 * passes it to ModifyComplete.
 */
using System;
using App.JalvaVan.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.JalvaVan.Common.Externals;
using Lib.Common.Modes;
using App.JalvaVan.Common.ModifySpecialProjectMode;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.WeakSubscription;

namespace App.JalvaVan.OSX {
	[Register ( "ModifySpecialProjectModeViewController" )]
	public class ModifySpecialProjectModeViewController : CANibViewController, IModifySpecialProjectModeUserInterface {
		/// <summary>
		/// These callbacks are supplied by Begin and read by UpdateTotalPanel after every edit. The
		/// total and tag-line callbacks are called without a null check, whereas a null investment
		/// callback just leaves its line empty.
		/// </summary>
		private Func<SpecialProject, double> _totalProvider;
		private Func<SpecialProject, bool> _tagLineVisibleProvider;
		private Func<SpecialProject, string> _investmentLineProvider;
		private SpecialProject _project;

		//TextFieldCurrencySymbol contained by ExpandableTextFieldFixedPrice.LeftView
		private string _currencySymbol;
		/// <summary>
		/// This label is created in AwakeFromNib and shown as the left view of the fixed-price
		/// panel.
		/// </summary>
		private NSTextField _textFieldCurrencySymbol;

		private bool _enabled;
		/// <summary>
		/// The flag starts true because the handlers dereference _project, which stays null until
		/// the first Begin.
		/// </summary>
		private bool _willIgnoreViewEvent = true;

		public ModifySpecialProjectModeViewController ( IModifySpecialProjectModeController controller ) : base ( typeof ( ModifySpecialProjectModeView ) ) {
			this.Controller = controller;
		}
		public IModifySpecialProjectModeController Controller { get; private set; }

		public override void AwakeFromNib () {
			base.AwakeFromNib ();

			this.TextViewDescription.AlignRight ( this );

			this._textFieldCurrencySymbol = new NSTextField {
				Editable = false,
				Selectable = false,
				DrawsBackground = false,
				Bordered = false,
				Font = NSFont.SystemFontOfSize ( 13f ),
			};
			// The currency label sits 15 points left of the price text, and the text keeps a width
			// of at least 50 even when it is empty.
			this.ExpandableTextFieldFixedPrice.LeftView = this._textFieldCurrencySymbol;
			this.ExpandableTextFieldFixedPrice.LeftViewSpacing = 15f;
			this.ExpandableTextFieldFixedPrice.TextFieldMinWidth = 50;
			this.ExpandableTextFieldFixedPrice.NeedsLayout = true;
			// The price outlet is repointed to the panel's own text field, so every later read and
			// write of the price goes through the expandable panel.
			this.TextFieldPrice = this.ExpandableTextFieldFixedPrice.TextField;
			this.TextFieldPrice.Font = NSFont.SystemFontOfSize ( 13f );
			this.TextFieldPrice.Alignment = NSTextAlignment.Right;
			this.TextFieldPrice.FocusRingType = NSFocusRingType.None;
			this.TextFieldPrice.Bordered = false;
			this.TextFieldPrice.DrawsBackground = false;
			( this.TextFieldPrice.Cell as NSTextFieldCell ).Alignment = NSTextAlignment.Right;
			this.TextFieldPrice.Changed += DisplayUtils.TextFieldPriceValueChanged;
			this.TextFieldPrice.EditingEnded += Weak.WeakHandler ( this.OnTextFieldPriceEditingEnded );

			// This sets the description's next key view to the price field, which the key handler
			// below relies on.
			this.TextViewDescription.NextKeyView = this.TextFieldPrice;

			ViewHelper.SetupTextView ( this.TextViewDescription );
			// A key down with key code 48 moves focus to the description's next key view and is
			// marked handled so the text view does not process it further. Every other key passes
			// through unchanged.
			this.TextViewDescription.OnKeyDown += ( sender, e ) => {
				if ( e.TheEvent.KeyCode != 48 ) {
					return;
				}
				NSView senderView = ( NSView ) sender;
				senderView.Window.MakeFirstResponder ( senderView.NextKeyView );
				e.Handled = true;
			};
		}

		private void OnTextFieldPriceEditingEnded ( object sender, EventArgs e ) {
			if ( this._willIgnoreViewEvent ) {
				return;
			}

			// The update is queued on the main thread to run after the editing-end notification
			// returns, rather than running inside it.
			this.BeginInvokeOnMainThread ( ( ) => {
				UpdateViewToModel ();
				UpdateTotalPanel ();
			} );
		}

		public override void UpdateTitleView () {
			base.UpdateTitleView ();
			if ( this.HeaderView == null ) {
				return;
			}
			this.HeaderView.LabelTitle.StringValue = this.Title ?? string.Empty;
		}

		private void GoToDashboard () {
			if ( this.Controller == null ) {
				return;
			}
			this.Controller.ShowDashboard ();
		}

		private void GoBack () {
			if ( this.Controller == null || this._project == null ) {
				return;
			}
			// The view is copied into the project first, so a price still being typed is included
			// in what ModifyComplete receives. The call's duration is logged in milliseconds.
			this.UpdateViewToModel ();
			DateTime start = DateTime.Now;
			this.Controller.ModifyComplete ( this._project );
			DebugUtils.WriteLine ( "Mortgagement: " + ( DateTime.Now - start ).TotalMilliseconds );
		}

		/// <summary>
		/// All three edited values are overwritten together. Callers run only after BeginImpl has
		/// dereferenced the project, so _project is non-null here.
		/// </summary>
		private void UpdateViewToModel () {
			this._project.Description = ViewHelper.GetText ( this.TextViewDescription );
			this._project.MonthlyNotUpFront = ( this.ButtonRadioMonthly.State == NSCellStateValue.On );
			this._project.FixedPrice = DisplayUtils.ParsePrice ( this.TextFieldPrice.StringValue, this._project.FixedPrice );
		}

		public void Begin ( string title, string salesTaxSuffix, string currencySymbol, string tagLine, bool showDashboard, SpecialProject project, Func<SpecialProject, double> totalProvider, Func<SpecialProject, bool> tagLineVisibleProvider, Func<SpecialProject, string> investmentLineProvider, bool enabled ) {
			this.BeginImpl ( title, salesTaxSuffix, currencySymbol, tagLine, showDashboard, project, totalProvider, tagLineVisibleProvider, investmentLineProvider, enabled );
		}

		private void BeginImpl ( string title, string salesTaxSuffix, string currencySymbol, string tagLine, bool showDashboard, SpecialProject project, Func<SpecialProject, double> totalProvider, Func<SpecialProject, bool> tagLineVisibleProvider, Func<SpecialProject, string> investmentLineProvider, bool enabled ) {
			// The flag is set again on a repeated Begin, so filling the controls does not fire
			// handlers that mix the old and new projects.
			this._willIgnoreViewEvent = true;

			this.Title = title;
			this._project = project;
			this._totalProvider = totalProvider;
			this._tagLineVisibleProvider = tagLineVisibleProvider;
			this._investmentLineProvider = investmentLineProvider;
			this._currencySymbol = currencySymbol;
			this._enabled = enabled;

			// With showDashboard set, the dashboard button comes before the back button; otherwise
			// only the back button is shown.
			if ( showDashboard ) {
				this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
					new HeaderButtonViewModel( ButtonTypeEnum.Dashboard, Weak.WeakAction ( this.GoToDashboard ), true ),
					new HeaderButtonViewModel( ButtonTypeEnum.GoBack, Weak.WeakAction ( this.GoBack ), true ),
				};
			} else {
				this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
					new HeaderButtonViewModel( ButtonTypeEnum.GoBack, Weak.WeakAction ( this.GoBack ), true ),
				};
			}
			this._textFieldCurrencySymbol.StringValue = this._currencySymbol ?? string.Empty;
			this.TextFieldVATPrefix.StringValue = salesTaxSuffix ?? string.Empty;
			this.TextFieldTagLine.StringValue = tagLine ?? string.Empty;
			// The price text is formatted from the model, and Layout resizes the panel to fit the
			// new text width.
			this.TextFieldPrice.StringValue = DisplayUtils.FormatPrice ( this._project.FixedPrice );
			this.ExpandableTextFieldFixedPrice.Layout ();

			ViewHelper.SetText ( this.TextViewDescription, this._project.Description );

			if ( this._project.MonthlyNotUpFront ) {
				this.ButtonRadioMonthly.State = NSCellStateValue.On;
				this.ButtonRadioUpFront.State = NSCellStateValue.Off;
			} else {
				this.ButtonRadioMonthly.State = NSCellStateValue.Off;
				this.ButtonRadioUpFront.State = NSCellStateValue.On;
			}

			// This must run after _project and the providers are assigned, because it calls them
			// directly.
			this.UpdateTotalPanel ();

			// The flag is cleared before the controls are enabled, so edits are tracked from the
			// moment the user can make them.
			this._willIgnoreViewEvent = false;

			EnableTextView ( this.TextViewDescription, this._enabled );
			this.TextFieldPrice.Enabled = this._enabled;
			this.ButtonRadioMonthly.Enabled = this._enabled;
			this.ButtonRadioUpFront.Enabled = this._enabled;
		}

		/// <summary>
		/// The text view's enabled state is shown by making it selectable and editable together and
		/// by switching its text colour between the normal and disabled control colours.
		/// </summary>
		private void EnableTextView ( NSTextView textView, bool enabled ) {
			textView.Selectable = enabled;
			textView.Editable = enabled;
			textView.TextColor = ( enabled ) ? NSColor.ControlText : NSColor.DisabledControlText;
		}

		/// <summary>
		/// These depend on the matrix's cell order in the nib: cell 1 is monthly and cell 0 is up
		/// front.
		/// </summary>
		private NSButtonCell ButtonRadioMonthly { get { return ( NSButtonCell ) this.MatrixRadioPayment.Cells [ 1 ]; } }
		private NSButtonCell ButtonRadioUpFront { get { return ( NSButtonCell ) this.MatrixRadioPayment.Cells [ 0 ]; } }

		[Action ( "OnMatrixRadioValueChanged:" )]
		void OnMatrixRadioValueChanged ( NSObject sender ) {
			if ( this._willIgnoreViewEvent ) {
				return;
			}

			this.BeginInvokeOnMainThread ( ( ) => {
				this.UpdateViewToModel ();
				this.UpdateTotalPanel ();
			} );
		}

		private void UpdateTotalPanel () {
			// A null currency symbol concatenates as empty, which leaves a leading space before
			// the formatted total.
			this.TextFieldTotalPrice.StringValue = this._currencySymbol + " " + DisplayUtils.FormatPrice ( this._totalProvider ( this._project ) );
			this.TextFieldTagLine.Hidden = !this._tagLineVisibleProvider( this._project );
			this.TextFieldInvestmentLine.StringValue = ( this._investmentLineProvider != null ) ? this._investmentLineProvider ( this._project ) : string.Empty;
			// The price field is rewritten from the model, so after each edit it shows the value
			// that was actually stored.
			this.TextFieldPrice.StringValue = DisplayUtils.FormatPrice ( this._project.FixedPrice );
			this.ExpandableTextFieldFixedPrice.Layout ();
		}

		[Outlet]
		private CAExpandableTextFieldPanel ExpandableTextFieldFixedPrice { get; set; }

		[Outlet]
		private HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		private NSMatrix MatrixRadioPayment { get; set; }

		[Outlet]
		private NSTextField TextFieldInvestmentLine { get; set; }

		[Outlet]
		private NSTextField TextFieldPrice { get; set; }

		[Outlet]
		private NSTextField TextFieldTagLine { get; set; }

		[Outlet]
		private NSTextField TextFieldTotalPrice { get; set; }

		[Outlet]
		private NSTextField TextFieldVATPrefix { get; set; }

		[Outlet]
		private CATextView TextViewDescription { get; set; }

		/// <summary>
		/// Each outlet is disposed and nulled only when it is set. TextFieldPrice refers to the
		/// panel's inner field at this point, so it is released here as well.
		/// </summary>
		private void ReleaseDesignerOutlets () {
			if ( this.ExpandableTextFieldFixedPrice != null ) {
				this.ExpandableTextFieldFixedPrice.Dispose ();
				this.ExpandableTextFieldFixedPrice = null;
			}
			if ( this.HeaderView != null ) {
				this.HeaderView.Dispose ();
				this.HeaderView = null;
			}
			if ( this.MatrixRadioPayment != null ) {
				this.MatrixRadioPayment.Dispose ();
				this.MatrixRadioPayment = null;
			}
			if ( this.TextFieldInvestmentLine != null ) {
				this.TextFieldInvestmentLine.Dispose ();
				this.TextFieldInvestmentLine = null;
			}
			if ( this.TextFieldTagLine != null ) {
				this.TextFieldTagLine.Dispose ();
				this.TextFieldTagLine = null;
			}
			if ( this.TextFieldPrice != null ) {
				this.TextFieldPrice.Dispose ();
				this.TextFieldPrice = null;
			}
			if ( this.TextFieldTotalPrice != null ) {
				this.TextFieldTotalPrice.Dispose ();
				this.TextFieldTotalPrice = null;
			}
			if ( this.TextFieldVATPrefix != null ) {
				this.TextFieldVATPrefix.Dispose ();
				this.TextFieldVATPrefix = null;
			}
			if ( this.TextViewDescription != null ) {
				this.TextViewDescription.Dispose ();
				this.TextViewDescription = null;
			}
		}
	}
}
