/*
 * Shows a synchronising overlay view inside an application's UI and asks that view to resolve sync
 * conflicts, running each step on the main thread. ResolveConflict and HideOverlay use the
 * controller that ShowOverlay creates.
 */
using System.Threading.Tasks;
using AF.Common;
using Lib.OSX;

namespace DORNEVAN.OSX
{
    public class OSXSynchronisationUserInterface : ISynchronisationUserInterface
    {
        /// <summary>
        /// Set by each ShowOverlay call. HideOverlay does nothing while it is null.
        /// </summary>
        private SynchronizingViewController _synchronizingVC;

        public OSXSynchronisationUserInterface()
        {
        }

        public void ShowOverlay(IUserInterface userInterface)
        {
            DebugUtils.WriteLine("ShowOverlay");

            ThreadHelper.EnsureInvokeOnMainThread(() =>
                {
                    // The UI must implement IOSXUserInterface; otherwise the cast throws.
                    var osxUserInterface = (IOSXUserInterface)userInterface;
                    _synchronizingVC = new SynchronizingViewController();
                    osxUserInterface.ShowAsOverlay(_synchronizingVC.View);
                });
        }

        public void HideOverlay(IUserInterface userInterface)
        {
            DebugUtils.WriteLine("HideOverlay");

            ThreadHelper.EnsureInvokeOnMainThread(() =>
                {
                    if (_synchronizingVC != null)
                    {
                        var osxUserInterface = (IOSXUserInterface)userInterface;
                        // The controller is closed before its view is removed from the overlay.
                        _synchronizingVC.Close();
                        osxUserInterface.HideOverlay(_synchronizingVC.View);
                    }
                });
        }

        public ResolutionAction ResolveConflict(ConflictType type, IImage pageIcon, string localSummary, string serverSummary)
        {
            DebugUtils.WriteLine("ResolveConflict");
            try
            {
                // The controller completes this source once a choice is made. The calling thread
                // blocks on Result until then.
                TaskCompletionSource<ResolutionAction> tcs = new TaskCompletionSource<ResolutionAction>();
                ThreadHelper.EnsureInvokeOnMainThread(() => _synchronizingVC.ResolveConflict(tcs, type, pageIcon, localSummary, serverSummary));
                return tcs.Task.Result;
            }
            catch
            {
                // Any exception, including a faulted task, resolves as Cancel.
                return ResolutionAction.Cancel;
            }
        }

        public void DisplayError(string message, int duration)
        {
        }

        internal void Destroy()
        {
        }
    }
}
