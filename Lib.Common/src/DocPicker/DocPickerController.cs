/*
 * Drives a document picker window: Execute gives the UI the upload, revert, download and close
 * callbacks, starts loading the document's info in the background, and returns a task that
 * finishes only when the UI calls the close callback. Server calls for loading, upload and revert
 * go through CallAPI, which shows the busy indicator and runs the call off the UI thread. ShowFile
 * then hides the indicator, takes the document id from the returned info and pushes the file and
 * button states to the UI. The document id field is shared state: load, upload and revert can
 * replace it, and close reports its latest value.
 */
using AF.Common;
using System;
using System.Threading.Tasks;

namespace Lib.Common.DocPicker
{

    public class DocPickerController
    {
        private IApplicationInterface _aI;
        private IDocPickerTool _uI;
        private int _documentId;
        private TaskCompletionSource<int> _tcs;

        public DocPickerController(IApplicationInterface aI, IDocPickerTool uI)
        {
            _aI = aI;
            _uI = uI;
        }

        public Task<int> Execute(string title, int documentId, bool isWordFile)
        {
            _tcs = new TaskCompletionSource<int>();
            _documentId = documentId;

            // Starts with loading on and upload, revert and download off; ShowFile later sends the
            // button states for the loaded document.
            _uI.Begin(title, isWordFile, true,false,false,false, UploadProvider, RevertProvider, DownloadProvider, CloseProvider);
            StartLoadingFile();

            return _tcs.Task;
        }

        private void StartLoadingFile()
        {
            CallAPI(() =>
            {
                TemplateDocumentInfo documentInfo = _aI.GetTemplateDocumentInfo(_documentId);
                ShowFile(documentInfo);
            });
        }

        private void UploadProvider(string localFilePath)
        {
            CallAPI(() =>
            {
                TemplateDocumentInfo documentInfo = _aI.UploadTemplateDocument(_documentId, localFilePath);
                ShowFile(documentInfo);
            });
        }

        private void RevertProvider()
        {
            // The revert call runs only from the confirm callback, so nothing reaches the server
            // unless the user accepts.
            _uI.ShowConfirm("Revert Warning", "Reverting to the previous document will destroy the current document and cannot be undone. Are you sure?", () =>
            {
                CallAPI(() =>
                {
                    TemplateDocumentInfo documentInfo = _aI.RevertTemplateDocument(_documentId);
                    ShowFile(documentInfo);
                });
            });
        }

        private void ShowFile(TemplateDocumentInfo documentInfo)
        {
            _uI.RunOnUIThread(() => _uI.ShowBusyIndicator(false));
            if (documentInfo != null)
            {
                // The returned id replaces the tracked one, so later download, revert and close
                // calls use it.
                _documentId = documentInfo.DocumentId;
                _uI.RunOnUIThread(() =>
                {
                    // Download needs a linked id and a non-empty file name. Example: DocumentId 42
                    // with PDFTempFilename "" gives canDownload false and the "Content not
                    // suitable for linking" error; id 0 reports "Document not linked" whatever the
                    // file name.
                    _uI.ShowFile(documentInfo.PDFTempFilename, documentInfo.CanRevert, documentInfo.CanUpload,_documentId > 0 && !String.IsNullOrEmpty(documentInfo.PDFTempFilename));
                    if (_documentId == 0)
                        _uI.ShowScreenError("Document not linked");
                    else if (documentInfo.PDFTempFilename == "")
                        _uI.ShowScreenError("Content not suitable for linking");
                    else if (documentInfo.PDFTempFilename == null)
                        _uI.ShowScreenError("No document");
                });
            }
            else
            {
                _uI.RunOnUIThread(() =>
                {
                    _uI.ShowFile(null, false, false,false);
                    _uI.ShowScreenError("No document");
                });
            }
        }

        private string DownloadProvider()
        {
            // Runs on the calling thread without CallAPI, so no busy indicator is shown; an empty
            // or null name is still returned after the message.
            string filename = _aI.GetCachedDocumentFile(_documentId);
            if (String.IsNullOrEmpty(filename))
            {
                _uI.ShowMessage("This document is not currently cached");
            }
            return filename;
        }

        private void CloseProvider()
        {
            // Completes the task from Execute with the current id, which can differ from the id
            // passed in once an upload or revert returned another one.
            _tcs.SetResult(_documentId);
        }

        /// <summary>
        /// async void: exceptions from the action are not returned to any caller; they clear the
        /// busy indicator and are shown as a screen error.
        /// </summary>
        private async void CallAPI(Action action)
        {
            // A null action does nothing at all, not even toggling the busy indicator.
            if (action != null)
            {
                _uI.RunOnUIThread(() => _uI.ShowBusyIndicator(true));
                try
                {
                    // On success the busy indicator is cleared by ShowFile inside the action, not
                    // here; only the failure path clears it itself.
                    await Task.Run(action);
                }
                catch (Exception ex)
                {
                    _uI.RunOnUIThread(() =>
                    {
                        _uI.ShowBusyIndicator(false);
                        _uI.ShowScreenError(ex.Message);
                    });
                }
            }
        }

        private bool GetDownloadable()
        {
            return _documentId > 0;
        }
        
    }
}
