/*
 * Top-level view contract: start with an IITPApplication or stop, show or hide, supply the icon,
 * ask for a duplicate option via callback, and show alerts.
 */
using App.ITP.Common.Externals;
using AF.Common;
using Lib.Common;
using System;

namespace App.ITP.Common
{
    public interface IITPUserInterface: IUserInterface, IModalUserInterface
    {
        IImage GetApplicationIcon(bool disabled);

        void Start(IITPApplication itp);
        void Stop();

        void Show();

        void Hide();

        void AskUser(string title, DuplicateOption[] options, Action<DuplicateOption> completeAction);
        void ShowAlert(string message);
        void HideAlert();

    }
}
