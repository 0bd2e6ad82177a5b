using System;

namespace AF.Common
{
    /// <summary>
    /// The host: windows, module discovery, local files and the framework web service. File paths
    /// are "u/..." for the user's files and "s/..." for shared ones. The Core* calls block until
    /// the service answers and never throw; they return null or false on failure.
    /// </summary>
    public interface IPlatform
    {
        void UIShowAlert(string message);

        void UIHideAlert();

        void UIShowLogin();

        void UIHideLogin();

        /// <summary>
        /// Returns null when the modules cannot be loaded; otherwise the dashboard comes first.
        /// </summary>
        IApplication[] PlatformGetApplications();

        ISynchronisationUserInterface PlatformDisplaySynchronisationUserInterface();

        void PlatformDestroySynchronisationUserInterface(ISynchronisationUserInterface syncUI);

        void PlatformShutdown();

        void PlatformDebug(string debug);

        bool PlatformCapabilityMultipleWindows { get; }

        void FileWrite(string path, byte[] bytes);

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        byte[] FileRead(string path);

        bool FileExists(string path);

        /// <summary>
        /// Lists the files under a folder, or the files whose name starts with the last segment.
        /// </summary>
        string[] FileEnumerate(string path);

        void FileDelete(string path);

        string FilePath(string path);

        CoreLoginResult CoreLogin(string emailAddress, string password);

        bool CoreValidateSession(string token);

        bool CoreRecordFeatureUsage(string token, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes);

        bool CoreOnline(out bool badVersion);

        ServerPageSummary[] CoreSynchronisePhase1(string token, Guid[] appIds);

        ServerSync CoreSynchronisePhase2(string token, ServerPage[] copyToServer, int[] deleteFromServer, int[] copyToLocal);

        CachedDocumentSummary[] CoreGetDocumentSummaries(string token, int[] documentIds);

        byte[] CoreGetBlobDocument(string blobUrl);

        bool CorePutBlobDocument(string blobUrl, string localFilename);

        TemplateDocumentInfo CoreQueryTemplateDocument(string token, int documentId);

        TemplateDocumentUpload CoreBeginUploadTemplateDocument(string token, int documentId, string localFilename);

        string CoreEndUploadTemplateDocument(string token, int documentId, string temporaryUrl);

        TemplateDocumentInfo CoreRevertTemplateDocument(string token, int documentId);
    }
}
