// Stands in for the game's web server: its store of accounts, levels, best times and the message of the day, kept as plain files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

// Files in the store folder (all may be edited by hand while the server is stopped or running):
//   accounts.xml   <accounts><account username="" longname="" password="" email="" access="player"/></accounts>
//                  access is player, moderator or admin
//   levels.xml     <levels><level id="1" title="" owner="" published="true"/></levels>
//   levels/<id>.level   the level XML as uploaded
//   times.xml      <times><time level="" player="" seconds=""/></times>   best time per player and level
//   motd.xml       the message of the day, served as it is (no XML declaration: the game reads the first node)
internal class ServerStore
{
    private readonly object storeLock = new object();
    private string folder;

    public ServerStore(string folder)
    {
        this.folder = folder;
    }

    public string Folder { get { return folder; } }
    public string MotdFile { get { return Path.Combine(folder, "motd.xml"); } }


    // Writes a default message of the day when there is none yet.
    public void SeedMotd(string link)
    {
        lock (storeLock)
        {
            Directory.CreateDirectory(folder);
            if (File.Exists(MotdFile))
            {
                return;
            }

            XElement message = new XElement("message",
                new XElement("publish-date", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                new XElement("title", "Message of the day"),
                new XElement("text", "Served by the game server stand-in from " + Path.GetFullPath(MotdFile) + "; edit that file to change it."),
                new XElement("link", link),
                new XElement("imageurl", string.Empty));
            Save(new XElement("messages", message), MotdFile);
        }
    }


    public byte[] ReadMotd()
    {
        lock (storeLock)
        {
            return File.Exists(MotdFile) ? File.ReadAllBytes(MotdFile) : null;
        }
    }


    public XElement CheckLogin(string username, string password)
    {
        lock (storeLock)
        {
            XElement account = FindAccount(Load("accounts.xml", "accounts"), username, password);
            if (account == null)
            {
                return new XElement("login", new XAttribute("valid", "false"));
            }
            return new XElement("login", new XAttribute("valid", "true"),
                new XElement("access", new XAttribute("level", Attribute(account, "access", "player"))));
        }
    }


    public XElement CreateUser(FormFields form)
    {
        string[,] required = {
            { "form_username", "a user name" },
            { "form_longname", "a display name" },
            { "form_password", "a password" },
            { "form_confirmPassword", "the password again" },
            { "form_email", "an e-mail address" },
            { "form_confirmEmail", "the e-mail address again" },
        };
        for (int i = 0; i < required.GetLength(0); i++)
        {
            if (string.IsNullOrEmpty(form.Get(required[i, 0])))
            {
                return Failure("createuser", "Please enter " + required[i, 1] + ".");
            }
        }

        string username = form.Get("form_username");
        if (form.Get("form_password") != form.Get("form_confirmPassword"))
        {
            return Failure("createuser", "The two passwords do not match.");
        }
        if (form.Get("form_email") != form.Get("form_confirmEmail"))
        {
            return Failure("createuser", "The two e-mail addresses do not match.");
        }

        lock (storeLock)
        {
            XElement accounts = Load("accounts.xml", "accounts");
            foreach (XElement account in accounts.Elements("account"))
            {
                if (SameName(Attribute(account, "username", null), username))
                {
                    return Failure("createuser", "The user name " + username + " is already taken.");
                }
            }

            accounts.Add(new XElement("account",
                new XAttribute("username", username),
                new XAttribute("longname", form.Get("form_longname")),
                new XAttribute("password", form.Get("form_password")),
                new XAttribute("email", form.Get("form_email")),
                new XAttribute("access", "player")));
            Save(accounts, Path.Combine(folder, "accounts.xml"));
            return new XElement("createuser", new XAttribute("success", "true"));
        }
    }


    public XElement UploadLevel(string username, string password, string title, bool published, byte[] levelFile)
    {
        lock (storeLock)
        {
            XElement account = FindAccount(Load("accounts.xml", "accounts"), username, password);
            if (account == null)
            {
                return Failure("upload", "Unknown user name or wrong password.");
            }
            if (levelFile == null || levelFile.Length == 0)
            {
                return Failure("upload", "No level file was sent.");
            }
            try
            {
                new XmlDocument().LoadXml(Encoding.UTF8.GetString(levelFile).TrimStart('\uFEFF'));
            }
            catch (XmlException e)
            {
                return Failure("upload", "The level file is not valid XML: " + e.Message);
            }

            XElement levels = Load("levels.xml", "levels");
            int id = 1;
            foreach (XElement level in levels.Elements("level"))
            {
                int used;
                if (int.TryParse(Attribute(level, "id", null), out used) && used >= id)
                {
                    id = used + 1;
                }
            }

            Directory.CreateDirectory(Path.Combine(folder, "levels"));
            File.WriteAllBytes(LevelFile(id), levelFile);

            string owner = Attribute(account, "username", username);
            levels.Add(new XElement("level",
                new XAttribute("id", id),
                new XAttribute("title", title == null ? string.Empty : title),
                new XAttribute("owner", owner),
                new XAttribute("published", published ? "true" : "false")));
            Save(levels, Path.Combine(folder, "levels.xml"));

            return new XElement("upload", new XAttribute("success", "true"), new XAttribute("id", id));
        }
    }


    // Every published level.
    public XElement LevelList()
    {
        lock (storeLock)
        {
            XElement reply = new XElement("levels");
            foreach (XElement level in Load("levels.xml", "levels").Elements("level"))
            {
                if (Attribute(level, "published", "false") == "true")
                {
                    reply.Add(ListEntry(level));
                }
            }
            return reply;
        }
    }


    // The levels the given account uploaded; none when the account is unknown.
    public XElement EditableLevelList(string username, string password)
    {
        lock (storeLock)
        {
            XElement reply = new XElement("levels");
            XElement account = FindAccount(Load("accounts.xml", "accounts"), username, password);
            if (account == null)
            {
                return reply;
            }
            foreach (XElement level in Load("levels.xml", "levels").Elements("level"))
            {
                if (SameName(Attribute(level, "owner", null), Attribute(account, "username", null)))
                {
                    reply.Add(ListEntry(level));
                }
            }
            return reply;
        }
    }


    // The stored level file, or null when there is no level of that id.
    public byte[] ReadLevel(string idText)
    {
        int id;
        if (!int.TryParse(idText, NumberStyles.None, CultureInfo.InvariantCulture, out id))
        {
            return null;
        }
        lock (storeLock)
        {
            return File.Exists(LevelFile(id)) ? File.ReadAllBytes(LevelFile(id)) : null;
        }
    }


    // Keeps the player's best time for the level.
    public XElement SendLevelTime(string player, string level, string timeText)
    {
        double seconds;
        if (string.IsNullOrEmpty(player) || string.IsNullOrEmpty(level))
        {
            return Failure("leveltime", "A player id and a level id are needed.");
        }
        if (string.IsNullOrEmpty(timeText))
        {
            return Failure("leveltime", "No level time was sent.");
        }
        if (!TryParseSeconds(timeText, out seconds))
        {
            return Failure("leveltime", "The level time " + timeText + " is not a number of seconds.");
        }

        lock (storeLock)
        {
            XElement times = Load("times.xml", "times");
            XElement entry = times.Elements("time").FirstOrDefault(
                t => Attribute(t, "level", null) == level && Attribute(t, "player", null) == player);
            if (entry == null)
            {
                entry = new XElement("time", new XAttribute("level", level), new XAttribute("player", player),
                    new XAttribute("seconds", FormatSeconds(seconds)));
                times.Add(entry);
            }
            else
            {
                double best;
                if (!TryParseSeconds(Attribute(entry, "seconds", null), out best) || seconds < best)
                {
                    entry.SetAttributeValue("seconds", FormatSeconds(seconds));
                }
            }
            Save(times, Path.Combine(folder, "times.xml"));

            return new XElement("leveltime", new XAttribute("success", "true"),
                new XAttribute("best", Attribute(entry, "seconds", null)));
        }
    }


    // The best times of the listed players for the level, fastest first.
    public XElement FetchHighScores(string level, string friendList)
    {
        List<string> players = new List<string>();
        foreach (string id in (friendList == null ? string.Empty : friendList).Split(','))
        {
            if (id.Trim().Length > 0 && !players.Contains(id.Trim()))
            {
                players.Add(id.Trim());
            }
        }

        lock (storeLock)
        {
            List<XElement> scores = new List<XElement>();
            foreach (XElement time in Load("times.xml", "times").Elements("time"))
            {
                double seconds;
                if (Attribute(time, "level", null) == level && players.Contains(Attribute(time, "player", null))
                    && TryParseSeconds(Attribute(time, "seconds", null), out seconds))
                {
                    scores.Add(new XElement("score",
                        new XAttribute("facebook_id", Attribute(time, "player", null)),
                        new XAttribute("level_time", FormatSeconds(seconds))));
                }
            }
            scores.Sort((a, b) => double.Parse(Attribute(a, "level_time", null), CultureInfo.InvariantCulture)
                .CompareTo(double.Parse(Attribute(b, "level_time", null), CultureInfo.InvariantCulture)));
            return new XElement("high_score_data", scores);
        }
    }


    private XElement FindAccount(XElement accounts, string username, string password)
    {
        if (string.IsNullOrEmpty(username) || password == null)
        {
            return null;
        }
        foreach (XElement account in accounts.Elements("account"))
        {
            if (SameName(Attribute(account, "username", null), username) && Attribute(account, "password", null) == password)
            {
                return account;
            }
        }
        return null;
    }


    private static XElement ListEntry(XElement level)
    {
        return new XElement("level",
            new XAttribute("id", Attribute(level, "id", string.Empty)),
            new XAttribute("title", Attribute(level, "title", string.Empty)));
    }


    private static XElement Failure(string root, string reason)
    {
        return new XElement(root, new XAttribute("success", "false"), new XAttribute("string", reason));
    }


    private static bool SameName(string a, string b)
    {
        return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }


    private static string Attribute(XElement element, string name, string fallback)
    {
        XAttribute attribute = element.Attribute(name);
        return attribute == null ? fallback : attribute.Value;
    }


    // Seconds come with a decimal point; a decimal comma is read as a point too.
    private static bool TryParseSeconds(string text, out double seconds)
    {
        seconds = 0;
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        return double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)
            && seconds >= 0 && !double.IsInfinity(seconds);
    }


    private static string FormatSeconds(double seconds)
    {
        return seconds.ToString("0.###", CultureInfo.InvariantCulture);
    }


    private string LevelFile(int id)
    {
        return Path.Combine(folder, "levels", id.ToString(CultureInfo.InvariantCulture) + ".level");
    }


    private XElement Load(string fileName, string rootName)
    {
        string path = Path.Combine(folder, fileName);
        return File.Exists(path) ? XElement.Load(path) : new XElement(rootName);
    }


    private static void Save(XElement root, string path)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.OmitXmlDeclaration = true;
        settings.Encoding = new UTF8Encoding(false);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (XmlWriter writer = XmlWriter.Create(path, settings))
        {
            root.WriteTo(writer);
        }
    }
}
