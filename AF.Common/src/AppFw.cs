/*
 * Runs the client side of a modular desktop program: a worker started by Boot checks the service
 * and the stored session, then StartSession activates the first discovered module, and modules
 * call back through this object for user details, pages, sync and documents. Pages are stored
 * through the platform under "u/" (per user, never synchronised) or "s/" (shared and
 * synchronised), each wrapped in a PageFile that carries its server id, sync time, dirty flag and
 * deleted flag. Synchronise compares those flags with the server's list, then sends, fetches and
 * deletes pages in one exchange. The session field is copied into a local before use throughout,
 * so a concurrent Logout that clears it cannot break a call partway through. Four locks guard
 * pages, sync, usage and documents, and the page lock is only ever taken inside the other three,
 * never the other way round.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AF.Common
{
    /// <summary>
    /// The framework: checks the service, logs the user in and out, starts the modules and gives
    /// them pages, synchronisation and documents. The platform's service calls block and its
    /// conflict prompt needs the main thread, so network and sync work never runs on the main
    /// thread (the thread that called Boot).
    /// </summary>
    public class AppFw : IApplicationInterface
    {
        /// <summary>
        /// Platform path layout: "u/" holds the user's own pages, which sync never reads. "s/"
        /// holds shared pages, whose keys in sync and in Page.Path are the part after "s/".
        /// "s/docs/" holds cached document files and their index, and page listing and sync both
        /// skip it.
        /// </summary>
        private const string _sessionPath = "u/session";
        private const string _usagePath = "u/usage";
        private const string _userPreferencesPath = "u/userprefs";
        private const string _sharedPrefix = "s/";
        private const string _documentsPrefix = "s/docs/";
        private const string _documentIndexPath = "s/docs/index";
        /// <summary>
        /// Recorded on every module activation, with the same meaning as code 0 in AppFeature.
        /// </summary>
        private const int _applicationFeatureCode = 0;
        private const int _errorDuration = 5;
        private const string _badVersionMessage = "This version of GARMETRO Apps is no longer supported. Please install the latest version.";
        private const string _offlineMessage = "Can not connect to server. Please check your connection and try again.";
        private const string _noApplicationsMessage = "The applications could not be loaded. Please reinstall GARMETRO Apps.";
        private const string _syncFailedMessage = "Synchronisation failed. Please try again later.";
        private const string _deletedOnServerSummary = "Deleted on the server";
        private const string _deletedLocallySummary = "Deleted on this computer";

        private readonly IPlatform _platform;
        /// <summary>
        /// Makes each platform read or write of a page file atomic with respect to the others. It
        /// is also held across read-modify-write sequences such as WritePage, PageDelete and
        /// applying sync results.
        /// </summary>
        private readonly object _pageLock = new object();
        /// <summary>
        /// Serialises whole sync runs, so a second Synchronise waits for the first to finish rather
        /// than being dropped.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// Guards the read-modify-write of the usage page that RecordUsage and FlushUsage share.
        /// </summary>
        private readonly object _usageLock = new object();
        /// <summary>
        /// Guards the document index while documents are being fetched.
        /// </summary>
        private readonly object _documentLock = new object();
        /// <summary>
        /// Modules in the order they were started. The list is locked on itself, and modules are
        /// stopped in reverse order.
        /// </summary>
        private readonly List<IApplication> _startedApplications = new List<IApplication>();
        /// <summary>
        /// Set by Boot; RunOffMainThread compares the current thread with it.
        /// </summary>
        private int _mainThreadId;
        /// <summary>
        /// Null while nobody is logged in. BootWorker or Login sets it, and Logout clears it.
        /// </summary>
        private SessionPage _session;
        /// <summary>
        /// Null until a session starts.
        /// </summary>
        private IApplication[] _applications;

        public AppFw(IPlatform platform)
        {
            _platform = platform;
        }

        #region Boot, login and shutdown

        /// <summary>
        /// Returns at once; a worker checks the service and the stored session, then starts the
        /// session or shows the login window.
        /// </summary>
        public void Boot()
        {
            // Captured before the worker starts, so RunOffMainThread can tell the caller's thread
            // apart from workers.
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            Task.Run(() =>
            {
                try
                {
                    // Any exception in the checks falls back to the login window instead of
                    // leaving the program with no window.
                    BootWorker();
                }
                catch (Exception e)
                {
                    _platform.PlatformDebug(e.ToString());
                    _platform.UIShowLogin();
                }
            });
        }

        /// <summary>
        /// Runs on the worker that Boot starts and blocks on the service.
        /// </summary>
        private void BootWorker()
        {
            bool badVersion;
            // When offline, the version flag is ignored. The user gets the login window, where
            // Login reports the connection problem.
            var online = _platform.CoreOnline(out badVersion);
            if (online && badVersion)
            {
                // An unsupported version stops here, and no login window is shown.
                _platform.UIShowAlert(_badVersionMessage);
                return;
            }

            // A stored session is used only while the service still accepts it.
            var session = ReadPage<SessionPage>(_sessionPath);
            // When offline, a stored session is not used even if present. The login window is
            // shown, and the session file stays for a later boot.
            if (online && session != null && !string.IsNullOrEmpty(session.Token) && _platform.CoreValidateSession(session.Token))
            {
                _session = session;
                StartSession();
            }
            else
            {
                _platform.UIShowLogin();
            }
        }

        /// <summary>
        /// Returns null on success, otherwise the reason. Blocks on the service, so it must not be
        /// called on the main thread.
        /// </summary>
        public string Login(string email, string password)
        {
            bool badVersion;
            // Checked before the credentials are sent, so an unsupported version never logs in.
            if (!_platform.CoreOnline(out badVersion))
            {
                return _offlineMessage;
            }
            if (badVersion)
            {
                return _badVersionMessage;
            }

            var result = _platform.CoreLogin(email, password);
            // A null result is treated as a lost connection. A result with Error text passes that
            // text to the caller unchanged.
            if (result == null)
            {
                return _offlineMessage;
            }
            if (!string.IsNullOrEmpty(result.Error))
            {
                return result.Error;
            }

            // The session is written to disk before it becomes current, so the next Boot can reuse
            // it.
            var session = new SessionPage(result);
            WritePage(_sessionPath, session, null);
            _session = session;
            _platform.UIHideLogin();
            StartSession();
            return null;
        }

        private void StartSession()
        {
            var applications = _platform.PlatformGetApplications();
            // With no modules, the session stays set, but nothing starts and no usage is flushed.
            if (applications == null || applications.Length == 0)
            {
                _platform.UIShowAlert(_noApplicationsMessage);
                return;
            }
            // Discovery puts the dashboard first.
            _applications = applications;
            // ActivateApplication records the dashboard's usage before the flush below, so that
            // first activation is included in what is sent.
            ActivateApplication(applications[0]);
            // Sends usage left over from earlier runs as well; if the service refuses it, the
            // usage stays stored for the next flush.
            FlushUsage(_session);
        }

        /// <summary>
        /// Stops every started module and ends the program; pages are written as they change, so
        /// there is nothing left to save.
        /// </summary>
        public void Shutdown()
        {
            // Modules are only stopped, not hidden, before the platform ends the program.
            StopApplications(false);
            _platform.PlatformShutdown();
        }

        public void Logout()
        {
            // Modules are hidden and stopped before the session is cleared, so a module's Stop
            // still sees the user's token.
            StopApplications(true);
            // The pending usage goes out with the session it was recorded in.
            var session = _session;
            // FlushUsage blocks on the service, so from the main thread it runs on a worker with
            // the captured session while the fields below are cleared.
            RunOffMainThread(() => FlushUsage(session));
            _session = null;
            _applications = null;
            // With the session file gone, the next Boot shows the login window.
            _platform.FileDelete(_sessionPath);
            _platform.UIShowLogin();
        }

        private void StopApplications(bool hide)
        {
            IApplication[] started;
            lock (_startedApplications)
            {
                // The list is copied and cleared under the lock, and the modules are then stopped
                // outside it. A module activated afterwards is started again.
                started = _startedApplications.ToArray();
                _startedApplications.Clear();
            }
            // Reverse start order, so the dashboard, started first, stops last. Each module is
            // guarded on its own, so one failing Stop does not prevent the rest.
            foreach (var application in started.Reverse())
            {
                var app = application;
                Guard(() =>
                {
                    if (hide)
                    {
                        app.Hide();
                    }
                    app.Stop();
                });
            }
        }

        #endregion

        #region Applications and user

        /// <summary>
        /// Null until a session starts and again after Logout; when set, the first entry is the
        /// dashboard.
        /// </summary>
        public IApplication[] Applications
        {
            get { return _applications; }
        }

        public int[] GetFeatures(IApplication app)
        {
            // Read once into a local, so a concurrent Logout cannot null it between the check and
            // the query.
            var session = _session;
            if (session == null || app == null)
            {
                return new int[0];
            }
            // Codes come in the session's order, and duplicates are kept.
            return session.AppFeatures.Where(f => f.App == app.AppId).Select(f => f.Feature).ToArray();
        }

        /// <summary>
        /// Starts the module the first time (off the main thread, since a module may synchronise
        /// in Start), then shows it.
        /// </summary>
        public void ActivateApplication(IApplication app)
        {
            // Usage is recorded on every activation, not only the first, with feature code 0.
            RecordUsage(app.AppId, _applicationFeatureCode);
            bool start;
            // The check and the add happen under one lock, so two activations racing on the same
            // module start it only once.
            lock (_startedApplications)
            {
                start = !_startedApplications.Contains(app);
                if (start)
                {
                    _startedApplications.Add(app);
                }
            }
            if (start)
            {
                // Start and Show run together in that order. If Start throws, Guard logs it and
                // Show is not called. Off the main thread this runs on the caller's thread.
                RunOffMainThread(() =>
                {
                    app.Start(this);
                    app.Show();
                });
            }
            else
            {
                // An already started module is shown on the calling thread, and its errors are
                // logged rather than thrown.
                Guard(app.Show);
            }
        }

        public void DeactivateApplication(IApplication app)
        {
            // Hide is called directly, so its exceptions reach the caller.
            app.Hide();
        }

        public UserPreferencesPage UserPreferences
        {
            // Never null: a missing or deleted preferences page reads as a fresh default page. The
            // page is stored under "u/", so sync never sends it.
            get { return ReadPage<UserPreferencesPage>(_userPreferencesPath) ?? new UserPreferencesPage(); }
            set { WritePage(_userPreferencesPath, value, null); }
        }

        /// <summary>
        /// These getters return null, or 0 for the ids, while nobody is logged in.
        /// </summary>
        public string UserSessionToken
        {
            get { return _session == null ? null : _session.Token; }
        }

        public string UserName
        {
            get { return _session == null ? null : _session.Name; }
        }

        public string UserCompanyName
        {
            get { return _session == null ? null : _session.CompanyName; }
        }

        public string UserDivisionName
        {
            get { return _session == null ? null : _session.DivisionName; }
        }

        public string UserDivisionAddress
        {
            get { return _session == null ? null : _session.DivisionAddress; }
        }

        public string UserDivisionWorkTelephone
        {
            get { return _session == null ? null : _session.DivisionWorkTelephone; }
        }

        public int UserCountryId
        {
            get { return _session == null ? 0 : _session.CountryId; }
        }

        public int UserDivisionId
        {
            get { return _session == null ? 0 : _session.DivisionId; }
        }

        #endregion

        #region Pages

        public T PageRead<T>(IApplication app, string path) where T : Page, new()
        {
            // The returned page's Path is the expanded path without "s/". It can be passed back to
            // PageWrite or PageDelete unchanged, because expanding it again only lower-cases it.
            var fullPath = ExpandPath(app, path);
            var page = ReadPage<T>(_sharedPrefix + fullPath);
            if (page != null)
            {
                page.Path = fullPath;
            }
            return page;
        }

        public void PageWrite(IApplication app, string path, Page page, string summary)
        {
            var fullPath = ExpandPath(app, path);
            // Path is set only after the write; if WritePage throws, the page keeps its old Path.
            WritePage(_sharedPrefix + fullPath, page, summary);
            page.Path = fullPath;
        }

        /// <summary>
        /// Returns the full paths of the pages whose path starts with the prefix; they can be
        /// passed back to PageRead as they are.
        /// </summary>
        public string[] PageEnumerate(IApplication app, string pathPrefix)
        {
            // The results are handled as platform paths: only those under "s/" and outside
            // "s/docs/" are kept.
            var paths = _platform.FileEnumerate(_sharedPrefix + ExpandPath(app, pathPrefix)) ?? new string[0];
            var result = new List<string>();
            foreach (var path in paths)
            {
                if (!path.StartsWith(_sharedPrefix, StringComparison.Ordinal) || path.StartsWith(_documentsPrefix, StringComparison.Ordinal))
                {
                    continue;
                }
                // Each candidate is read, so tombstones left by PageDelete are hidden from the
                // module.
                var file = ReadPageFile(path);
                if (file != null && !file.Deleted)
                {
                    result.Add(path.Substring(_sharedPrefix.Length));
                }
            }
            return result.ToArray();
        }

        public bool PageExists(IApplication app, string path)
        {
            // A tombstone counts as absent.
            var file = ReadPageFile(_sharedPrefix + ExpandPath(app, path));
            return file != null && !file.Deleted;
        }

        /// <summary>
        /// A page the server has is kept as a tombstone until the next sync deletes it there too.
        /// </summary>
        public void PageDelete(IApplication app, string path)
        {
            var platformPath = _sharedPrefix + ExpandPath(app, path);
            lock (_pageLock)
            {
                // Read and rewrite happen under one lock, so a concurrent WritePage cannot fall
                // between them. ReadPageFile takes the same lock again, which a C# lock allows on
                // the same thread.
                var file = ReadPageFile(platformPath);
                if (file == null)
                {
                    return;
                }
                // Id 0 means the server never gave the page an id, so there is nothing to delete
                // there and the file is removed at once. For example, a page created and deleted
                // between syncs leaves no trace, while one with Id 15 becomes a dirty tombstone
                // with no content.
                if (file.Id == 0)
                {
                    _platform.FileDelete(platformPath);
                    return;
                }
                file.Deleted = true;
                file.Dirty = true;
                file.Content = null;
                // The new Modified time lets ChangedDuringSync notice a deletion made while a sync
                // runs.
                file.Modified = DateTime.UtcNow;
                _platform.FileWrite(platformPath, file.ToBytes());
            }
        }

        /// <summary>
        /// Fills the "@" segments of a module's path, lower-cased, from the user and the module:
        /// country / module / sector / company / division. For example "@/@/@/@/hmrc" becomes
        /// "44/&lt;module id&gt;/3/12/hmrc"; segments that are given stay as they are.
        /// </summary>
        private string ExpandPath(IApplication app, string path)
        {
            var session = _session;
            // Lower-casing before the split makes every path key match the lower-cased server
            // paths used by sync. An "@" beyond the fifth segment is left as it is.
            var segments = path.ToLowerInvariant().Split('/');
            for (var i = 0; i < segments.Length; i++)
            {
                if (segments[i] != "@")
                {
                    continue;
                }
                switch (i)
                {
                    case 0:
                        // Without a session, each user segment becomes "0", so "@/countryinfo"
                        // gives "0/countryinfo".
                        segments[i] = (session == null ? 0 : session.CountryId).ToString();
                        break;
                    case 1:
                        // Guid.ToString gives the lower-case hyphenated form, which ReadSyncState
                        // recognises as a module segment.
                        segments[i] = (app == null ? Guid.Empty : app.AppId).ToString();
                        break;
                    case 2:
                        segments[i] = (session == null ? 0 : session.SectorId).ToString();
                        break;
                    case 3:
                        segments[i] = (session == null ? 0 : session.CompanyId).ToString();
                        break;
                    case 4:
                        segments[i] = (session == null ? 0 : session.DivisionId).ToString();
                        break;
                }
            }
            return string.Join("/", segments);
        }

        private T ReadPage<T>(string platformPath) where T : Page, new()
        {
            var file = ReadPageFile(platformPath);
            // A missing file, a tombstone and a page with no content all read as null.
            if (file == null || file.Deleted || file.Content == null)
            {
                return null;
            }
            // Summary and local time come from the wrapper, not from the XML, so they reflect the
            // last write.
            var page = Page.FromXml<T>(file.Content);
            page.Summary = file.Summary;
            page.LocalDateTime = file.Modified;
            return page;
        }

        /// <summary>
        /// Writes the page and marks it changed, keeping what the server knows of it.
        /// </summary>
        private void WritePage(string platformPath, Page page, string summary)
        {
            // Serialised before the lock, so an exception in ToXml leaves the stored file
            // untouched.
            var content = page.ToXml();
            var now = DateTime.UtcNow;
            lock (_pageLock)
            {
                // Reusing the stored wrapper keeps its Id and Synced values, so the next sync
                // compares this dirty page with the server's copy rather than uploading it as new.
                // Writing over a tombstone revives it as a dirty page that keeps its server id.
                var file = ReadPageFile(platformPath) ?? new PageFile();
                file.Content = content;
                file.Summary = summary;
                file.Modified = now;
                file.Dirty = true;
                file.Deleted = false;
                _platform.FileWrite(platformPath, file.ToBytes());
            }
            // The caller's page gets the same summary and time that were stored.
            page.Summary = summary;
            page.LocalDateTime = now;
        }

        /// <summary>
        /// Under the page lock, so a page is never read half written.
        /// </summary>
        private PageFile ReadPageFile(string platformPath)
        {
            byte[] bytes;
            lock (_pageLock)
            {
                // Only the platform read is locked; parsing happens after the lock is released.
                bytes = _platform.FileRead(platformPath);
            }
            // A missing file, reported as null bytes, gives null.
            return bytes == null ? null : PageFile.Parse(bytes);
        }

        #endregion

        #region Synchronisation

        public void Synchronise(IApplication app, bool silent, string[] forceOverwritePaths, Guid[] appIds)
        {
            // Null path and id lists become empty ones, so the worker never has to check for null.
            RunOffMainThread(() => SynchroniseWorker(app, silent, forceOverwritePaths ?? new string[0], appIds ?? new Guid[0]));
        }

        /// <summary>
        /// One sync at a time. A silent sync shows nothing and skips conflicts, which wait for a
        /// sync the user starts.
        /// </summary>
        private void SynchroniseWorker(IApplication app, bool silent, string[] forceOverwritePaths, Guid[] appIds)
        {
            // Checked before waiting for the lock, so a sync started while logged out does
            // nothing.
            var session = _session;
            if (session == null)
            {
                return;
            }
            // The lock is held for the whole run, user prompts included, so a second sync waits
            // until this one ends.
            lock (_syncLock)
            {
                ISynchronisationUserInterface syncUI = null;
                try
                {
                    if (!silent)
                    {
                        // Only a non-silent sync creates the overlay. With syncUI null, Resolve
                        // turns every conflict into Skip.
                        syncUI = _platform.PlatformDisplaySynchronisationUserInterface();
                        syncUI.ShowOverlay(app.UI);
                    }
                    // SynchronisePages also returns true for a cancelled sync, so usage is flushed
                    // then as well.
                    if (SynchronisePages(app, syncUI, session.Token, forceOverwritePaths, appIds))
                    {
                        // The service answered, so the usage can go too.
                        FlushUsage(session);
                    }
                    else
                    {
                        // A failure is always logged, but the user sees it only when the sync is
                        // not silent.
                        _platform.PlatformDebug(_syncFailedMessage);
                        if (syncUI != null)
                        {
                            syncUI.DisplayError(_syncFailedMessage, _errorDuration);
                        }
                    }
                }
                finally
                {
                    // The overlay is hidden and destroyed even when the sync throws; the exception
                    // then goes on to Guard.
                    if (syncUI != null)
                    {
                        syncUI.HideOverlay(app.UI);
                        _platform.PlatformDestroySynchronisationUserInterface(syncUI);
                    }
                }
            }
        }

        /// <summary>
        /// Phase 1 lists the server's pages; each is compared with the local page's sync state,
        /// asking the user where both sides changed; phase 2 sends and receives the pages. Returns
        /// false when the service fails; a cancelled sync changes nothing and returns true.
        /// </summary>
        private bool SynchronisePages(IApplication app, ISynchronisationUserInterface syncUI, string token, string[] forceOverwritePaths, Guid[] appIds)
        {
            // The calling module's id comes first, and duplicates from appIds are dropped.
            var ids = new[] { app.AppId }.Concat(appIds).Distinct().ToArray();
            var summaries = _platform.CoreSynchronisePhase1(token, ids);
            if (summaries == null)
            {
                // Null from phase 1 means the service did not answer, and nothing local has
                // changed yet.
                return false;
            }

            var server = new Dictionary<string, ServerPageSummary>();
            foreach (var summary in summaries)
            {
                // Keys are lower-cased to match local paths; a later summary with the same path
                // replaces an earlier one.
                server[summary.Path.ToLowerInvariant()] = summary;
            }
            var local = ReadSyncState(ids);
            // Forced paths are expanded like the module's own paths, so their "@" segments match
            // the server keys.
            var force = new HashSet<string>(forceOverwritePaths.Select(p => ExpandPath(app, p)));

            var copyToServer = new List<ServerPage>();
            // The Modified time of each page as it was sent, used after phase 2 to tell whether
            // the page was written again meanwhile.
            var sentModified = new Dictionary<string, DateTime>();
            var deleteFromServer = new List<int>();
            var copyToLocal = new List<int>();
            var deleteLocal = new List<string>();

            // Queues a page for upload with its local summary, time and content bytes, and
            // remembers the time that was sent.
            Action<string, PageFile> upload = (path, file) =>
            {
                copyToServer.Add(new ServerPage { Path = path, Summary = file.Summary, DateTime = file.Modified, Content = file.ContentBytes });
                sentModified[path] = file.Modified;
            };
            // Keep both: the local page is kept under a new path with the same prefix, so the
            // module still lists it.
            Action<string, PageFile> uploadCopy = (path, file) =>
            {
                // The copy's name is the original path plus "-" and 32 hex digits, so "notes"
                // becomes "notes-" followed by a fresh GUID. The copy is written locally before it
                // is queued, so it exists even if phase 2 fails.
                var copyPath = path + "-" + Guid.NewGuid().ToString("N");
                var copy = new PageFile { Modified = DateTime.UtcNow, Dirty = true, Summary = file.Summary, Content = file.Content };
                lock (_pageLock)
                {
                    _platform.FileWrite(_sharedPrefix + copyPath, copy.ToBytes());
                }
                upload(copyPath, copy);
            };

            // Each path known to either side is visited once, and the key list is built before any
            // decision is made.
            foreach (var path in server.Keys.Union(local.Keys).ToList())
            {
                ServerPageSummary s;
                PageFile l;
                server.TryGetValue(path, out s);
                local.TryGetValue(path, out l);

                // A server page with no local copy is simply fetched, as is one whose path the
                // caller forced; a forced path discards any local change.
                if (s != null && (l == null || force.Contains(path)))
                {
                    copyToLocal.Add(s.Id);
                    continue;
                }

                ResolutionAction action;
                if (s == null)
                {
                    // Here only the local page exists. A tombstone, or a clean page with a server
                    // id, means the server no longer has it, so the local file goes. Id 0 means
                    // the page was never sent, so it is uploaded. A dirty page with an id that the
                    // server no longer lists is a conflict.
                    if (l.Deleted || (l.Id != 0 && !l.Dirty))
                    {
                        // Deleted on the server, or a tombstone the server no longer has.
                        deleteLocal.Add(path);
                    }
                    else if (l.Id == 0)
                    {
                        upload(path, l);
                    }
                    else
                    {
                        // For a deletion, KeepLocal is "Delete local" and KeepServer is "Keep".
                        action = Resolve(app, syncUI, ConflictType.Deleted, l.Summary, _deletedOnServerSummary);
                        // Cancel returns before phase 2, so nothing is sent or fetched. Skip
                        // matches none of the branches below and leaves this path for a later
                        // sync.
                        if (action == ResolutionAction.Cancel)
                        {
                            return true;
                        }
                        if (action == ResolutionAction.KeepLocal)
                        {
                            deleteLocal.Add(path);
                        }
                        else if (action == ResolutionAction.KeepServer)
                        {
                            upload(path, l);
                        }
                        else if (action == ResolutionAction.KeepBoth)
                        {
                            // The local content is sent under a new path, and the original path is
                            // removed locally because the server no longer has it.
                            uploadCopy(path, l);
                            deleteLocal.Add(path);
                        }
                    }
                    continue;
                }

                // The server side changed since the last sync when its id differs, or when its
                // time differs from the stored Synced time, compared in UTC. For example, local Id
                // 7 synced at time T against server Id 7 at T is unchanged, while server Id 7 at a
                // later time is changed.
                var serverChanged = l.Id != s.Id || l.Synced.ToUniversalTime() != s.DateTime.ToUniversalTime();
                if (l.Deleted)
                {
                    // A local deletion of an unchanged server page goes through without asking; if
                    // the server changed, the user chooses.
                    action = serverChanged
                        ? Resolve(app, syncUI, ConflictType.Deleted, _deletedLocallySummary, s.Summary)
                        : ResolutionAction.KeepLocal;
                    if (action == ResolutionAction.Cancel)
                    {
                        return true;
                    }
                    if (action == ResolutionAction.KeepLocal)
                    {
                        // The server copy is deleted by id, and the local tombstone is removed.
                        deleteFromServer.Add(s.Id);
                        deleteLocal.Add(path);
                    }
                    else if (action == ResolutionAction.KeepServer || action == ResolutionAction.KeepBoth)
                    {
                        // Keeping the server page, alone or with the local one, fetches it over
                        // the tombstone; there is no local content left to keep.
                        copyToLocal.Add(s.Id);
                    }
                }
                else if (l.Dirty)
                {
                    // A local edit of an unchanged server page is uploaded without asking.
                    action = serverChanged
                        ? Resolve(app, syncUI, ConflictType.DataChanged, l.Summary, s.Summary)
                        : ResolutionAction.KeepLocal;
                    if (action == ResolutionAction.Cancel)
                    {
                        return true;
                    }
                    if (action == ResolutionAction.KeepLocal)
                    {
                        upload(path, l);
                    }
                    else if (action == ResolutionAction.KeepServer)
                    {
                        copyToLocal.Add(s.Id);
                    }
                    else if (action == ResolutionAction.KeepBoth)
                    {
                        // Both are kept: the local content goes up under a new path, and the
                        // server version replaces the original path here.
                        uploadCopy(path, l);
                        copyToLocal.Add(s.Id);
                    }
                }
                else if (serverChanged)
                {
                    copyToLocal.Add(s.Id);
                }
            }

            // One call sends the uploads and server deletions and asks for the pages to fetch. On
            // null, no local state is touched, so the same decisions are made again next time.
            var result = _platform.CoreSynchronisePhase2(token, copyToServer.ToArray(), deleteFromServer.ToArray(), copyToLocal.ToArray());
            if (result == null)
            {
                return false;
            }

            // All results are applied under the page lock, so module writes wait until the local
            // files match the server's answer.
            lock (_pageLock)
            {
                foreach (var summary in result.CopyToServer ?? new ServerPageSummary[0])
                {
                    // Each uploaded page gets its server id and sync time, which later syncs
                    // compare with the server's.
                    var path = summary.Path.ToLowerInvariant();
                    var file = ReadPageFile(_sharedPrefix + path);
                    // A page deleted locally during the sync is not recreated.
                    if (file == null)
                    {
                        continue;
                    }
                    file.Id = summary.Id;
                    file.Synced = summary.DateTime;
                    // A page written again while the sync ran stays changed.
                    DateTime modified;
                    // The flag is cleared only when Modified still equals the time recorded when
                    // the page was queued. A reply for a path that was not queued leaves the flag
                    // as it is.
                    if (sentModified.TryGetValue(path, out modified) && file.Modified == modified)
                    {
                        file.Dirty = false;
                    }
                    _platform.FileWrite(_sharedPrefix + path, file.ToBytes());
                }

                foreach (var page in result.CopyToLocal ?? new ServerPage[0])
                {
                    var path = page.Path.ToLowerInvariant();
                    // A local write or deletion made during the sync wins over the fetched page,
                    // which the next sync compares again.
                    if (ChangedDuringSync(path, local))
                    {
                        continue;
                    }
                    ServerPageSummary summary;
                    // The id comes from the phase 1 listing; a page that the listing did not
                    // contain gets 0.
                    server.TryGetValue(path, out summary);
                    // Each page is stored on its own, so a page that fails is logged and the rest
                    // are still written.
                    try
                    {
                        // Synced and Modified both take the server time, so the next sync sees
                        // this page as unchanged.
                        var file = new PageFile { Id = summary == null ? 0 : summary.Id, Synced = page.DateTime, Modified = page.DateTime, Summary = page.Summary, ContentBytes = page.Content };
                        _platform.FileWrite(_sharedPrefix + path, file.ToBytes());
                    }
                    catch (Exception e)
                    {
                        _platform.PlatformDebug("Page " + path + " not stored: " + e.Message);
                    }
                }

                // Local deletions skip pages written during the sync, so new local work is not
                // lost.
                foreach (var path in deleteLocal.Where(p => !ChangedDuringSync(p, local)))
                {
                    _platform.FileDelete(_sharedPrefix + path);
                }
            }
            return true;
        }

        /// <summary>
        /// The sync state of the local pages that belong to the modules being synchronised: pages
        /// whose first id segment is one of theirs, and pages of no module (such as "countries" or
        /// "44/countryinfo").
        /// </summary>
        private Dictionary<string, PageFile> ReadSyncState(Guid[] appIds)
        {
            var result = new Dictionary<string, PageFile>();
            // Every shared page is scanned, and "s/docs/" is skipped because it holds documents,
            // not pages.
            foreach (var platformPath in _platform.FileEnumerate("s") ?? new string[0])
            {
                if (!platformPath.StartsWith(_sharedPrefix, StringComparison.Ordinal) || platformPath.StartsWith(_documentsPrefix, StringComparison.Ordinal))
                {
                    continue;
                }
                var path = platformPath.Substring(_sharedPrefix.Length);
                var appId = Guid.Empty;
                // Any stops at the first segment that parses as a GUID, so appId holds that module
                // id. A path with such a segment is kept only when that module is being
                // synchronised; a path with none is kept.
                if (path.Split('/').Any(segment => Guid.TryParse(segment, out appId)) && !appIds.Contains(appId))
                {
                    continue;
                }
                var file = ReadPageFile(platformPath);
                if (file != null)
                {
                    // A file that cannot be read is left out, so sync treats the page as absent
                    // locally.
                    result[path] = file;
                }
            }
            return result;
        }

        private bool ChangedDuringSync(string path, Dictionary<string, PageFile> scanned)
        {
            var current = ReadPageFile(_sharedPrefix + path);
            PageFile before;
            scanned.TryGetValue(path, out before);
            // A page counts as changed when it is now dirty and either was not scanned before or
            // has a different Modified time. For example, a page scanned at time T and written
            // again later counts as changed, while one still at T does not.
            return current != null && current.Dirty && (before == null || current.Modified != before.Modified);
        }

        private ResolutionAction Resolve(IApplication app, ISynchronisationUserInterface syncUI, ConflictType type, string localSummary, string serverSummary)
        {
            // Without a user interface, every conflict is skipped.
            if (syncUI == null)
            {
                return ResolutionAction.Skip;
            }
            return syncUI.ResolveConflict(type, ApplicationIcon(app), localSummary, serverSummary);
        }

        private IImage ApplicationIcon(IApplication app)
        {
            try
            {
                // The icon of the first edition offered for the user's features, or null when
                // there is none or GetEditions throws, so an icon problem never stops the sync.
                var editions = app.GetEditions(GetFeatures(app));
                return editions == null ? null : editions.Select(e => e.Icon).FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Documents

        /// <summary>
        /// Fetches the documents that are missing or changed on the server.
        /// </summary>
        public void SetCachedDocuments(IApplication app, int[] documentIds)
        {
            // Null becomes an empty list, and the fetch runs on a worker when called from the main
            // thread.
            RunOffMainThread(() => CacheDocuments(documentIds ?? new int[0]));
        }

        public string GetCachedDocumentFile(int documentId)
        {
            var path = DocumentPath(documentId);
            // The platform's file path for a cached document, or null when it has not been cached.
            return _platform.FileExists(path) ? _platform.FilePath(path) : null;
        }

        public TemplateDocumentInfo GetTemplateDocumentInfo(int documentId)
        {
            var session = _session;
            // Blocks on the service. Returns null when logged out; otherwise returns the service's
            // answer with its PDF fetched into a temporary file.
            return session == null ? null : DownloadPdf(_platform.CoreQueryTemplateDocument(session.Token, documentId));
        }

        /// <summary>
        /// Begins the upload, puts the file where the service says, ends the upload and returns
        /// the document as it now stands; null when a step fails.
        /// </summary>
        public TemplateDocumentInfo UploadTemplateDocument(int documentId, string localFilePath)
        {
            var session = _session;
            if (session == null)
            {
                return null;
            }
            // From here on, the id the service returned is used instead of the one passed in.
            var upload = _platform.CoreBeginUploadTemplateDocument(session.Token, documentId, localFilePath);
            if (upload == null || !_platform.CorePutBlobDocument(upload.TempBlobUrl, localFilePath))
            {
                return null;
            }
            _platform.CoreEndUploadTemplateDocument(session.Token, upload.DocumentId, upload.TempBlobUrl);
            // The cached copy is refreshed only if this document was already cached.
            RefreshCachedDocument(upload.DocumentId);
            return GetTemplateDocumentInfo(upload.DocumentId);
        }

        public TemplateDocumentInfo RevertTemplateDocument(int documentId)
        {
            var session = _session;
            if (session == null)
            {
                return null;
            }
            // A null answer from the service passes through DownloadPdf as null, and the cache is
            // refreshed either way.
            var info = _platform.CoreRevertTemplateDocument(session.Token, documentId);
            RefreshCachedDocument(documentId);
            return DownloadPdf(info);
        }

        private void CacheDocuments(int[] documentIds)
        {
            var session = _session;
            // Ids of zero or less are dropped and repeats removed; for example, {5, 0, 5, 9} asks
            // for 5 and 9.
            var ids = documentIds.Where(id => id > 0).Distinct().ToArray();
            if (session == null || ids.Length == 0)
            {
                return;
            }
            // One service call lists the server times; null means it failed, and nothing changes.
            var summaries = _platform.CoreGetDocumentSummaries(session.Token, ids);
            if (summaries == null)
            {
                return;
            }
            lock (_documentLock)
            {
                // The index maps each cached document to the server time it was fetched at. It
                // lives under "s/docs/", which sync skips.
                var index = ReadPage<DocumentIndexPage>(_documentIndexPath) ?? new DocumentIndexPage();
                foreach (var summary in summaries)
                {
                    var path = DocumentPath(summary.DocumentId);
                    // A document is fetched again when its server time differs from the index or
                    // its file is gone.
                    if (index.GetDateTime(summary.DocumentId) == summary.DateTime && _platform.FileExists(path))
                    {
                        continue;
                    }
                    var bytes = _platform.CoreGetBlobDocument(summary.BlobUrl);
                    // A failed download leaves the index unchanged, so the document is tried again
                    // next time.
                    if (bytes != null)
                    {
                        _platform.FileWrite(path, bytes);
                        index.SetDateTime(summary.DocumentId, summary.DateTime);
                    }
                }
                // The index is written even when nothing was fetched, and WritePage takes the page
                // lock inside the document lock.
                WritePage(_documentIndexPath, index, null);
            }
        }

        /// <summary>
        /// A changed template replaces the cached copy, if there is one.
        /// </summary>
        private void RefreshCachedDocument(int documentId)
        {
            // An upload or revert does not fetch documents the user never cached.
            if (_platform.FileExists(DocumentPath(documentId)))
            {
                CacheDocuments(new[] { documentId });
            }
        }

        /// <summary>
        /// Replaces the PDF's address with a local temporary copy, which the viewer deletes when
        /// it closes. Null (no document) and "" (not suitable) pass through; a failed download
        /// gives null.
        /// </summary>
        private TemplateDocumentInfo DownloadPdf(TemplateDocumentInfo info)
        {
            // On entry, PDFTempFilename holds the service's address for the PDF.
            if (info == null || string.IsNullOrEmpty(info.PDFTempFilename))
            {
                return info;
            }
            var bytes = _platform.CoreGetBlobDocument(info.PDFTempFilename);
            if (bytes == null)
            {
                info.PDFTempFilename = null;
                return info;
            }
            // Each call writes a new file, named by a fresh GUID, in the system temporary folder.
            var filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(filename, bytes);
            info.PDFTempFilename = filename;
            return info;
        }

        private static string DocumentPath(int documentId)
        {
            // For example, document 42 is stored at "s/docs/42".
            return _documentsPrefix + documentId;
        }

        #endregion

        #region Feature usage

        private void RecordUsage(Guid appId, int featureCode)
        {
            // Read, append and write happen under one lock, so two activations cannot drop each
            // other's entries.
            lock (_usageLock)
            {
                var usage = ReadPage<UsagePage>(_usagePath) ?? new UsagePage();
                usage.Add(appId, featureCode, DateTime.UtcNow);
                // Stored under "u/", so sync never sends it; only FlushUsage sends usage.
                WritePage(_usagePath, usage, null);
            }
        }

        /// <summary>
        /// Sends the recorded usage and drops what the service took; entries added meanwhile stay.
        /// Called only once the service has answered, since the platform reports success even
        /// when the call fails.
        /// </summary>
        private void FlushUsage(SessionPage session)
        {
            UsagePage usage;
            lock (_usageLock)
            {
                // Only the read is locked, and the blocking service call runs without the lock, so
                // activations are not held up.
                usage = ReadPage<UsagePage>(_usagePath);
            }
            // With no session or no entries, nothing is sent and the page is left as it is.
            if (session == null || usage == null || usage.Count == 0)
            {
                return;
            }
            if (_platform.CoreRecordFeatureUsage(session.Token, usage.AppIds, usage.FeatureCodes, usage.DateTimes))
            {
                lock (_usageLock)
                {
                    // The page is read again because entries may have been added during the call.
                    // For example, if 3 were sent and 2 added meanwhile, 5 are read, the first 3
                    // are removed and 2 are written back.
                    var current = ReadPage<UsagePage>(_usagePath) ?? new UsagePage();
                    current.RemoveFirst(usage.Count);
                    if (current.Count == 0)
                    {
                        // An empty page is deleted rather than written, so the next flush finds
                        // nothing and returns early.
                        _platform.FileDelete(_usagePath);
                    }
                    else
                    {
                        WritePage(_usagePath, current, null);
                    }
                }
            }
        }

        #endregion

        #region Threads

        /// <summary>
        /// Runs the action on a worker when called on the main thread, otherwise in place.
        /// </summary>
        private void RunOffMainThread(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == _mainThreadId)
            {
                // The main thread gets control back at once, and errors go through Guard.
                Task.Run(() => Guard(action));
            }
            else
            {
                // On any other thread the action runs in place, and the caller waits for it.
                Guard(action);
            }
        }

        /// <summary>
        /// Module code and service calls run on threads nobody waits for, so their errors are
        /// reported to the platform instead of being thrown.
        /// </summary>
        private void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, goes to the platform's debug
                // output.
                _platform.PlatformDebug(e.ToString());
            }
        }

        #endregion
    }
}
