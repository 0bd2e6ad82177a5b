/*
 * The top-level screen contract: Start takes the application it reports to, and the other members
 * show or hide the view and alerts or schedule a delayed callback.
 */
using System;

using Lib.Common;

namespace App.JalvaVan.Common
{
    public interface IJalvaVanUserInterface : AF.Common.IUserInterface, IModalUserInterface
    {
        AF.Common.IImage GetApplicationIcon(bool disabled);
        void Start(IJalvaVanApplication jalvaVan);
        void Stop();

        void Show();
        void Hide();

        void ShowAlert(string message);
        void HideAlert();
        void DelayCallBack(int seconds, Action complete);
    }
}
