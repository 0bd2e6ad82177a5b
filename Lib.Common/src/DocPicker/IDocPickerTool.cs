using System;

namespace Lib.Common.DocPicker
{
    /// <summary>
    /// Represents a User Interface used to to show and manage file linked to a document
    /// </summary>
    public interface IDocPickerTool
    {
        /// <summary>
        /// Called when the user interface should begin
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="isWordFile">Indicating whether the user interface should expect a Word or PDF file to be provided and returned</param>
        /// <param name="uploadProvider">Provider method for file uploads</param>
        /// <param name="revertProvider">Provider method for reverting to the default document</param>
        /// <param name="downloadProvider">Provider method for file downloads</param>
        /// <param name="closeProvider">Provider method for closing the user interface</param>
        void Begin(string title, bool isWordFile, bool loadingEnabled, bool uploadEnabled, bool revertEnabled, bool downloadEnabled, Action<string> uploadProvider, Action revertProvider, Func<string> downloadProvider, Action closeProvider);

        /// <summary>
        /// Called to run the supplied action on the user interface thread
        /// </summary>
        /// <param name="action">Action to be run</param>
        void RunOnUIThread(Action action);

        /// <summary>
        /// Called the show the supplied URL as a file
        /// </summary>
        /// <param name="url">URL to show document</param>
        /// <param name="canRevert">Whether the revert button should be enabled</param>
        /// <param name="canUpload">Whether the upload button should be enabled</param>
        /// <param name="canDownload">Whether the download button should be enabled</param>
        void ShowFile(string url, bool canRevert, bool canUpload, bool canDownload);

        /// <summary>
        /// Called to toggle the state of the busy indicator
        /// </summary>
        /// <param name="enabled">Whether the busy indicator should be visible</param>
        void ShowBusyIndicator(bool enabled);

        /// <summary>
        /// Called to show the supplied message with the supplied title and a confirm button
        /// <param name="title">Title to display</param>
        /// <param name="message">Message to display</param>
        /// </summary>
        void ShowConfirm(string title, string message, Action completion);

        /// <summary>
        /// Called to show a message at the bottom of the window
        /// </summary>
        /// <param name="message">Message</param>
        void ShowMessage(string message);

        /// <summary>
        /// Called to show an error message, this will always display even when other messages will not - typically in the center of the interface
        /// </summary>
        /// <param name="errorMessage">Message</param>
        void ShowScreenError(string errorMessage);

    }
}
