// Stand-in for the Application Framework web service (the real one can't be had): the eleven operations,
// each checking the session token it is given; an unknown token gets the operation's failure value.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using AFCoreLib.ApplicationFrameworkService;

namespace ApplicationFrameworkService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ApplicationFrameworkService : IApplicationFrameworkService
    {
        // The OSX client sends version 7 (020 OSXPlatform.CoreOnline).
        const int OSXVersion = 7;

        readonly DataStore _store;
        readonly DocumentStore _documents;

        public ApplicationFrameworkService(DataStore store, DocumentStore documents)
        {
            _store = store;
            _documents = documents;
        }

        public bool Online(ApplicationFrameworkServicePlatformType platformType, int versionNumber)
        {
            return platformType == ApplicationFrameworkServicePlatformType.OSX && versionNumber == OSXVersion;
        }

        public AFLoginDTO Login(string emailAddress, string password)
        {
            string token;
            var user = _store.Login(emailAddress, password, out token);
            if (user == null)
                return new AFLoginDTO() { Error = "The email address or password is not correct." };
            return new AFLoginDTO()
                {
                    Token = token,
                    Name = user.Name,
                    CompanyName = user.CompanyName,
                    DivisionName = user.DivisionName,
                    DivisionAddress = user.DivisionAddress,
                    DivisionWorkTelephone = user.DivisionWorkTelephone,
                    SectorId = user.SectorId,
                    DivisionId = user.DivisionId,
                    ContactId = user.ContactId,
                    CountryId = user.CountryId,
                    CompanyId = user.CompanyId,
                    AppFeatures = new ObservableCollection<AppFeatureDTO>(user.Features)
                };
        }

        public bool ValidateSession(string token)
        {
            return _store.UserForToken(token) != null;
        }

        public void RecordFeatureUsage(string token, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes)
        {
            var user = _store.UserForToken(token);
            if (user == null)
                throw new FaultException("The session is not valid.");
            if (appIds.Length != featureCodes.Length || appIds.Length != dateTimes.Length)
                throw new FaultException("The usage lists differ in length.");
            _store.RecordUsage(user, appIds, featureCodes, dateTimes);
        }

        public PageSummaryDTO[] SynchronisePhase1(string token, Guid[] appIds)
        {
            var user = _store.UserForToken(token);
            if (user == null)
                return null;
            return _store.VisiblePages(user, appIds ?? new Guid[0]).Select(p => ToSummary(p, user)).ToArray();
        }

        public PageSyncDTO SynchronisePhase2(string token, PageDTO[] copyToServer, int[] deleteFromServer, int[] copyToLocal)
        {
            var user = _store.UserForToken(token);
            if (user == null)
                return null;
            var stored = _store.Synchronise(user, copyToServer ?? new PageDTO[0], deleteFromServer ?? new int[0]);
            var pages = (copyToLocal ?? new int[0]).Select(id => _store.FindPage(user, id)).Where(p => p != null);
            return new PageSyncDTO()
                {
                    CopyToServer = new ObservableCollection<PageSummaryDTO>(stored.Select(p => ToSummary(p, user))),
                    CopyToLocal = new ObservableCollection<PageDTO>(pages.Select(p => new PageDTO()
                        {
                            Path = p.Path,
                            Summary = p.Summary,
                            DateTime = p.DateTime,
                            OtherLastModifiedBy = OtherLastModifiedBy(p, user),
                            Content = p.Content
                        }))
                };
        }

        public DocumentSummaryDTO[] GetDocumentSummaries(string token, int[] documentIds)
        {
            if (_store.UserForToken(token) == null)
                return null;
            return (documentIds ?? new int[0]).Where(id => _documents.VersionCount(id) > 0).Select(id =>
                {
                    int version, versionCount;
                    var file = _documents.CurrentFile(id, out version, out versionCount);
                    return new DocumentSummaryDTO() { Id = id, DateLastChanged = System.IO.File.GetLastWriteTimeUtc(file), BlobUrl = _documents.DownloadUrl(id) };
                }).ToArray();
        }

        public TemplateDocumentDTO QueryTemplateDocument(string token, int documentId)
        {
            var user = _store.UserForToken(token);
            if (user == null)
                return null;
            return new TemplateDocumentDTO()
                {
                    CanUpload = user.CanEditTemplates,
                    CanRevert = user.CanEditTemplates && _documents.VersionCount(documentId) > 1,
                    BlobPdfUrl = _documents.PdfUrl(documentId)
                };
        }

        public TemplateDocumentUploadDTO BeginUploadTemplateDocument(string token, int documentId, string filenameWithExtension)
        {
            var user = _store.UserForToken(token);
            if (user == null || !user.CanEditTemplates || documentId < 0 || string.IsNullOrEmpty(filenameWithExtension))
                return null;
            var url = _documents.BeginUpload(user.Email, ref documentId, filenameWithExtension);
            return new TemplateDocumentUploadDTO() { DocumentId = documentId, TempBlobPdfUrl = url };
        }

        public string EndUploadTemplateDocument(string token, int documentId, string temporaryUploadBlobUrl)
        {
            var user = _store.UserForToken(token);
            if (user == null || !user.CanEditTemplates || string.IsNullOrEmpty(temporaryUploadBlobUrl))
                return null;
            return _documents.EndUpload(user.Email, documentId, temporaryUploadBlobUrl);
        }

        public TemplateDocumentDTO RevertTemplateDocument(string token, int documentId)
        {
            var user = _store.UserForToken(token);
            if (user == null)
                return null;
            if (user.CanEditTemplates)
                _documents.Revert(documentId);
            return QueryTemplateDocument(token, documentId);
        }

        #region Private methods

        PageSummaryDTO ToSummary(StoredPage page, User user)
        {
            return new PageSummaryDTO()
                {
                    Id = page.Id,
                    Path = page.Path,
                    Summary = page.Summary,
                    DateTime = page.DateTime,
                    OtherLastModifiedBy = OtherLastModifiedBy(page, user)
                };
        }

        string OtherLastModifiedBy(StoredPage page, User user)
        {
            if (page.LastModifiedBy == null || string.Equals(page.LastModifiedBy, user.Email, StringComparison.OrdinalIgnoreCase))
                return null;
            return _store.UserName(page.LastModifiedBy);
        }

        #endregion
    }
}
