/*
 * Shows one options page as an overlay that fills a window, lists the page's fields in a table,
 * and raises ValueOfFieldChanged when a field reports a change. Setting Page copies the page's
 * fields, label and right header buttons into the view, and the Fields setter moves
 * PropertyChanged subscriptions from the old array to the new one. ShowPopupAsync attaches the
 * view and returns a task that Close completes, whether Close is called directly or through the
 * back button.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using System.Threading.Tasks;
using Lib.OSX.WeakSubscription;

namespace App.JalvaVan.OSX.Area.Options.FieldViews {
	[Register ( "PopupFieldListViewController" )]
	public class PopupFieldListViewController : CANibViewController {
		private OptionsPageViewModel _page;
		private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object> ();
		private readonly FieldTableViewSource _source = new FieldTableViewSource();

		public PopupFieldListViewController () : base ( typeof ( PopupFieldListView ) ) {
		}

		[Outlet]
		private Lib.OSX.HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		private NSTableView TableView { get; set; }

		void ReleaseDesignerOutlets () {
			if ( this.HeaderView != null ) {
				this.HeaderView.Dispose ();
				this.HeaderView = null;
			}
			if ( this.TableView != null ) {
				this.TableView.Dispose ();
				this.TableView = null;
			}
		}

		public event Action<PopupFieldListViewController, OptFieldViewModel> ValueOfFieldChanged;

		public override void AwakeFromNib () {
			base.AwakeFromNib ();

			this.HeaderView.LeftHeaderButtonViewModels = new Lib.OSX.HeaderButtonViewModel[] {
				new Lib.OSX.HeaderButtonViewModel( Lib.OSX.ButtonTypeEnum.GoBack, Weak.WeakAction ( this.GoBack ), true ),
			};

			this.TableView.Source = this._source;
		}

		/// <summary>
		/// HeaderView is used here without a null check, so Page must be set only after the nib has
		/// loaded and AwakeFromNib has run.
		/// </summary>
		public OptionsPageViewModel Page {
			get { return this._page; }
			set {
				this._page = value;
				if ( this._page != null ) {
					this.Fields = this._page.Fields;
					this.Title = this._page.Label;
					this.HeaderView.RightHeaderButtonViewModels = this._page.HeaderButtons;
				} else {
					this.Fields = null;
					this.Title = null;
					this.HeaderView.RightHeaderButtonViewModels = null;
				}
			}
		}

		public OptFieldViewModel [] Fields {
			get { return this._source.Fields; }
			private set {
				// Assigning the same array again only refreshes the table, and its existing
				// subscriptions are kept.
				if ( this._source.Fields == value ) {
					this.TableView?.ReloadData ();
					return;
				}

				if ( this._source.Fields != null ) {
					foreach ( OptFieldViewModel vm in this._source.Fields ) {
						vm.PropertyChanged -= this.OnValueOfFieldChanged;
					}
				}

				this._source.Fields = value;

				this.TableView?.ReloadData ();

				if ( this._source.Fields != null ) {
					foreach ( OptFieldViewModel vm in this._source.Fields ) {
						// Removing the handler before adding it leaves each view model with one
						// subscription from this controller, even when the array lists it twice.
						vm.PropertyChanged -= this.OnValueOfFieldChanged;
						vm.PropertyChanged += this.OnValueOfFieldChanged;
					}
				}
			}
		}

		/// <summary>
		/// Fires for every PropertyChanged notification of a subscribed field, whatever property
		/// name e carries.
		/// </summary>
		private void OnValueOfFieldChanged ( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
			this.ValueOfFieldChanged?.Invoke ( this, ( OptFieldViewModel ) sender );
		}

		public override void UpdateTitleView () {
			base.UpdateTitleView ();
			this.HeaderView.LabelTitle.StringValue = this.Title ?? string.Empty;
		}

		private void GoBack () {
			this.Close ();
		}

		/// <summary>
		/// The task source is created once, so after Close has completed it, later calls return the
		/// finished task and do not show the view again.
		/// </summary>
		public Task ShowPopupAsync ( NSWindow window ) {
			if ( this._tcs.Task.IsCompleted ) {
				return this._tcs.Task;
			}

			var windowContentView = window.ContentView;
			this.View.Frame = windowContentView.Bounds;
			this.View.AutoresizingMask = ViewHelper.FillResizeMask ();
			// Detaching first keeps the view from staying under a previous window when it is shown
			// again; the fill mask keeps it sized to the content view.
			this.View.RemoveFromSuperview ();
			windowContentView.AddSubview ( this.View );

			return this._tcs.Task;
		}

		public void Close () {
			this.View.RemoveFromSuperview ();
			// TrySetResult makes repeated Close calls harmless, because a second call does not
			// throw.
			this._tcs.TrySetResult ( null );
		}

		public object Tag { get; set; }
	}
}
