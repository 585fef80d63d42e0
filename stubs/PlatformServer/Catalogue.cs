// Stand-in for the platform sign-in and product service; the users and the product catalogue, read from the
// data files at start, and the catalogue's search and links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PlatformServer
{
    public class UserRecord
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public List<string> Roles { get; set; } = new List<string>();
        public bool TwoFactor { get; set; }
    }

    public class DocumentRecord
    {
        public string Id { get; set; } = "";
        public string Type { get; set; } = "";
        public string Title { get; set; } = "";
        public string File { get; set; } = "";
    }

    public class ArticleRecord
    {
        public string Id { get; set; } = "";
        public string Number { get; set; } = "";
        public string Type { get; set; } = "";
        public string Status { get; set; } = "";
        public Dictionary<string, string> Description { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Description2 { get; set; } = new Dictionary<string, string>();
        public string LockReason { get; set; } = "";
        public string Successor { get; set; } = "";
        public string Image { get; set; } = "";
        public List<string> Documents { get; set; } = new List<string>();
    }

    public class CatalogueFile
    {
        public List<DocumentRecord> Documents { get; set; } = new List<DocumentRecord>();
        public List<ArticleRecord> Articles { get; set; } = new List<ArticleRecord>();
    }

    public class Catalogue
    {
        static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        public string DataDirectory { get; }
        public List<UserRecord> Users { get; }
        public List<ArticleRecord> Articles { get; }
        public Dictionary<string, DocumentRecord> Documents { get; }

        public Catalogue(string dataDirectory)
        {
            DataDirectory = dataDirectory;
            Users = JsonSerializer.Deserialize<List<UserRecord>>(File.ReadAllText(Path.Combine(dataDirectory, "users.json")), ReadOptions);
            var file = JsonSerializer.Deserialize<CatalogueFile>(File.ReadAllText(Path.Combine(dataDirectory, "articles.json")), ReadOptions);
            Articles = file.Articles;
            Documents = file.Documents.ToDictionary(d => d.Id, StringComparer.Ordinal);
            foreach (var a in Articles)
                foreach (var d in a.Documents)
                    if (!Documents.ContainsKey(d))
                        throw new InvalidDataException($"article {a.Id} names unknown document {d}");
        }

        public UserRecord FindUser(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || password == null) return null;
            return Users.FirstOrDefault(u => u.Username == username && u.Password == password);
        }

        public ArticleRecord FindArticle(string id) => Articles.FirstOrDefault(a => a.Id == id);

        /// <summary>The text for a language such as "de", "de-DE" or "de_DE"; English, then any, when missing.</summary>
        public static string Localized(Dictionary<string, string> texts, string lang)
        {
            if (texts == null || texts.Count == 0) return "";
            string key = string.IsNullOrEmpty(lang) ? "en" : lang.Trim().ToLowerInvariant();
            if (key.Length > 2) key = key.Substring(0, 2);
            if (texts.TryGetValue(key, out var text)) return text;
            if (texts.TryGetValue("en", out text)) return text;
            return texts.Values.First();
        }

        /// <summary>Articles whose number, type or description (in the asked language) contains the query,
        /// ignoring case, ordered by number; an empty query matches all.</summary>
        public List<ArticleRecord> Search(string query, string lang)
        {
            string q = (query ?? "").Trim();
            return Articles
                .Where(a => q.Length == 0
                    || a.Number.Contains(q, StringComparison.OrdinalIgnoreCase)
                    || a.Type.Contains(q, StringComparison.OrdinalIgnoreCase)
                    || Localized(a.Description, lang).Contains(q, StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => a.Number, StringComparer.Ordinal)
                .ToList();
        }

        public ArticleRecord Next(ArticleRecord a) => string.IsNullOrEmpty(a.Successor) ? null : FindArticle(a.Successor);

        public ArticleRecord Previous(ArticleRecord a) => Articles.FirstOrDefault(p => p.Successor == a.Id);

        /// <summary>The end of the successor chain, or null when the article has no successor.</summary>
        public ArticleRecord Latest(ArticleRecord a)
        {
            var seen = new HashSet<string> { a.Id };
            ArticleRecord latest = null;
            for (var next = Next(a); next != null && seen.Add(next.Id); next = Next(next))
                latest = next;
            return latest;
        }

        /// <summary>The article's documents grouped by type, groups in the order their first document appears.</summary>
        public List<(string Type, List<DocumentRecord> Documents)> DocumentGroups(ArticleRecord a)
        {
            return a.Documents
                .Select(id => Documents[id])
                .GroupBy(d => d.Type)
                .Select(g => (g.Key, g.ToList()))
                .ToList();
        }
    }
}
