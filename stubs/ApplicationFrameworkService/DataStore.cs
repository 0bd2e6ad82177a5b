// Stand-in for the Application Framework web service (the real one can't be had): users from users.xml,
// sessions, synchronised pages and usage records, kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using AFCoreLib.ApplicationFrameworkService;

namespace ApplicationFrameworkService
{
    public class User
    {
        public string Email;
        public string Password;
        public string Name;
        public string CompanyName;
        public string DivisionName;
        public string DivisionAddress;
        public string DivisionWorkTelephone;
        public int SectorId;
        public int DivisionId;
        public int ContactId;
        public int CountryId;
        public int CompanyId;
        public bool CanEditTemplates;
        public List<AppFeatureDTO> Features = new List<AppFeatureDTO>();
    }

    public class StoredPage
    {
        public int Id;
        public string Path;
        public string Summary;
        public DateTime DateTime;
        // E-mail of the user a "u/..." page belongs to; null for pages every user sees.
        public string Owner;
        public string LastModifiedBy;
        public byte[] Content;
    }

    public class Session
    {
        public string Token;
        public string Email;
    }

    public class StoreState
    {
        public int NextPageId = 1;
        public List<StoredPage> Pages = new List<StoredPage>();
        public List<Session> Sessions = new List<Session>();
    }

    public class DataStore
    {
        readonly object _lock = new object();
        readonly string _stateFile;
        readonly string _usageFile;
        readonly List<User> _users;
        StoreState _state;

        public DataStore(string dataFolder, string exeFolder)
        {
            Directory.CreateDirectory(dataFolder);
            _stateFile = Path.Combine(dataFolder, "store.xml");
            _usageFile = Path.Combine(dataFolder, "usage.txt");
            var usersFile = Path.Combine(dataFolder, "users.xml");
            _users = LoadUsers(File.Exists(usersFile) ? usersFile : Path.Combine(exeFolder, "users.xml"));

            if (File.Exists(_stateFile))
            {
                using (var stream = File.OpenRead(_stateFile))
                {
                    _state = (StoreState)new XmlSerializer(typeof(StoreState)).Deserialize(stream);
                }
            }
            else
            {
                _state = new StoreState();
                SeedPages(Path.Combine(exeFolder, "seed"));
                Save();
            }
        }

        public User Login(string emailAddress, string password, out string token)
        {
            token = null;
            var user = _users.FirstOrDefault(u => string.Equals(u.Email, emailAddress, StringComparison.OrdinalIgnoreCase) && u.Password == password);
            if (user != null)
            {
                lock (_lock)
                {
                    token = Guid.NewGuid().ToString("N");
                    _state.Sessions.Add(new Session() { Token = token, Email = user.Email });
                    Save();
                }
            }
            return user;
        }

        public User UserForToken(string token)
        {
            lock (_lock)
            {
                var session = _state.Sessions.FirstOrDefault(s => s.Token == token);
                return session == null ? null : FindUser(session.Email);
            }
        }

        public string UserName(string email)
        {
            var user = FindUser(email);
            return user == null ? email : user.Name;
        }

        public void RecordUsage(User user, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes)
        {
            lock (_lock)
            {
                File.AppendAllLines(_usageFile, appIds.Select((a, i) => string.Join("\t",
                    DateTime.UtcNow.ToString("o"), user.Email, a.ToString(), featureCodes[i].ToString(), dateTimes[i].ToString("o"))));
            }
        }

        public List<StoredPage> VisiblePages(User user, Guid[] appIds)
        {
            lock (_lock)
            {
                return _state.Pages.Where(p => IsVisible(p, user) && BelongsTo(p.Path, appIds)).ToList();
            }
        }

        public StoredPage FindPage(User user, int id)
        {
            lock (_lock)
            {
                return _state.Pages.FirstOrDefault(p => p.Id == id && IsVisible(p, user));
            }
        }

