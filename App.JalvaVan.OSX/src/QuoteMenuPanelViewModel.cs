/*
 * Wraps a QuoteMenuPanel for binding. It exposes checks on the panel's type and Tag, a formatted
 * price and enabled state, and edit flags that raise PropertyChanged only when their value
 * actually changes. Delete, MoveUp and MoveDown do no work themselves; they pass this view model
 * to actions the owner assigns.
 */
using System;
using App.JalvaVan.Common;
using App.JalvaVan.Common.QuoteMenuMode;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.OSX
{
	/// <summary>
	/// Quote menu panel view model
	/// </summary>
	public class QuoteMenuPanelViewModel : Lib.OSX.AppCore.NotifyPropertyChanged
	{
		private bool _canMoveUp;
		private bool _canMoveDown;
		private bool _editButtonsVisible;

		public QuoteMenuPanelViewModel (QuoteMenuPanel panel, string currencySymbol)
		{
			this.Panel = panel;
			this.CurrencySymbol = currencySymbol;
		}

		public QuoteMenuPanel Panel {get; private set;}

		/// <summary>
		/// The getter is false for any panel that is not a PriceOptionQuoteMenuPanel. The setter
		/// writes straight into the panel's Selected flag.
		/// </summary>
		public bool IsChecked { 
			get {
				return Panel is PriceOptionQuoteMenuPanel && (Panel as PriceOptionQuoteMenuPanel).Selected;
			}
			set {
				if (value.Equals ((Panel as PriceOptionQuoteMenuPanel).Selected))
					return;
				(Panel as PriceOptionQuoteMenuPanel).Selected = value;

				RaisePropertyChanged ("IsChecked");
			}
		}

		public bool CanMoveUp { 
			get {
				return _canMoveUp;
			}
			set {
				// Returning early on an unchanged value keeps bound views from receiving redundant
				// change notifications; CanMoveDown and EditButtonsVisible follow the same
				// pattern.
				if (value.Equals (_canMoveUp))
					return;
				_canMoveUp = value;
				RaisePropertyChanged ("CanMoveUp");
			}
		}

		public bool CanMoveDown { 
			get {
				return _canMoveDown;
			}
			set {
				if (value.Equals (_canMoveDown))
					return;
				_canMoveDown = value;
				RaisePropertyChanged ("CanMoveDown");
			}
		}

		public bool EditButtonsVisible { 
			get {
				return _editButtonsVisible;
			}
			set {
				if (value.Equals (_editButtonsVisible))
					return;
				_editButtonsVisible = value;
				RaisePropertyChanged ("EditButtonsVisible");
			}
		}

		/// <summary>
		/// A price option panel whose Tag is null counts as Your Business, while the properties
		/// below test the Tag's type instead.
		/// </summary>
		public bool IsYourBusiness {
			get {
				return Panel is PriceOptionQuoteMenuPanel && (Panel as PriceOptionQuoteMenuPanel).Tag == null;
			}
		}

		public bool IsSpecialProject {
			get {
				return Panel is PriceOptionQuoteMenuPanel && (Panel as PriceOptionQuoteMenuPanel).Tag is SpecialProject;
			}
		}

		public bool IsProposal {
			get {
				return Panel is TotalQuoteMenuPanel;
			}
		}

		public bool IsMortgageReference {
			get {
				return Panel is PriceOptionQuoteMenuPanel && (Panel as PriceOptionQuoteMenuPanel).Tag is MortgageReference;
			}
		}

		public bool IsYourTax {
			get {
				return Panel is PriceOptionQuoteMenuPanel && (Panel as PriceOptionQuoteMenuPanel).Tag is YourTaxInternal;
			}
		}

		public string Title {
			get {
				return Panel.ButtonTitle;
			}
		}

		public string Price {
			get {
				var model = Panel as PriceOptionQuoteMenuPanel;
				// A non-price panel shows the symbol joined to "0.0" with no space. A price panel
				// adds a space and the "N" format, so 1234.5 with "$" gives "$ 1,234.50" under a
				// culture that uses commas for grouping.
				return model == null ? CurrencySymbol + "0.0" : (CurrencySymbol + " " + model.Value.ToString("N"));
			}
		}

		public bool Enabled {
			get {
				var model = Panel as PriceOptionQuoteMenuPanel;
				// Panels that are not price options are always reported as enabled.
				return model == null ? true : model.Enabled;
			}
		}

		public string CurrencySymbol {get; private set;}

		public void Delete ()
		{
			if (DeleteAction != null)
				DeleteAction (this);
		}

		public void MoveUp ()
		{
			// This is a no-op while CanMoveUp is false or no action is set; the assigned action
			// does the actual reordering.
			if (!CanMoveUp)
				return;
			if (MoveUpAction != null)
				MoveUpAction (this);
		}

		public void MoveDown ()
		{
			if (!CanMoveDown)
				return;
			if (MoveDownAction != null)
				MoveDownAction (this);
		}

		public Action<QuoteMenuPanelViewModel> DeleteAction {get; set;}

		public Action<QuoteMenuPanelViewModel> MoveDownAction {get; set;}

		public Action<QuoteMenuPanelViewModel> MoveUpAction {get; set;}
	}
}
