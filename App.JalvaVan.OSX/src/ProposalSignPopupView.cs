/*
 * A popup that collects bank account details and a drawn signature, then hands them back through a
 * task. ShowAsync stretches the view over a window's content view and returns that task. The Done
 * button completes the task with the entered details, and Cancel completes it with null; in both
 * cases the view is removed first. As the user types, the sort code and account number fields are
 * filtered to digits and capped in length.
 */
using System;

using AF.Common;

using Lib.Common;
using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;

using System.Linq;

namespace App.JalvaVan.OSX
{
    [Register("ProposalSignPopupView")]
    public class ProposalSignPopupView
        : CANibContentView
    {
        /// <summary>
        /// One completion source per instance. TrySetResult ignores later calls, so only the first
        /// close outcome reaches the caller, and showing the same view again returns a task that
        /// has already finished.
        /// </summary>
        private readonly System.Threading.Tasks.TaskCompletionSource<ProposalSignViewModel> _tcs =
            new System.Threading.Tasks.TaskCompletionSource<ProposalSignViewModel>();

        public ProposalSignPopupView()
        {
        }
        protected override void LoadContentView()
        {
            WantsLayer = true;
            base.LoadContentView();
        }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Cancel ends the popup with a null result, while Done builds the result from the
            // fields.
            HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[]
                {
                    new HeaderButtonViewModel(
                        ButtonTypeEnum.Cancel,
                        Lib.OSX.WeakSubscription.Weak.WeakAction(Close),
                        isEnabled: true)
                };
            HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]
                {
                    new HeaderButtonViewModel(
                        ButtonTypeEnum.Done,
                        Lib.OSX.WeakSubscription.Weak.WeakAction(Commit),
                        isEnabled: true)
                };
            HeaderView.LabelTitle.StringValue = "Proposal Details";
            // The sort code is capped at 6 digits and the account number at 8.
            TextFieldBranchSortCode.Changed += (sender, e) => ConstraintNumberValue(sender, 6);
            TextFieldBankBuidingSocietyAccountNumber.Changed += (sender, e) => ConstraintNumberValue(sender, 8);
        }
        private static void ConstraintNumberValue(object sender, int maxCount)
        {
            // The sender may be the text field itself or a notification whose Object is the field;
            // both cases are handled.
            var tf = sender as NSTextField;
            if (sender is NSNotification)
                tf = (NSTextField)((NSNotification)sender).Object;
            if (tf == null)
                return;
            var stringValue = tf.StringValue;
            var sb = new System.Text.StringBuilder();
            // Char.IsNumber also accepts other Unicode numeric characters, such as fractions or
            // superscripts, not only 0 to 9.
            foreach (var ch in stringValue)
            {
                if (Char.IsNumber(ch))
                    sb.Append(ch);
            }
            stringValue = sb.ToString();
            // For example, "12-34-56-7" with a limit of 6 becomes "1234567" and then "123456".
            if (stringValue.Length > 0)
                stringValue = stringValue.Substring(0, Math.Min(stringValue.Length, maxCount));
            // The field is left untouched when filtering removed nothing.
            if (tf.StringValue == stringValue)
                return;
            tf.StringValue = stringValue;
        }

        public void Close()
        {
            Close(viewModel: null);
        }
        /// <summary>
        /// The empty override consumes scroll events so they are not passed on.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
        }
        /// <summary>
        /// Mouse-down is likewise consumed while the popup is shown.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
        }
        private void Close(ProposalSignViewModel viewModel)
        {
            // The view leaves the window before the awaiting caller's task is completed.
            RemoveFromSuperview();
            _tcs.TrySetResult(viewModel);
        }
        public System.Threading.Tasks.Task<ProposalSignViewModel> ShowAsync(
            NSWindow window)
        {
            var parent = window.ContentView;
            // The view takes the parent's full bounds and the helper's resize mask, so it covers
            // the whole content area.
            Frame = parent.Bounds;
            AutoresizingMask = ViewHelper.FillResizeMask();
            parent.AddSubview(this);
            return _tcs.Task;
        }

        private void Commit()
        {
            // The values are taken as typed, with no further checks beyond the digit filtering on
            // two fields.
            Close(new ProposalSignViewModel
            {
                BankAccountName = TextFieldNameOfHolder.StringValue,
                BankAccountNumber = TextFieldBankBuidingSocietyAccountNumber.StringValue,
                BankAccountSortCode = TextFieldBranchSortCode.StringValue,
                BankAddress = TextFieldBankBuidingSocietyAdress.Value,
                BankName = TextFieldBankBuidingSocietyName.StringValue,
                ImageSignature = GetSignature(),
            });
        }

        private IImage GetSignature()
        {
            // When the canvas outlet is null, an OSXImage is still built around a null image, so
            // ImageSignature itself is never null.
            var img = CanvasView != null ? CanvasView.ToImage() : null;
            return new OSXImage(img);
        }

        #region NibDesigner
        [Outlet]
        ProposalSignCanvasView CanvasView { get; set; }
        [Outlet]
        HeaderButtonsView HeaderView { get; set; }
        [Outlet]
        NSTextField TextFieldBankBuidingSocietyAccountNumber { get; set; }
        [Outlet]
        NSTextView TextFieldBankBuidingSocietyAdress { get; set; }
        [Outlet]
        NSTextField TextFieldBankBuidingSocietyName { get; set; }
        [Outlet]
        NSTextField TextFieldBranchSortCode { get; set; }
        [Outlet]
        NSTextField TextFieldNameOfHolder { get; set; }
        /// <summary>
        /// Disposes each outlet that is set and clears it, so later access sees null instead of a
        /// disposed object.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (HeaderView != null)
            {
                HeaderView.Dispose();
                HeaderView = null;
            }
            if (TextFieldBankBuidingSocietyAccountNumber != null)
            {
                TextFieldBankBuidingSocietyAccountNumber.Dispose();
                TextFieldBankBuidingSocietyAccountNumber = null;
            }
            if (TextFieldBankBuidingSocietyAdress != null)
            {
                TextFieldBankBuidingSocietyAdress.Dispose();
                TextFieldBankBuidingSocietyAdress = null;
            }
            if (TextFieldBankBuidingSocietyName != null)
            {
                TextFieldBankBuidingSocietyName.Dispose();
                TextFieldBankBuidingSocietyName = null;
            }
            if (TextFieldBranchSortCode != null)
            {
                TextFieldBranchSortCode.Dispose();
                TextFieldBranchSortCode = null;
            }
            if (TextFieldNameOfHolder != null)
            {
                TextFieldNameOfHolder.Dispose();
                TextFieldNameOfHolder = null;
            }
            if (CanvasView != null)
            {
                CanvasView.Dispose();
                CanvasView = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the popup's result as plain text fields plus the signature image; sort code and
    /// account number hold only the digits left after filtering.
    /// </summary>
    public class ProposalSignViewModel
    {
        public ProposalSignViewModel()
        {
        }
        public string BankName { get; set; }
        public string BankAddress { get; set; }
        public string BankAccountName { get; set; }
        public string BankAccountSortCode { get; set; }
        public string BankAccountNumber { get; set; }
        public IImage ImageSignature { get; set; }
    }
}