        /// <summary>
        /// Stores the uploaded pages by path (a new Id for a new path) and deletes the given Ids,
        /// returning the stored pages in upload order.
        /// </summary>
        public List<StoredPage> Synchronise(User user, PageDTO[] copyToServer, int[] deleteFromServer)
        {
            lock (_lock)
            {
                var stored = new List<StoredPage>();
                foreach (var page in copyToServer)
                {
                    var owner = page.Path.StartsWith("u/", StringComparison.OrdinalIgnoreCase) ? user.Email : null;
                    var existing = _state.Pages.FirstOrDefault(p => p.Owner == owner && string.Equals(p.Path, page.Path, StringComparison.OrdinalIgnoreCase));
                    if (existing == null)
                    {
                        existing = new StoredPage() { Id = _state.NextPageId++, Path = page.Path, Owner = owner };
                        _state.Pages.Add(existing);
                    }
                    existing.Summary = page.Summary;
                    existing.Content = page.Content;
                    existing.DateTime = DateTime.UtcNow;
                    existing.LastModifiedBy = user.Email;
                    stored.Add(existing);
                }
                _state.Pages.RemoveAll(p => deleteFromServer.Contains(p.Id) && IsVisible(p, user) && !stored.Contains(p));
                Save();
                return stored;
            }
        }

        #region Private methods

        User FindUser(string email)
        {
            return _users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        static bool IsVisible(StoredPage page, User user)
        {
            return page.Owner == null || string.Equals(page.Owner, user.Email, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first segment of a path that is a Guid names the application the page belongs to;
        /// a path without one belongs to every application.
        /// </summary>
        static bool BelongsTo(string path, Guid[] appIds)
        {
            foreach (var segment in path.Split('/'))
            {
                Guid appId;
                if (Guid.TryParse(segment, out appId))
                    return appIds.Contains(appId);
            }
            return true;
        }

        void SeedPages(string seedFolder)
        {
            if (!Directory.Exists(seedFolder))
                return;
            foreach (var file in Directory.GetFiles(seedFolder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var path = file.Substring(seedFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                if (path.StartsWith("documents/", StringComparison.Ordinal))
                    continue;
                if (path.EndsWith(".pag", StringComparison.OrdinalIgnoreCase))
                    path = path.Substring(0, path.Length - 4);
                _state.Pages.Add(new StoredPage() { Id = _state.NextPageId++, Path = path, DateTime = DateTime.UtcNow, Content = File.ReadAllBytes(file) });
            }
        }

        void Save()
        {
            var temporaryFile = _stateFile + ".tmp";
            using (var stream = File.Create(temporaryFile))
            {
                new XmlSerializer(typeof(StoreState)).Serialize(stream, _state);
            }
            if (File.Exists(_stateFile))
                File.Delete(_stateFile);
            File.Move(temporaryFile, _stateFile);
        }

        static List<User> LoadUsers(string usersFile)
        {
            return XDocument.Load(usersFile).Root.Elements("user").Select(u => new User()
                {
                    Email = (string)u.Attribute("email"),
                    Password = (string)u.Attribute("password"),
                    Name = (string)u.Attribute("name"),
                    CompanyName = (string)u.Attribute("companyName"),
                    DivisionName = (string)u.Attribute("divisionName"),
                    DivisionAddress = (string)u.Attribute("divisionAddress"),
                    DivisionWorkTelephone = (string)u.Attribute("divisionWorkTelephone"),
                    SectorId = (int?)u.Attribute("sectorId") ?? 0,
                    DivisionId = (int?)u.Attribute("divisionId") ?? 0,
                    ContactId = (int?)u.Attribute("contactId") ?? 0,
                    CountryId = (int?)u.Attribute("countryId") ?? 0,
                    CompanyId = (int?)u.Attribute("companyId") ?? 0,
                    CanEditTemplates = (bool?)u.Attribute("canEditTemplates") ?? false,
                    Features = u.Elements("feature").Select(f => new AppFeatureDTO() { AppId = (Guid)f.Attribute("app"), Feature = (int)f.Attribute("code") }).ToList()
                }).ToList();
        }

        #endregion
    }
}
