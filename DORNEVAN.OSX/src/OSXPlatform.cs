/*
 * This is the macOS platform layer: page storage on disk, calls to the application framework web
 * service, loading of app plug-in assemblies, and moving UI calls onto the main thread. Logical
 * page paths such as "u/session" or "s/pages/x" are mapped by TransformPath to .pag files in a
 * Users or Shared folder inside a common application data folder, and UntransformPaths maps disk
 * paths back. Each Core method creates a new ApplicationFramework client, converts its DTOs into
 * AF.Common types, and turns exceptions into null, false or an error result. Static helpers copy
 * page files left directly in the older common folder, and later delete them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using AF.Common;
using AFCoreLib;
using AFCoreLib.ApplicationFrameworkService;
using Lib.OSX;

namespace DORNEVAN.OSX
{
    public class OSXPlatform : IPlatform
    {
        /// <summary>
        /// Owns the login window. Every UIShow and UIHide call reaches it on the main thread.
        /// </summary>
        private readonly LoginWindowController _loginWindowController;
        /// <summary>
        /// CoreOnline checks this before it attempts any network call.
        /// </summary>
        private Reachability _reachablity;
        /// <summary>
        /// The single cached sync UI, created lazily and cleared on destroy.
        /// </summary>
        private OSXSynchronisationUserInterface _synchronisationUserInterface;
        /// <summary>
        /// Framework instance booted in the constructor and cleared by PlatformShutdown. Login and
        /// quit are forwarded to it.
        /// </summary>
        private AppFw _aF;

        public OSXPlatform()
        {
            _reachablity = new Reachability();
            _loginWindowController = new LoginWindowController(this);

            // The reachability monitor and login window are created before Boot, because AppFw
            // receives this instance during boot.
            if (_aF == null)
            {
                _aF = new AppFw(this);
                _aF.Boot();
            }
        }

        public string PerformLogin(string email, string password)
        {
            return _aF.Login(email, password);
        }

        public void PerformQuit()
        {
            _aF.Shutdown();
        }

        public void UIShowAlert(string message)
        {
            // ThreadHelper runs the action on the main thread, since AppKit windows belong to that
            // thread.
            ThreadHelper.EnsureOnMainThread(() => _loginWindowController.ShowSystemError(message));
        }

        public void UIShowLogin()
        {
            ThreadHelper.EnsureOnMainThread(() => _loginWindowController.Window.MakeKeyAndOrderFront(null));
        }

        public void UIHideLogin()
        {
            ThreadHelper.EnsureOnMainThread(() => _loginWindowController.Window.OrderOut(null));
        }

        public IApplication[] PlatformGetApplications()
        {
            // Assembly loading and UI construction run on the main thread. The caller gets back
            // the array, or null.
            return ThreadHelper.EnsureResultOnMainThread(PlatformGetApplicationsImpl);
        }

        public IApplication[] PlatformGetApplicationsImpl()
        {
            var applications = new List<IApplication>();

            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Plug-ins come in pairs: App.X.Common.dll holds the application type and App.X.dll
            // holds the platform UI type.
            var files = dir.EnumerateFiles("App.*.dll").ToList();
            var commonAssemblies = files.Where(a => a.Name.EndsWith(".Common.dll")).ToList();
            var platformAssemblies = files.Where(a => commonAssemblies.All(c => c.FullName != a.FullName)).ToList();
            // If the counts differ, for example a Common file with no platform file, nothing is
            // loaded and null is returned.
            if (commonAssemblies.Count() == platformAssemblies.Count())
            {
                // Moves App.Dashboard.Common.dll to the front. The other files keep their
                // enumeration order.
                commonAssemblies = commonAssemblies.Where(a => a.Name == "App.Dashboard.Common.dll").Union(commonAssemblies.Where(a => a.Name != "App.Dashboard.Common.dll")).ToList();
                // Without a dashboard assembly, nothing is loaded and the method returns null.
                if (commonAssemblies.First().Name == "App.Dashboard.Common.dll")
                {
                    // The common assemblies load
                    foreach (var commonAssemblyFile in commonAssemblies)
                    {
                        try
                        {
                            // The user interface type inside the platform assembly
                            var platformAssemblyName = commonAssemblyFile.Name.Substring(0, commonAssemblyFile.Name.Length - (".Common".Length + ".dll".Length));
                            // Stripping ".Common.dll" (11 characters) turns App.Notes.Common.dll
                            // into App.Notes. The first platform file whose name starts with that
                            // prefix is used. First throws if no file matches, which leads to the
                            // catch.
                            var platformAssemblyFile = platformAssemblies.Where(p => p.Name.StartsWith(platformAssemblyName)).First();
                            var platformAssembly = Assembly.LoadFile(platformAssemblyFile.FullName);
                            // The UI type name is the file name without its extension plus ".UI",
                            // so App.Notes.dll gives App.Notes.UI. A missing type makes
                            // CreateInstance throw.
                            var uiTypeName = platformAssemblyFile.Name.Substring(0, platformAssemblyFile.Name.Length - platformAssemblyFile.Extension.Length) + ".UI";
                            var uiType = platformAssembly.GetType(uiTypeName);
                            var ui = (IUserInterface)Activator.CreateInstance(uiType);

                            // The application type inside the common assembly
                            var assembly = Assembly.LoadFile(commonAssemblyFile.FullName);
                            // The application type is, for example, App.Notes.Common.Application.
                            // It receives the UI instance created above.
                            var appTypeName = commonAssemblyFile.Name.Substring(0, commonAssemblyFile.Name.Length - commonAssemblyFile.Extension.Length) + ".Application";
                            var appType = assembly.GetType(appTypeName);
                            var app = (IApplication)Activator.CreateInstance(appType);
                            app.UI = ui;

                            applications.Add(app);
                        }
                        catch (Exception)
                        {
                            // Missing or invalid platform or application assemblies
                            applications.Clear();
                            // One failing pair discards every application already loaded, so the
                            // result holds all pairs or is null.
                            break;
                        }
                    }
                }
            }

            // An empty list is returned as null, not as an empty array.
            var result = applications.Count > 0 ? applications.ToArray() : null;
            return result;
        }

        public ISynchronisationUserInterface PlatformDisplaySynchronisationUserInterface()
        {
            // Only one sync UI exists at a time. Repeated calls return the same instance until it
            // is destroyed.
            if (_synchronisationUserInterface == null)
            {
                _synchronisationUserInterface = new OSXSynchronisationUserInterface();
            }
            return _synchronisationUserInterface;
        }

        public void PlatformDestroySynchronisationUserInterface(ISynchronisationUserInterface syncUI)
        {
            // The argument is not used. The cached instance is the one destroyed.
            if (_synchronisationUserInterface != null)
            {
                _synchronisationUserInterface.Destroy();
                _synchronisationUserInterface = null;
            }
        }

        public void PlatformShutdown()
        {
            // Drops the framework reference, then asks AppKit to terminate the application.
            _aF = null;
            MonoMac.AppKit.NSApplication.SharedApplication.Terminate(MonoMac.AppKit.NSApplication.SharedApplication);
        }

        public void FileWrite(string path, byte[] bytes)
        {
            // TransformPath throws ArgumentException for paths that leave the data folder. Missing
            // parent folders are created so nested page paths can be written.
            path = TransformPath(path, true);            
            var dir = new FileInfo(path).Directory;
            if (!dir.Exists)
            {
                dir.Create();
            }          
            File.WriteAllBytes(path, bytes);
        }

        public byte[] FileRead(string path)
        {
            byte[] bytes = null;
            var t = TransformPath(path, true);
            // A missing page gives null instead of an exception.
            if (File.Exists(t))
                bytes = File.ReadAllBytes(t);
            return bytes;
        }

        public bool FileExists(string path)
        {
            return File.Exists(TransformPath(path, true));
        }

        public string[] FileEnumerate(string path)
        {
            // No .pag extension is added here, so the path may name a folder or a file-name
            // prefix.
            path = TransformPath(path, false);

            string[] paths;
            try
            {
                // For a folder, every file below it at any depth is listed. A file path or a
                // missing folder throws, and the code falls through to the prefix search.
                paths = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            }
            catch
            {
                paths = null;
            }

            if (paths == null)
            {
                try
                {
                    var file = new FileInfo(path);
                    // The fallback treats the last segment as a prefix in its parent folder. For
                    // example, "s/pages/note" lists Shared/pages/note*.* files, such as note.pag
                    // and notes.pag.
                    paths = Directory.GetFiles(file.DirectoryName, file.Name + "*.*", SearchOption.TopDirectoryOnly);
                }
                catch
                {
                    // If the parent folder is missing too, no files are reported.
                    paths = new string[0];
                }
            }
            // Disk paths are turned back into lowercase logical paths without an extension.
            return UntransformPaths(paths);
        }

        public void FileDelete(string path)
        {
            var t = TransformPath(path, true);
            // Deleting a missing page does nothing.
            if (File.Exists(t))
                File.Delete(t);
        }

        public CoreLoginResult CoreLogin(string emailAddress, string password)
        {
            CoreLoginResult clr;
            try
            {
                // Presently, no other system in the AF uses CoreLoginResult or the ApplicationFrameworkService.AFLoginDTO, so one will need to be mapped to the other
                var afLoginDTO = new ApplicationFramework(false).Login(emailAddress, password);

                // The service DTO fields are copied one to one. App features become AppFeature
                // pairs, and a null list stays null.
                clr = new CoreLoginResult()
                    {
                        Error = afLoginDTO.Error, 
                        Name = afLoginDTO.Name, 
                        Token = afLoginDTO.Token, 
                        SectorId = afLoginDTO.SectorId,
                        DivisionId = afLoginDTO.DivisionId,
                        DivisionName = afLoginDTO.DivisionName,
                        DivisionAddress = afLoginDTO.DivisionAddress,
                        ContactId = afLoginDTO.ContactId,
                        CountryId = afLoginDTO.CountryId,
                        CompanyId = afLoginDTO.CompanyId,
                        CompanyName = afLoginDTO.CompanyName,
                        DivisionWorkTelephone = afLoginDTO.DivisionWorkTelephone,
                        AppFeatures = afLoginDTO.AppFeatures == null ? null : afLoginDTO.AppFeatures.Select(f => new AppFeature() {App = f.AppId, Feature = f.Feature}).ToArray()
                    
                    };
            }
            catch
            {
                // Any failure, including no network, gives a "Connection Error" result with no
                // token and zero ids instead of an exception.
                clr = new CoreLoginResult() { Error = "Connection Error", Name = null, Token = null, CountryId = 0, SectorId = 0, CompanyId = 0, DivisionId = 0, ContactId = 0, AppFeatures = null };
            }

            return clr;
        }

        public bool CoreValidateSession(string token)
        {
            var success = false;
            try
            {
                // Any exception counts as an invalid session.
                success = new ApplicationFramework(false).ValidateSession(token);
            }
            catch
            {
            }
            return success;
        }

        public bool CoreRecordFeatureUsage(string token, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes)
        {
            var success = false;
            try
            {
                // The four arrays go to the service as given. Success only means the call returned
                // without an exception; the exception's message is written to debug output.
                new ApplicationFramework(false).RecordFeatureUsage(token, appIds, featureCodes, dateTimes);
                success = true;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(e.Message);
            }
            return success;
        }

        public bool PlatformCapabilityMultipleWindows
        {
            get { return true; }
        }

        public bool CorePutBlobDocument(string blobUrl, string localFilename)
        {
            DebugUtils.WriteLine("CorePutBlobDocument: {0}", localFilename);
            var success = false;
            try
            {
                // *** OSX synchronous alternative method
                var blobBytes = File.ReadAllBytes(localFilename);
                // The whole file is read into memory, then uploaded synchronously to the blob at
                // blobUrl. No credentials other than the URL are passed.
                var blob = new Microsoft.WindowsAzure.Storage.Blob.CloudBlockBlob(new Uri(blobUrl));
                blob.UploadFromByteArray(blobBytes, 0, blobBytes.Length);
                // Any read or upload failure leaves success false. The outcome is logged either
                // way.
                success = true;    
            }
            catch
            {
            }
            DebugUtils.WriteLine("CorePutBlobDocument: " + success);
            return success;
        }

        public TemplateDocumentInfo CoreQueryTemplateDocument(string token, int documentId)
        {
            try
            {
                // PDFTempFilename carries the service's blob PDF URL. A null result means the
                // query failed.
                var info = new ApplicationFramework(false).QueryTemplateDocument(token, documentId);
                return new TemplateDocumentInfo()
                           {
                               DocumentId = documentId,
                               CanRevert = info.CanRevert,
                               CanUpload = info.CanUpload,
                               PDFTempFilename = info.BlobPdfUrl
                           };
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(ex.Message);
            }
            return null;
        }

        public TemplateDocumentUpload CoreBeginUploadTemplateDocument(string token, int documentId, string localFilename)
        {
            TemplateDocumentUpload result = null;
            try
            {
                var fileInfo = new FileInfo(localFilename);
                // Only the file name is sent to the service, not its folder.
                var info = new ApplicationFramework(false).BeginUploadTemplateDocument(token, documentId, fileInfo.Name);
                result = new TemplateDocumentUpload()
                             {
                                 DocumentId = info.DocumentId,
                                 TempBlobUrl = info.TempBlobPdfUrl,
                             };
            }
            catch
            {
            }
            return result;
        }

        public string CoreEndUploadTemplateDocument(string token, int documentId, string temporaryUrl)
        {
            string result = null;
            try
            {
                // Returns the service's string, or null if the call throws.
                result = new ApplicationFramework(false).EndUploadTemplateDocument(token, documentId, temporaryUrl);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(ex.Message);
            }
            return result;
        }

        public TemplateDocumentInfo CoreRevertTemplateDocument(string token, int documentId)
        {
            try
            {
                // Uses the same mapping as CoreQueryTemplateDocument, applied to the revert
                // result.
                var info = new ApplicationFramework(false).RevertTemplateDocument(token, documentId);
                return new TemplateDocumentInfo()
                           {
                               DocumentId = documentId,
                               CanRevert = info.CanRevert,
                               CanUpload = info.CanUpload,
                               PDFTempFilename = info.BlobPdfUrl
                           };
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(ex.Message);
            }
            return null;
        }

        public string FilePath(string path)
        {
            // Gives the full disk path, with .pag appended, for a logical page path.
            return TransformPath(path, true);
        }

        public ServerSync CoreSynchronisePhase2(string token, ServerPage[] copyToServer, int[] deleteFromServer, int[] copyToLocal)
        {
            // On success dto is returned with both arrays filled. Any exception replaces it with
            // null, including a null copyToServer array.
            var dto = new ServerSync();
            try
            {
                // Local pages are sent as PageDTOs with OtherLastModifiedBy cleared. The service
                // also receives the ids to delete and the ids to fetch.
                var pageSyncDTO = new ApplicationFramework(false).SynchronisePhase2(
                    token,
                    copyToServer.Select(c => new PageDTO()
                                                 {
                                                     Path = c.Path,
                                                     Summary = c.Summary,
                                                     DateTime = c.DateTime,
                                                     Content = c.Content,
                                                     OtherLastModifiedBy = null
                                                 }).ToArray(),
                    deleteFromServer,
                    copyToLocal);
                
                var serverPageSummaries = new List<ServerPageSummary>();
                // The response's CopyToServer summaries are copied field by field into
                // ServerPageSummary objects.
                foreach (var pageSummaryDTO in pageSyncDTO.CopyToServer)
                {
                    serverPageSummaries.Add(new ServerPageSummary()
                                                {
                                                    Id = pageSummaryDTO.Id,
                                                    Path = pageSummaryDTO.Path,
                                                    Summary = pageSummaryDTO.Summary,
                                                    DateTime = pageSummaryDTO.DateTime,
                                                    OtherLastModifiedBy = pageSummaryDTO.OtherLastModifiedBy
                                                });
                }

                dto.CopyToServer = serverPageSummaries.ToArray();

                var pages = new List<ServerPage>();
                // The full pages returned for local copying keep their content.
                foreach (var pageDTO in pageSyncDTO.CopyToLocal)
                {
                    pages.Add(new ServerPage()
                                  {
                                      Path = pageDTO.Path,
                                      Summary = pageDTO.Summary,
                                      DateTime = pageDTO.DateTime,
                                      OtherLastModifiedBy = pageDTO.OtherLastModifiedBy,
                                      Content = pageDTO.Content
                                  });
                }
                dto.CopyToLocal = pages.ToArray();

                 if (dto != null)
                 {
                     // After the exchange, page files and folders left directly in the old common
                     // folder are removed. If this deletion throws, the catch makes the method
                     // return null.
                     DeleteCommonDocsPageFiles();
                 }
            }
            catch
            {
                dto = null;
            }
            return dto;
        }

        public ServerPageSummary[] CoreSynchronisePhase1(string token, Guid[] appIds)
        {
            try
            {
                // Returns one summary per server page for the given apps, or null on failure.
                var pageSummaryDTOs = new ApplicationFramework(false).SynchronisePhase1(token, appIds);
                return pageSummaryDTOs.Select(p => new ServerPageSummary()
                                                       {
                                                           Id = p.Id,
                                                           Path = p.Path,
                                                           DateTime = p.DateTime,
                                                           OtherLastModifiedBy = p.OtherLastModifiedBy,
                                                           Summary = p.Summary
                                                       }).ToArray();
            }
            catch
            {
            }
            return null;
        }

        public CachedDocumentSummary[] CoreGetDocumentSummaries(string token, int[] documentIds)
        {
            CachedDocumentSummary[] summaries = null;
            try
            {
                var dtoSummaries = new ApplicationFramework(false).GetDocumentSummaries(token, documentIds);
                // Id becomes DocumentId, and DateLastChanged becomes DateTime.
                summaries = dtoSummaries.Select(s => new CachedDocumentSummary() {DocumentId = s.Id, DateTime = s.DateLastChanged, BlobUrl = s.BlobUrl}).ToArray();
            }
            catch
            {
            }

            return summaries;
        }

        public byte[] CoreGetBlobDocument(string blobUrl)
        {
            // A null or empty URL gives null, and so does any download failure.
            if (!string.IsNullOrEmpty(blobUrl))
            {
                try
                {
                    // WebClient is disposed after the synchronous download.
                    using (var client = new WebClient())
                    {
                        return client.DownloadData(blobUrl);
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        public void UIHideAlert()
        {
        }

        public void PlatformDebug(string debug)
        {
        }

        public bool CoreOnline(out bool badVersion)
        {
            var online = false;
            badVersion = false;
            // If the network is not reachable, the service is not contacted and both outputs stay
            // false.
            if (_reachablity.status == NetworkStatus.Reachable)
            {
                try
                {
                    // The service is sent the OSX platform type and the fixed number 7. A false
                    // answer sets badVersion, while online is still reported as true.
                    badVersion =
                        !new ApplicationFramework(false).Online(
                            ApplicationFrameworkServicePlatformType.OSX,
                            7);
                    online = true;
                }
                catch
                {
                    // Any exception reports offline and leaves badVersion false.
                    online = false;
                }
            }
            return online;
        }

        private static string TransformPath(string path, bool addExtension)
        {
            // The path is lowercased first, so page paths ignore case. For example, "U/Session"
            // splits into u and session.
            var tokens = path.ToLower().Split('/');
            string baseFolder;
            // Only a first segment of "u" selects the Users folder. Any other segment, such as
            // "s", selects Shared.
            if (tokens[0] == "u")
            {
                baseFolder = GetUsersFolderPath();
            }
            else
            {
                baseFolder = GetSharedFolderPath();
            }
            // The first segment is dropped and the rest is joined with the platform separator, so
            // "s/pages/a" becomes pages/a under Shared.
            path = string.Join("/", tokens, 1, tokens.Length - 1).Replace('/', Path.DirectorySeparatorChar);
            var combined = Path.Combine(baseFolder, path);
            // Results outside the base folder are rejected. One example is "s/../x", which
            // resolves beside Shared. Another is "s//etc", where the rooted /etc makes
            // Path.Combine ignore the base folder.
            if (!IsWithinFolder(baseFolder, combined))
            {
                throw new ArgumentException("Path is outside the data folder.", "path");
            }
            // File operations get .pag appended; enumeration does not.
            return combined + (addExtension ? ".pag" : "");
        }

        private static bool IsWithinFolder(string baseFolder, string candidate)
        {
            // Both paths are normalised with GetFullPath. The separator added to the root stops a
            // sibling folder such as Shared2 from matching Shared.
            var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar);
            var full = Path.GetFullPath(candidate).TrimEnd(Path.DirectorySeparatorChar);
            return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }

        private static string[] UntransformPaths(string[] paths)
        {
            var result = new List<string>();
            foreach (var path in paths)
            {
                var file = new FileInfo(path);
                // The extension is removed and the path lowercased, so .../Users/Session.pag gives
                // .../users/session.
                var fullName = file.FullName.Substring(0, file.FullName.Length - file.Extension.Length).ToLower();
                var p1 = GetUsersFolderPath().ToLower();
                var p2 = GetSharedFolderPath().ToLower();
                // Any path that is not under Users is treated as being under Shared.
                var isUser = fullName.StartsWith(p1, StringComparison.Ordinal);
                var folderType = isUser ? "u" : "s";
                // The +1 skips the separator after the base folder, leaving for example "session",
                // which becomes "u/session".
                var startIndex = isUser ? p1.Length + 1 : p2.Length + 1;
                fullName = Path.Combine(folderType, fullName.Substring(startIndex));
                var transformedPath = fullName.Replace(Path.DirectorySeparatorChar, '/');
                result.Add(transformedPath);
            }
            return result.ToArray();
        }


        
        public static void PageFileCopyFromCommonDocsToLocalAppData()
        {
            // Files named session, usage or userprefs, with any extension, go to Users. All other
            // files go to Shared.
            var applicationFolders = new[] { "session", "usage", "userprefs" };

            var oldDataPath = GetOldFolderPath();
            // A countries.pag file in the old folder marks data to migrate. Without it, nothing is
            // copied.
            if (File.Exists(Path.Combine(oldDataPath, "countries.pag")))
            {
                var files = Directory.GetFiles(oldDataPath);
                // Subfolders whose names contain Users or Shared are skipped, because the new
                // Users and Shared folders sit inside this same old folder.
                var directories = Directory.GetDirectories(oldDataPath).Where(s => !Path.GetFileName(s).Contains("Users") && !Path.GetFileName(s).Contains("Shared")).ToArray();

                foreach (var filePath in files)
                {
                    var newFilePath = Path.Combine(GetSharedFolderPath(), Path.GetFileName(filePath));
                    if (applicationFolders.Any(f => Path.GetFileNameWithoutExtension(filePath) == f))
                    {
                        newFilePath = Path.Combine(GetUsersFolderPath(), Path.GetFileName(filePath));
                    }

                    // Existing files at the new location are not overwritten, so running the
                    // migration again keeps the newer data.
                    if (File.Exists(filePath) && !File.Exists(newFilePath))
                    {
                        File.Copy(filePath, newFilePath, false);
                    }
                }

                foreach (var directory in directories)
                {
                    // Other subfolders are merged recursively into Shared.
                    CopyDirectory(directory, Path.Combine(GetSharedFolderPath(), Path.GetFileName(directory)));
                }
            }
        }

        public static void DeleteCommonDocsPageFiles()
        {
            var oldDataPath = GetOldFolderPath();

            // Removes the top-level files and the subfolders other than Users and Shared.
            // Directory.GetFiles throws if the old folder does not exist.
            var files = Directory.GetFiles(oldDataPath);
            var directories = Directory.GetDirectories(oldDataPath).Where(s => !Path.GetFileName(s).Contains("Users") && !Path.GetFileName(s).Contains("Shared")).ToArray();

            foreach (var filePath in files)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }

            foreach (var directory in directories)
            {
                if (Directory.Exists(directory))
                {
                    // The recursive delete removes each subfolder together with its contents.
                    Directory.Delete(directory, true);
                }
            }
        }

        private static string GetOldFolderPath()
        {
            // This folder is the parent of both the Users and Shared folders.
            var result = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GARMETRO Apps");
            return result;
        }

        private static string GetUsersFolderPath()
        {
            var result = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GARMETRO Apps",
                "Users");
            // The folder is created on demand, so callers get a folder that exists.
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }

        private static string GetSharedFolderPath()
        {
            var result = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GARMETRO Apps",
                "Shared");
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }

        private static void CopyDirectory(string sourceDirName, string destDirName)
        {
            // A missing source folder is ignored.
            if (!Directory.Exists(sourceDirName))
            {
                return;
            }
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            var files = Directory.GetFiles(sourceDirName);
            foreach (var filePath in files)
            {
                // As in the top-level migration, files that already exist at the destination are
                // kept.
                if (File.Exists(filePath) && !File.Exists(Path.Combine(destDirName, Path.GetFileName(filePath))))
                {
                    File.Copy(filePath, Path.Combine(destDirName, Path.GetFileName(filePath)), false);
                }
            }

            var directories = Directory.GetDirectories(sourceDirName);
            foreach (var item in directories)
            {
                // Recurses into each subfolder, creating a matching folder under the destination.
                CopyDirectory(item, Path.Combine(destDirName, Path.GetFileName(item)));
            }
        }
    }
}
