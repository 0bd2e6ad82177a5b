/*
 * Top-level view contract: Start receives the application object and Stop ends the view, while the
 * other members show or hide the view and alerts. AskUser passes the chosen option's index to a
 * callback.
 */
using AF.Common;
using Lib.Common;

namespace App.RP.Common
{
    public interface IRPUserInterface : IUserInterface, IModalUserInterface
    {
        IImage GetApplicationIcon(bool disabled);

        void Start(IRPApplication application);
        void Stop();

        void Show();
        void Hide();

        void ShowAlert(string message);
        void HideAlert();

        void AskUser(string title, string[] options, System.Action<int> completeAction);
    }
}
