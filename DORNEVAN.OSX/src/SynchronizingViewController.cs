/*
 * Drives a sync screen that shows either a loading animation or a panel for resolving one
 * conflict. ResolveConflict stores a TaskCompletionSource and the conflict details, then switches
 * to the panel at once. A button click completes that task with a fixed ResolutionAction and
 * schedules a return to the animation 500 ms later. SyncView draws whichever state _synchronizing
 * holds. _hasDelaySyncView links the delayed and immediate paths, so an immediate switch cancels a
 * pending delayed one.
 */
using System;
using System.Threading.Tasks;
using AF.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreFoundation;
using MonoMac.Foundation;

namespace DORNEVAN.OSX
{
    public partial class SynchronizingViewController : NSViewController, IKnowViewLifeCircle
    {
        /// <summary>
        /// These fields are cached by ResolveConflict and read by SyncView only while the conflict
        /// panel is shown.
        /// </summary>
        private ConflictType _conflictType;
        private NSImage _pageIcon;
        private string _localSummary;
        private string _serverSummary;

        /// <summary>
        /// This is set while a delayed refresh is queued. SyncView clears it, so any direct refresh
        /// before the 500 ms pass turns the queued callback into a no-op, and a second delayed call
        /// cannot queue another.
        /// </summary>
        private bool _hasDelaySyncView;

        /// <summary>
        /// It starts true, so the SyncView call in AwakeFromNib shows the animation first.
        /// </summary>
        private bool _synchronizing = true;

        /// <summary>
        /// Only SetResult completes this. TrySetResult keeps the first click's answer and ignores
        /// later clicks.
        /// </summary>
        private TaskCompletionSource<ResolutionAction> _tcs;
        public SynchronizingViewController() : base("SynchronizingView", null)
        {
        }

        public new SynchronizingView View => (SynchronizingView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            View.LifeCircleObserver = this;
            SyncView();
        }

        public void ViewDidMoveToWindow(NSView view)
        {
        }

        public void ViewSizeChanged(NSView view)
        {
        }

        public void ViewDidLayout(NSView view)
        {
        }

        public void ViewWillLayout(NSView view)
        {
        }

        public void ResolveConflict(TaskCompletionSource<ResolutionAction> tcs, ConflictType type, IImage pageIcon,
            string localSummary,
            string serverSummary)
        {
            _tcs = tcs;
            _conflictType = type;
            // Only an OSXImage provides an NSImage. Null or any other IImage leaves both option
            // images empty.
            _pageIcon = pageIcon as OSXImage != null ? ((OSXImage) pageIcon).Image : null;

            _localSummary = localSummary;
            _serverSummary = serverSummary;
            SetViewAsSynchronizing(false);
        }

        private void SetViewAsSynchronizing(bool sync)
        {
            _synchronizing = sync;
            SyncView();
        }

        /// <summary>
        /// Only the latest value of _synchronizing counts. Several calls inside the 500 ms window
        /// update the value but redraw once, when the single posted callback runs.
        /// </summary>
        private void SetViewAsSynchronizingDelayed(bool sync)
        {
            _synchronizing = sync;
            if (_hasDelaySyncView)
                return;
            _hasDelaySyncView = true;
            PostDelay(500, () =>
            {
                if (_hasDelaySyncView)
                    SyncView();
            });
        }

        private void SyncView()
        {
            _hasDelaySyncView = false;

            if (_synchronizing)
            {
                ViewHostOptions.Hidden = true;
                AnimationImageView.Hidden = false;
                AnimationImageView.StartAnimation();
            }
            else
            {
                ViewHostOptions.Hidden = false;
                AnimationImageView.StopAnimation();
                ImageViewOptionSync1.Image = _pageIcon;
                ImageViewOptionSync2.Image = _pageIcon;

                TextFieldSumaryOptionSync1.StringValue = _localSummary ?? string.Empty;
                TextFieldSumaryOptionSync2.StringValue = _serverSummary ?? string.Empty;

                // Other conflict types keep whatever button titles were set before.
                switch (_conflictType)
                {
                    case ConflictType.Deleted:
                        ButtonAction1.AttributedTitle = CreateTitle("Delete local");
                        ButtonAction2.AttributedTitle = CreateTitle("Keep");
                        ButtonAction3.AttributedTitle = CreateTitle("Skip");
                        ButtonKeepBoth.AttributedTitle = CreateTitle("Keep both");
                        break;
                    case ConflictType.DataChanged:
                        ButtonAction1.AttributedTitle = CreateTitle("Keep local");
                        ButtonAction2.AttributedTitle = CreateTitle("Keep Server");
                        ButtonAction3.AttributedTitle = CreateTitle("Skip");
                        ButtonKeepBoth.AttributedTitle = CreateTitle("Keep both");
                        break;
                }
                ButtonAction1.Alignment = NSTextAlignment.Center;
                ButtonAction2.Alignment = NSTextAlignment.Center;
                ButtonAction3.Alignment = NSTextAlignment.Center;
                // Alignment is set on each button and on its cell as well.
                ButtonAction1.Cell.Alignment = NSTextAlignment.Center;
                ButtonAction2.Cell.Alignment = NSTextAlignment.Center;
                ButtonAction3.Cell.Alignment = NSTextAlignment.Center;
            }
        }

        /// <summary>
        /// Only the animation is stopped and hidden. A pending task or queued delayed refresh is
        /// left as it is.
        /// </summary>
        public void Close()
        {
            AnimationImageView.Hidden = true;
            AnimationImageView.StopAnimation();
        }

        /// <summary>
        /// The button titles are white, 14-point system font and centred.
        /// </summary>
        private static NSAttributedString CreateTitle(string title)
        {
            return new NSAttributedString(title, new NSStringAttributes
            {
                Font = NSFont.SystemFontOfSize(14),
                ForegroundColor = NSColor.White,
                ParagraphStyle = new NSMutableParagraphStyle
                {
                    Alignment = NSTextAlignment.Center
                }
            });
        }

        [Action("OnButtonAction1Clicked:")]
        private void OnButtonAction1Clicked(NSObject sender)
        {
            SetResult(ResolutionAction.KeepLocal);
        }

        [Action("OnButtonAction2Clicked:")]
        private void OnButtonAction2Clicked(NSObject sender)
        {
            SetResult(ResolutionAction.KeepServer);
        }

        [Action("OnButtonAction3Clicked:")]
        private void OnButtonAction3Clicked(NSObject sender)
        {
            SetResult(ResolutionAction.Skip);
        }

        [Action("OnButtonActionKeepBothClicked:")]
        private void OnButtonActionKeepBothClicked(NSObject sender)
        {
            SetResult(ResolutionAction.KeepBoth);
        }

        /// <summary>
        /// The return to the animation is queued before the task completes. If the awaiting code
        /// then calls ResolveConflict inline, that immediate SyncView clears the flag. The queued
        /// switch is then skipped, and the new conflict stays on screen.
        /// </summary>
        private void SetResult(ResolutionAction esolutionAction)
        {
            SetViewAsSynchronizingDelayed(true);
            _tcs?.TrySetResult(esolutionAction);
        }

        private static void PostDelay(int millisecondsDelay, Action action)
        {
            // Delays are raised to at least 1 ms and converted to nanoseconds, so 500 becomes
            // 500,000,000 ns. The action runs on the main queue, where UI updates are allowed.
            millisecondsDelay = Math.Max(1, millisecondsDelay);
            DispatchQueue.MainQueue.DispatchAfter(new DispatchTime(DispatchTime.Now, millisecondsDelay*1000000L), () => action());
        }
    }
}
