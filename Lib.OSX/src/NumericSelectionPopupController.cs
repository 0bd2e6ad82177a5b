/*
 * Presents a NumericFieldSingleView as an overlay that fills a window's content view, with a
 * description label and a header commit button. ShowAsync attaches the view, optionally binds a
 * field and returns a task. The commit button runs Commit, which completes that task and detaches
 * the view. The task result is always null, so callers read the chosen number from Field after
 * awaiting.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using System.Threading.Tasks;
using Lib.OSX.WeakSubscription;

namespace Lib.OSX
{
    [Register("NumericSelectionPopupController")]
	public class NumericSelectionPopupController : CANibViewController
	{
	    private TaskCompletionSource<object> _tcs;
	    private string _selectionDescription;

		public NumericSelectionPopupController () : base (typeof (NumericSelectionPopup), null)
		{
		}

		#region Outlets

	    [Outlet]
	    public NumericFieldSingleView FieldView { get; private set; }

        [Outlet]
        public HeaderButtonsView HeaderView { get; private set; }

        [Outlet]
        NSTextField TextFieldDescription { get; set; }

	    #endregion


        void ReleaseDesignerOutlets ()
		{
			if (FieldView != null) {
				FieldView.Dispose ();
				FieldView = null;
			}

		    if (HeaderView != null) {
		        HeaderView.Dispose ();
		        HeaderView = null;
		    }

            if (TextFieldDescription != null) {
                TextFieldDescription.Dispose ();
                TextFieldDescription = null;
            }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

            // The commit action is passed through Weak.WeakAction and is the only header button on
            // the right.
            HeaderView.RightHeaderButtonViewModels = new[] {
                new HeaderButtonViewModel (ButtonTypeEnum.Commit, Weak.WeakAction (Commit), true)
            };
        }

        private void Commit ()
        {
            // TrySetResult leaves an already completed task alone, so a second commit does not
            // throw. The view is removed even when no show is pending.
            if (_tcs != null) {
                _tcs.TrySetResult (null);
            }
            View.RemoveFromSuperview ();
        }

        public string SelectionDescription {
	        get {
	            return _selectionDescription;
	        }
	        set {
	            // A repeated non-null value is skipped, but null always goes through and is stored
	            // and shown as an empty string.
	            if (value != null && _selectionDescription == value) {
	                return;
	            }

	            _selectionDescription = value ?? string.Empty;
                TextFieldDescription.StringValue = _selectionDescription;
	        }
	    }

        public Task ShowAsync (NSWindow window, NumericField field=null)
	    {
	        var contentView = window.ContentView;

            var view = View;
            // The overlay takes the full content bounds and, with the fill resize mask, keeps
            // filling them as the window resizes.
            view.Frame = contentView.Bounds;
            view.AutoresizingMask = ViewHelper.FillResizeMask ();
            contentView.AddSubview(view);

            // Passing no field keeps whatever field was bound before.
            if (field != null) {
                Field = field;
            }

            // One task source is shared by every call until a commit completes it; the next show starts a new one.
            if (_tcs == null || _tcs.Task.IsCompleted) {
                _tcs = new TaskCompletionSource<object> ();
            }

	        return _tcs.Task;
	    }

        #region Properties

        public NumericField Field {
            get {
                return (NumericField) FieldView.Field;
            }
            set {
	            FieldView.BindField (value);
            }
        }

        #endregion
        #region Reactions

        public override void UpdateTitleView ()
        {
            base.UpdateTitleView ();

            if (HeaderView.LabelTitle != null) {
                // A null Title writes an empty string to the header label.
                HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
            }
        }
	    #endregion
	}
}
