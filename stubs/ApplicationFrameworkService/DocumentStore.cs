// Stand-in for the Application Framework web service (the real one can't be had): template documents kept
// by id and version in the data folder (documents/<id>/<version>/<file>), their uploads and PDF previews.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ApplicationFrameworkService
{
    public class DocumentStore
    {
        class PendingUpload
        {
            public int DocumentId;
            public string Filename;
            public string Email;
        }

        readonly object _lock = new object();
        readonly Dictionary<string, PendingUpload> _pendingUploads = new Dictionary<string, PendingUpload>(StringComparer.OrdinalIgnoreCase);
        readonly string _documentsFolder;
        readonly string _uploadsFolder;
        readonly string _baseUrl;

        public DocumentStore(string dataFolder, string exeFolder, string baseUrl)
        {
            _documentsFolder = Path.Combine(dataFolder, "documents");
            _uploadsFolder = Path.Combine(dataFolder, "uploads");
            _baseUrl = baseUrl;
            var seedFolder = Path.Combine(exeFolder, "seed", "documents");
            if (!Directory.Exists(_documentsFolder) && Directory.Exists(seedFolder))
            {
                // Seed documents come as seed/documents/<id>/<file> and become version 1.
                foreach (var file in Directory.GetFiles(seedFolder, "*", SearchOption.AllDirectories))
                {
                    var target = Path.Combine(_documentsFolder, Path.GetFileName(Path.GetDirectoryName(file)), "1", Path.GetFileName(file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
            Directory.CreateDirectory(_documentsFolder);
            Directory.CreateDirectory(_uploadsFolder);
        }

        public string UploadPathPrefix
        {
            // This is a path-style address with the storage emulator's account name in the path,
            // as the emulator serves blobs. The public blob service puts the account name in the
            // host instead.
            get { return "/devstoreaccount1/uploads/"; }
        }

        /// <summary>
        /// The current version's template file, or null when the document has no version.
        /// </summary>
        public string CurrentFile(int documentId, out int version, out int versionCount)
        {
            lock (_lock)
            {
                var versions = Versions(documentId);
                versionCount = versions.Length;
                version = versions.LastOrDefault();
                if (versionCount == 0)
                    return null;
                var files = Directory.GetFiles(Path.Combine(_documentsFolder, documentId.ToString(), version.ToString())).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                return files.FirstOrDefault(f => !IsPdf(f)) ?? files.FirstOrDefault();
            }
        }

        public string DownloadUrl(int documentId)
        {
            int version, versionCount;
            var file = CurrentFile(documentId, out version, out versionCount);
            return file == null ? null : string.Format("{0}/documents/{1}/{2}/{3}", _baseUrl, documentId, version, Uri.EscapeDataString(Path.GetFileName(file)));
        }

        public string PdfUrl(int documentId)
        {
            int version, versionCount;
            var file = CurrentFile(documentId, out version, out versionCount);
            return file == null ? null : string.Format("{0}/documents/{1}/{2}/{3}", _baseUrl, documentId, version, Uri.EscapeDataString(Path.GetFileNameWithoutExtension(file) + ".pdf"));
        }

        public int VersionCount(int documentId)
        {
            lock (_lock)
            {
                return Versions(documentId).Length;
            }
        }

        /// <summary>
        /// Reserves an upload address for a new version (documentId 0 makes a new document).
        /// </summary>
        public string BeginUpload(string email, ref int documentId, string filenameWithExtension)
        {
            lock (_lock)
            {
                if (documentId == 0)
                {
                    documentId = Directory.GetDirectories(_documentsFolder).Select(d => ParseInt(Path.GetFileName(d))).DefaultIfEmpty(0).Max() + 1;
                    Directory.CreateDirectory(Path.Combine(_documentsFolder, documentId.ToString()));
                }
                var blobName = Guid.NewGuid().ToString("N") + Path.GetExtension(filenameWithExtension);
                _pendingUploads[blobName] = new PendingUpload() { DocumentId = documentId, Filename = Path.GetFileName(filenameWithExtension), Email = email };
                return _baseUrl + UploadPathPrefix + blobName;
            }
        }

        public bool IsPendingUpload(string blobName)
        {
            lock (_lock)
            {
                return _pendingUploads.ContainsKey(blobName);
            }
        }

        public void StoreUploadedBlob(string blobName, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(_uploadsFolder, blobName), content);
        }

        /// <summary>
        /// Makes the uploaded file the document's next version; returns its download address, or null
        /// when nothing was uploaded to that address for this document and user.
        /// </summary>
        public string EndUpload(string email, int documentId, string temporaryUploadBlobUrl)
        {
            lock (_lock)
            {
                var blobName = temporaryUploadBlobUrl.Substring(temporaryUploadBlobUrl.LastIndexOf('/') + 1);
                var uploadedFile = Path.Combine(_uploadsFolder, blobName);
                PendingUpload upload;
                if (!_pendingUploads.TryGetValue(blobName, out upload) || upload.DocumentId != documentId || upload.Email != email || !File.Exists(uploadedFile))
                    return null;
                var versionFolder = Path.Combine(_documentsFolder, documentId.ToString(), (Versions(documentId).LastOrDefault() + 1).ToString());
                Directory.CreateDirectory(versionFolder);
                File.Move(uploadedFile, Path.Combine(versionFolder, upload.Filename));
                _pendingUploads.Remove(blobName);
            }
            return DownloadUrl(documentId);
        }

        /// <summary>
        /// Drops the current version when there is an earlier one to go back to.
        /// </summary>
        public void Revert(int documentId)
        {
            lock (_lock)
            {
                var versions = Versions(documentId);
                if (versions.Length > 1)
                    Directory.Delete(Path.Combine(_documentsFolder, documentId.ToString(), versions.Last().ToString()), true);
            }
        }

        /// <summary>
        /// The bytes at a download or preview address (documents/<id>/<version>/<name>): the stored file,
        /// or for a missing .pdf beside a template, that template rendered as PDF and kept there.
        /// </summary>
        public byte[] Read(string relativePath)
        {
            var parts = relativePath.Split('/');
            if (parts.Length != 3 || ParseInt(parts[0]) <= 0 || ParseInt(parts[1]) <= 0)
                return null;
            var name = Uri.UnescapeDataString(parts[2]);
            if (name != Path.GetFileName(name))
                return null;
            var versionFolder = Path.Combine(_documentsFolder, parts[0], parts[1]);
            lock (_lock)
            {
                var file = Path.Combine(versionFolder, name);
                if (File.Exists(file))
                    return File.ReadAllBytes(file);
                if (!IsPdf(name) || !Directory.Exists(versionFolder))
                    return null;
                var template = Directory.GetFiles(versionFolder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileNameWithoutExtension(name));
                if (template == null)
                    return null;
                new Aspose.Words.Document(template).Save(file);
                return File.ReadAllBytes(file);
            }
        }

        #region Private methods

        int[] Versions(int documentId)
        {
            var folder = Path.Combine(_documentsFolder, documentId.ToString());
            if (documentId <= 0 || !Directory.Exists(folder))
                return new int[0];
            return Directory.GetDirectories(folder).Select(d => ParseInt(Path.GetFileName(d))).Where(v => v > 0).OrderBy(v => v).ToArray();
        }

        static int ParseInt(string s)
        {
            int value;
            return int.TryParse(s, out value) ? value : 0;
        }

        static bool IsPdf(string file)
        {
            return string.Equals(Path.GetExtension(file), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
