// Stand-in for the game's own web server (JSON POST to <base URL><request name>), its file host (flag pictures) and the location service: answers WWW requests in-process, for one local player, and keeps what it is sent in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Answers the game's web requests inside the process and keeps all server state in static fields.
/// Answer routes by URL: the location address gives the country code, the file host gives a tiny
/// picture, and anything under Url goes through Sync, is logged in Requests, then must carry an
/// AuthToken equal to the one made by the latest registeruser, except for registeruser and
/// crashreport. Handle then builds the JSON reply for the request name: an unknown name gives null,
/// which becomes a 404 error, and a thrown exception becomes a 500 error. Sync wipes the stored
/// users, levels and boards whenever the persistent data path changes.
/// </summary>
public static class GameServer
{
    /// <summary>The base URL the stand-in answers; a WWW to any other URL fails as if offline.</summary>
    public static string Url = "https://services.gameservices.example/services/";
    /// <summary>The game's file host: any file there is a small picture.</summary>
    public static string FilesUrl = "http://www.gameservices.example/games/";
    /// <summary>The location service the game asks for its country, and the two-letter code it answers (null: unreachable).</summary>
    public static string LocationUrl = "http://ipinfo.io/country", Country = "US";
    /// <summary>The key the game's AuthToken header is checked against, and the role and options a registration receives.</summary>
    public static string GameKey = "YOUR_GAME_KEY";
    public static int Role;
    public static readonly Dictionary<string, string> Options = new Dictionary<string, string>();

    private const int EntriesPerPage = 100;
    private const int LevelsPerPage = 10;

    private class Level
    {
        public string Id, Name, Author, Header, Data, Thumbnail, Owner;
        public int Status, Order;
        public readonly Dictionary<string, int[]> Ratings = new Dictionary<string, int[]>();
        public double Average(int i) { return Ratings.Count == 0 ? 0 : Ratings.Values.Average(r => r[i]); }
    }

    private class Entry
    {
        public string Id, FirstName, LastName, Country;
        public double Score;
    }

    private static string _session;
    private static readonly List<KeyValuePair<string, JSONObject>> _requests = new List<KeyValuePair<string, JSONObject>>();
    private static readonly Dictionary<string, string> _userNames = new Dictionary<string, string>();
    private static readonly List<Level> _levels = new List<Level>();
    private static readonly Dictionary<string, List<Entry>> _boards = new Dictionary<string, List<Entry>>();
    private static string _device = string.Empty, _country = string.Empty, _token;
    private static int _order;

    /// <summary>Every request received this session: its name and JSON body, in order.</summary>
    public static List<KeyValuePair<string, JSONObject>> Requests { get { Sync(); return _requests; } }

    /// <summary>The body of the reply (null on error) to a request; error is set for an unknown URL or request, or a request other than
    /// registeruser/crashreport without the AuthToken of the last registration.</summary>
    internal static byte[] Answer(string url, byte[] body, Dictionary<string, string> headers, out string error)
    {
        error = "Cannot resolve destination host";
        if (url == null) return null;
        if (url == LocationUrl && Country != null) { error = null; return Encoding.UTF8.GetBytes(Country + "\n"); }
        if (!string.IsNullOrEmpty(FilesUrl) && url.StartsWith(FilesUrl, StringComparison.OrdinalIgnoreCase)) { error = null; return Png(16, 11); }
        if (string.IsNullOrEmpty(Url) || !url.StartsWith(Url, StringComparison.OrdinalIgnoreCase)) return null;
        Sync();
        string name = url.Substring(Url.Length);
        var data = new JSONObject(body == null ? null : Encoding.UTF8.GetString(body));
        _requests.Add(new KeyValuePair<string, JSONObject>(name, data));
        name = name.ToLowerInvariant();
        string token;
        if (name != "registeruser" && name != "crashreport" && (headers == null || !headers.TryGetValue("AuthToken", out token) || token != _token))
        {
            error = "401 Unauthorized";
            return null;
        }
        JSONObject reply;
        try { reply = Handle(name, data); }
        catch (Exception e)
        {
            error = "500 Internal Server Error: " + e.Message;
            return null;
        }
        if (reply == null)
        {
            error = "404 Not Found";
            return null;
        }
        error = null;
        return Encoding.UTF8.GetBytes(reply.ToString());
    }

