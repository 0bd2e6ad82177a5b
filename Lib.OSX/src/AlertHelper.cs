/*
 * Wraps NSAlert for the app's common dialogs. These are a delete confirmation, plain and critical
 * messages shown either as a window sheet or as an application-modal alert, and yes/no
 * confirmations that report the answer through a callback. Answers are read from the NSAlert
 * return code, where 1000 means the first button added.
 */
using System;

using MonoMac.AppKit;

namespace Lib.OSX
{
    public static class AlertHelper
    {
        public static bool ShowDeleteWarning<TClass>(NSWindow window,SelectionItemViewModel<TClass>[] viewModels) where TClass : class, new()
        {
            string message;
            // One item is named, more are counted; three ticked rows give "delete these 3 items?".
            if(viewModels.Length == 1)
            {
                message = string.Format("Are you sure you want to delete {0}?", viewModels[0].Name);            
            }
            else
            {
                message = string.Format("Are you sure you want to delete these {0} items?", viewModels.Length);
            }
            
            var warning = new NSAlert();
            warning.MessageText = message;
            warning.AlertStyle = NSAlertStyle.Warning;
            warning.AddButton("Cancel");
            warning.AddButton("Ok");
            // Cancel was added first, so it returns 1000; any other result, the Ok button, returns
            // true.
            var result = warning.RunSheetModal(window);
            return result != 1000;        
        }

        public static void ShowMessage(string message, NSWindow window = null)
        {
            var alert = new NSAlert();
            alert.MessageText = message;
            alert.AddButton("Ok");
            if (window == null)
            {
                alert.RunModal();
            }
            else {
                alert.RunSheetModal(window);
            }
        }
        
        /// <summary>
        /// Adds no buttons, so NSAlert shows its default one; the callback runs after the alert
        /// closes, however it was dismissed.
        /// </summary>
        public static void ShowMessage(string title,string message, Action callbackOk = null, NSWindow window = null)
        {
            var alert = new NSAlert();
            alert.MessageText = title;
            alert.InformativeText = message;
            alert.AlertStyle = NSAlertStyle.Critical;
            if (window == null)
            {
                alert.RunModal();
            }
            else {
                alert.RunSheetModal(window);
            }
            
            if(callbackOk != null)
            {
                callbackOk();
            }
        }
                
        public static void ShowAlertConfirm(string title,string message,Action callBackOK, NSWindow window = null)
        {
            // Adapts the Action to the bool overload, calling it only on a Yes answer.
            ShowAlertConfirm(title, message, delegate(bool result) {
                if(result)
                {
                    callBackOK();
                }
            }, window);
        }

        public static void ShowAlertConfirm(string title, string message, Action<bool>  callBack, NSWindow window = null)
        {
            var alert = new NSAlert();
            alert.MessageText = title;
            alert.InformativeText = message;
            alert.AlertStyle = NSAlertStyle.Critical;
            alert.AddButton("Yes");
            alert.AddButton("No");
            
            // Yes is the first button, so a return of 1000 reaches the callback as true and
            // anything else as false.
            var result = alert.RunModal();
            if (callBack != null)
            {
                callBack(result == 1000);
            }
        }
       
    }
}
