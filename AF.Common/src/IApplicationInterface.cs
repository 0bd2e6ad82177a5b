using System;

namespace AF.Common
{
    /// <summary>
    /// The services the framework gives a module: the other modules, the user, pages,
    /// synchronisation and documents.
    /// </summary>
    public interface IApplicationInterface
    {
        /// <summary>
        /// The loaded modules; the first is always the dashboard.
        /// </summary>
        IApplication[] Applications { get; }

        int[] GetFeatures(IApplication app);

        void ActivateApplication(IApplication app);

        void DeactivateApplication(IApplication app);

        void Logout();

        void Synchronise(IApplication app, bool silent, string[] forceOverwritePaths, Guid[] appIds);

        /// <summary>
        /// Returns null when the page does not exist.
        /// </summary>
        T PageRead<T>(IApplication app, string path) where T : Page, new();

        void PageWrite(IApplication app, string path, Page page, string summary);

        string[] PageEnumerate(IApplication app, string pathPrefix);

        bool PageExists(IApplication app, string path);

        void PageDelete(IApplication app, string path);

        UserPreferencesPage UserPreferences { get; set; }

        string UserSessionToken { get; }

        string UserName { get; }

        string UserCompanyName { get; }

        string UserDivisionName { get; }

        string UserDivisionAddress { get; }

        string UserDivisionWorkTelephone { get; }

        int UserCountryId { get; }

        int UserDivisionId { get; }

        /// <summary>
        /// Returns the local file of a cached document, or null when it is not cached.
        /// </summary>
        string GetCachedDocumentFile(int documentId);

        void SetCachedDocuments(IApplication app, int[] documentIds);

        TemplateDocumentInfo GetTemplateDocumentInfo(int documentId);

        TemplateDocumentInfo UploadTemplateDocument(int documentId, string localFilePath);

        TemplateDocumentInfo RevertTemplateDocument(int documentId);
    }
}
