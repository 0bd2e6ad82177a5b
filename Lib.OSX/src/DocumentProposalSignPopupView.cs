/*
 * An overlay form for bank details and a drawn signature. ShowAsync fills the fields from an
 * optional model, covers the window's content view and returns a task. The header's Back button
 * resolves that task with null and removes the overlay. Commit resolves it with a new model built
 * from the current field values and the canvas image. The sort-code and account-number fields are
 * cut down to digits on every change, capped at 6 and 8 characters respectively.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.Foundation;
using AF.Common;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
    [Register("DocumentProposalSignPopupView")]
    public partial class DocumentProposalSignPopupView : CANibContentView
    {
        private TaskCompletionSource<DocumentProposalSignViewModel> _tcs;

        public DocumentProposalSignPopupView(NSColor appColor) {
            HeaderView.BackgroundColor = appColor;
        }

        protected override void LoadContentView() {
            WantsLayer = true;
            base.LoadContentView();
        }

        public override void AwakeFromNib() {
            base.AwakeFromNib();
            HeaderView.LeftHeaderButtonViewModels = new [] {
                new HeaderButtonViewModel(ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction(new Action(Close)), true),
            };
            HeaderView.RightHeaderButtonViewModels = new [] {
                new HeaderButtonViewModel(ButtonTypeEnum.Commit, Lib.OSX.WeakSubscription.Weak.WeakAction(new Action(Commit)), true),
            };
            HeaderView.LabelTitle.StringValue = "Proposal Details";
            TextFieldBranchSortCode.Changed += (object sender, EventArgs e) => ConstraintNumberValue(sender, 6);
            TextFieldBankBuidingSocietyAccountNumber.Changed += (object sender, EventArgs e) => ConstraintNumberValue(sender, 8);
        }

        public void Close() {
            Close(null);
        }

        public Task<DocumentProposalSignViewModel> ShowAsync(NSWindow window, DocumentProposalSignViewModel modal = null) {
            ReloadData(modal);
            // Each call creates a new completion source, which Close later resolves.
            _tcs = new TaskCompletionSource<DocumentProposalSignViewModel>();
            var parent = window.ContentView;
            Frame = parent.Bounds;
            AutoresizingMask = Lib.OSX.AppCore.ViewHelper.FillResizeMask();
            parent.AddSubview(this);
            return _tcs.Task;
        }

        void ReloadData(DocumentProposalSignViewModel modal) {
            // A null model is replaced with a blank one, and any null property is shown as an
            // empty string.
            if (modal == null) {
                modal = new DocumentProposalSignViewModel();
            }
            TextFieldNameOfHolder.StringValue = modal.BankAccountName ?? string.Empty;
            TextFieldBankBuidingSocietyAccountNumber.StringValue = modal.BankAccountNumber ?? string.Empty;
            TextFieldBranchSortCode.StringValue = modal.BankAccountSortCode ?? string.Empty;
            TextFieldBankBuidingSocietyAdress.Value = modal.BankAddress ?? string.Empty;
            TextFieldBankBuidingSocietyName.StringValue = modal.BankName ?? string.Empty;
            // The canvas is cleared, so a signature from an earlier show does not carry over.
            CanvasView.ClearImage();
        }

        static void ConstraintNumberValue(object sender, int maxCount) {
            var textField = sender as NSTextField;
            // Changed can deliver a notification instead of the field itself. In that case the
            // field is taken from the notification's Object.
            if (sender is NSNotification) {
                textField = (NSTextField)((NSNotification)sender).Object;
            }
            if (textField == null) {
                return;
            }
            var text = textField.StringValue;
            var newText = new StringBuilder();
            foreach (char c in text) {
                if (Char.IsNumber(c)) {
                    newText.Append(c);
                }
            }
            text = newText.ToString();
            if (text.Length > 0) {
                // Example: "12-34-56-78" filters to "12345678", which a sort-code limit of 6 cuts
                // to "123456".
                text = text.Substring(0, Math.Min(text.Length, maxCount));
            }
            // The text is written back only when filtering actually changed it.
            if (textField.StringValue == text) {
                return;
            }
            textField.StringValue = text;
        }

        void Close(DocumentProposalSignViewModel viewModel) {
            // The view is removed before the result is set, so code awaiting the task finds the
            // overlay already gone.
            RemoveFromSuperview();
            _tcs.TrySetResult(viewModel);
        }

        void Commit() {
            Close(new DocumentProposalSignViewModel {
                BankAccountName = TextFieldNameOfHolder.StringValue,
                BankAccountNumber = TextFieldBankBuidingSocietyAccountNumber.StringValue,
                BankAccountSortCode = TextFieldBranchSortCode.StringValue,
                BankAddress = TextFieldBankBuidingSocietyAdress.Value,
                BankName = TextFieldBankBuidingSocietyName.StringValue,
                ImageSignature = GetSignature()
            });
        }

        IImage GetSignature() {
            var image = CanvasView == null ? null : CanvasView.ToImage();
            return new OSXImage(image);
        }
    }
}
