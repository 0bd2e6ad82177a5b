/*
 * Shows a looping loading animation by swapping this view's image through twelve numbered frames,
 * driven by a repeating timer on the main run loop. StartAnimation replaces any running timer with
 * one that fires every 0.05 s, so a full cycle takes 0.6 s. Each tick advances the shared frame
 * counter and sets the image on the main thread. StopAnimation invalidates the timer, and hiding
 * the view calls it too.
 */
using System;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace DORNEVAN.OSX
{
    [Register("AnimationImageView")]
    public class AnimationImageView : NSImageView
    {
        private const string _imageTemplate = "sync_loading_0{0}@2x.png";
        private const int _count = 12;
        private int _counter;
        private NSTimer _nsTimer;

        public AnimationImageView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public AnimationImageView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
           
        }

        private void CheckStatus()
        {
            // The counter runs from 1 to 12 and then wraps to 1. StartAnimation does not reset it,
            // so a restarted animation carries on from the frame after the last one shown.
            _counter++;
            if (_counter > _count)
            {
                _counter = 1;
            }
            var code = _counter < 10 ? $"0{_counter}" : _counter.ToString();

            InvokeOnMainThread(() =>
            {
                var imgName = string.Format(_imageTemplate, code);
                Image = NSImage.ImageNamed(imgName);
            });
        }

        public override void ViewDidHide()
        {
            base.ViewDidHide();
            StopAnimation();
        }

        public void StartAnimation()
        {
            // Stopping first means repeated starts never leave a second timer running.
            StopAnimation();
            _nsTimer =
                NSTimer.CreateRepeatingTimer(0.05f, () =>
                {
                    CheckStatus();
                });
            NSRunLoop.Main.AddTimer(_nsTimer, NSRunLoopMode.Default);
        }

        public void StopAnimation()
        {
            if (_nsTimer != null)
            {
                _nsTimer.Invalidate();
                _nsTimer = null;
            }
        }
    }
}