    /// <summary>A picture file: just the PNG header giving its size.</summary>
    internal static byte[] Png(int width, int height)
    {
        // Unlike a real PNG file, this has no pixel data. It holds only the 8-byte signature and
        // the IHDR tag, with the low byte of width and height at offsets 19 and 23, so 64 by 64
        // stores 64 in each.
        var png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        png[19] = (byte)width;
        png[23] = (byte)height;
        return png;
    }

    /// <summary>For Engine.Reset: the settings back to their defaults.</summary>
    internal static void Reset()
    {
        Url = "https://services.gameservices.example/services/";
        FilesUrl = "http://www.gameservices.example/games/";
        LocationUrl = "http://ipinfo.io/country";
        Country = "US";
        GameKey = "YOUR_GAME_KEY";
        Role = 0;
        Options.Clear();
        _session = null;
    }

    /// <summary>A fresh data folder (Engine.Reset) starts a fresh server.</summary>
    private static void Sync()
    {
        if (_session == Application.persistentDataPath) return;
        _session = Application.persistentDataPath;
        _requests.Clear();
        _userNames.Clear();
        _levels.Clear();
        _boards.Clear();
        _device = _country = string.Empty;
        _token = null;
        _order = 0;
    }

    private static JSONObject Handle(string name, JSONObject data)
    {
        switch (name)
        {
            case "registeruser":
            {
                _device = Str(data, "DeviceId");
                _country = Str(data, "Country");
                // The AuthToken header the game must send from now on: PBKDF2 (HMAC-SHA1, 1000 rounds, 24 bytes) of the game key with this salt.
                var salt = Guid.NewGuid().ToByteArray();
                _token = Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(GameKey, salt, 1000, HashAlgorithmName.SHA1, 24));
                return Obj("success", true, "message", "", "AlphaMobileToken", Guid.NewGuid().ToString("N"), "key", Convert.ToBase64String(salt),
                    "Options", Arr(Options.Select(o => Obj("KeyName", o.Key, "Value", o.Value))), "Role", Role);
            }
            case "crashreport":
            case "saveactions":
                return Obj("success", true);
            case "postscore":
            {
                var board = Board(data);
                string id = Str(data, "FacebookAppId");
                double score = Num(data, "Score");
                var entry = board.FirstOrDefault(e => e.Id == id);
                if (entry == null) board.Add(entry = new Entry { Id = id, Score = score });
                entry.Score = Math.Min(entry.Score, score);
                entry.FirstName = Str(data, "FirstName");
                entry.LastName = Str(data, "LastName");
                entry.Country = _country;
                return Obj("success", true);
            }
            case "getleaderboards":
            {
                // Scores are times: the lowest ranks first. With FacebookAppIds only those players are listed, on one page.
                var sorted = Board(data).OrderBy(e => e.Score).ToList();
                var ids = data.GetField("FacebookAppIds");
                var rows = ids != null ? sorted.Where(e => ids.list.Any(i => i.str == e.Id)).ToList()
                    : sorted.Skip(Int(data, "Page") * EntriesPerPage).Take(EntriesPerPage).ToList();
                return Obj("success", true, "Count", ids != null ? rows.Count : sorted.Count,
                    "Entries", Arr(rows.Select(e => Obj("FirstName", e.FirstName, "LastName", e.LastName, "FacebookAppId", e.Id, "Score", e.Score, "Country", e.Country))));
            }
            case "getrank":
            {
                var board = Board(data);
                double score = Num(data, "Score");
                var id = data.GetField("FacebookAppId");
                return Obj("success", true, "Rank", 1 + board.Count(e => e.Score < score), "Count", board.Count,
                    "InLeaderboards", id != null && board.Any(e => e.Id == id.str));
            }
            case "goolevelupdateusername":
            {
                string userName = Str(data, "UserName");
                bool taken = _userNames.Any(kv => kv.Key != _device && string.Equals(kv.Value, userName, StringComparison.OrdinalIgnoreCase));
                if (!taken) _userNames[_device] = userName;
                return Obj("success", !taken);
            }
            case "goolevelupload":
            {
                var old = Find(data, "Id");
                if (old != null && old.Owner != _device) return Obj("success", false, "reason", " (the level id belongs to another player)");
                _levels.Remove(old);
                _levels.Add(new Level
                {
                    Id = Str(data, "Id"), Name = Str(data, "LevelName"), Author = Str(data, "Author"), Header = Str(data, "LevelHeader"),
                    Data = Str(data, "LevelData"), Thumbnail = Str(data, "ThumbnailData"), Owner = _device, Status = 0, Order = ++_order
                });
                return Obj("success", true, "message", "");
            }
            case "goolevelstatus":
                return Obj("success", true, "results", Arr(_levels.Where(l => l.Owner == _device).Select(l => Obj("Id", l.Id, "Status", l.Status, "Reason", ""))));
            case "goolevelsget":
            {
                // Sorting: 0 newest first, 1 best rated, 2 hardest, else by name. Filters match part of the name/author.
                string nameFilter = Str(data, "levelNameFilter"), authorFilter = Str(data, "authorFilter");
                var found = _levels.Where(l => l.Name.IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) >= 0
                    && l.Author.IndexOf(authorFilter, StringComparison.OrdinalIgnoreCase) >= 0);
                int sorting = Int(data, "sorting");
                found = sorting == 0 ? found.OrderByDescending(l => l.Order) : sorting == 1 ? found.OrderByDescending(l => l.Average(0))
                    : sorting == 2 ? found.OrderByDescending(l => l.Average(1)) : found.OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase);
                var list = found.ToList();
                int totalPages = Math.Max(1, (list.Count + LevelsPerPage - 1) / LevelsPerPage);
                int page = Math.Max(0, Math.Min(totalPages - 1, Int(data, "pageIndex")));
                return Obj("success", true, "totalPages", totalPages, "pageIndex", page, "gooLevels", Arr(list.Skip(page * LevelsPerPage).Take(LevelsPerPage).Select(l =>
                    Obj("Id", l.Id, "LevelName", l.Name, "Owned", l.Owner == _device, "AverageRating", l.Average(0), "AverageDifficulty", l.Average(1), "Author", l.Author, "LevelHeader", l.Header))));
            }
            case "gooleveldownload":
            {
                var level = Find(data, "Id");
                return level == null ? Obj("success", false) : Obj("success", true, "LevelData", level.Data);
            }
            case "goolevelthumbnail":
            {
                var level = Find(data, "Id");
                return level == null ? Obj("success", false) : Obj("success", true, "ThumbnailData", level.Thumbnail);
            }
            case "goolevelremove":
            {
                var level = Find(data, "Id");
                bool owned = level != null && level.Owner == _device;
                if (owned) _levels.Remove(level);
                return Obj("success", owned);
            }
            case "goolevelrate":
            {
                var level = Find(data, "LevelId");
                if (level == null) return Obj("success", false);
                level.Ratings[_device] = new[] { Int(data, "Rating"), Int(data, "Difficulty") };
                return Obj("success", true);
            }
        }
        return null;
    }

    private static List<Entry> Board(JSONObject data)
    {
        string deviceType = Str(data, "DeviceType");
        List<Entry> board;
        if (!_boards.TryGetValue(deviceType, out board)) _boards[deviceType] = board = new List<Entry>();
        return board;
    }

    private static Level Find(JSONObject data, string field)
    {
        string id = Str(data, field);
        return _levels.FirstOrDefault(l => l.Id == id);
    }

    private static string Str(JSONObject data, string name) { string value = string.Empty; data.GetField(ref value, name); return value; }
    private static int Int(JSONObject data, string name) { int value = 0; data.GetField(ref value, name); return value; }
    private static double Num(JSONObject data, string name) { double value = 0; data.GetField(ref value, name); return value; }

    private static JSONObject Arr(IEnumerable<JSONObject> items) { return new JSONObject(items.ToArray()); }

    /// <summary>An object from name/value pairs (string, int, double, bool or JSONObject values).</summary>
    private static JSONObject Obj(params object[] pairs)
    {
        var o = new JSONObject();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            var v = pairs[i + 1];
            o.AddField((string)pairs[i], v as JSONObject ?? (v is bool b ? JSONObject.Bool(b) : v is int n ? JSONObject.Number(n)
                : v is double d ? JSONObject.Number(d) : v == null ? null : JSONObject.CreateStringObject(v.ToString())));
        }
        return o;
    }
}
