// Stand-in for the PI Web API, tag-list API and app backend servers: their data, kept in one JSON
// file that a user edits. It is read again when its modification time changes, and the Server's
// own changes (read flags, subscriptions, tokens, log records) are written back to it.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using XFLib.Models;

namespace Server
{
    /// <summary>The data file. Every time in it is a PI time string (see PiTime).</summary>
    class Data
    {
        public List<Tag> Tags { get; set; } = new List<Tag>();
        /// <summary>Digital state sets: set name -> state name -> number. "System" holds PI's system states.</summary>
        public Dictionary<string, Dictionary<string, int>> StateSets { get; set; } = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>Tag-list API: endpoint name (e.g. GetAllDorleDorDMFPolyAITags) -> its list.</summary>
        public Dictionary<string, List<TagRef>> TagLists { get; set; } = new Dictionary<string, List<TagRef>>();
        public List<User> Users { get; set; } = new List<User>();
        /// <summary>The menu sent at login.</summary>
        public List<Menu> Menu { get; set; } = new List<Menu>();
        /// <summary>Message-setting sites and their plants (login's MsgSettingList, MsgSubscriptionList).</summary>
        public List<Msgsettinglist> Sites { get; set; } = new List<Msgsettinglist>();
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
        public List<Message> Messages { get; set; } = new List<Message>();
        /// <summary>Log records sent with LogData.</summary>
        public List<JObject> Logs { get; set; } = new List<JObject>();
        /// <summary>Set by a request that changed the data; the file is then written back.</summary>
        [JsonIgnore] public bool Dirty { get; set; }
    }

    class Tag
    {
        public string Server { get; set; }
        public string Name { get; set; }
        public string Descriptor { get; set; }
        /// <summary>Float32, Digital or String.</summary>
        public string PointType { get; set; }
        public string Units { get; set; }
        /// <summary>Digital tags: the state set their values name.</summary>
        public string StateSet { get; set; }
        /// <summary>Recorded values; the newest one that is not in the future is the current value.</summary>
        public List<RecordedValue> Values { get; set; } = new List<RecordedValue>();
    }

    class RecordedValue
    {
        public string Time { get; set; }
        /// <summary>A number (Float32), a state name (Digital, or a system state such as "Bad"), or text (String).</summary>
        public JToken Value { get; set; }
    }

    class TagRef
    {
        [JsonProperty("server")] public string Server { get; set; }
        [JsonProperty("tag")] public string Tag { get; set; }
    }

    class User
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public string TokenExpiry { get; set; }
    }

    class Category
    {
        public string Plant { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    class Subscription
    {
        public string Plant { get; set; }
        public string Category { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }

    class Message
    {
        public string Id { get; set; }
        public string Time { get; set; }
        public string Content { get; set; }
        public string PITag { get; set; }
        public string Plant { get; set; }
        public bool Read { get; set; }
    }

    /// <summary>Holds the data file; callers work on Data inside Use, under one lock.</summary>
    sealed class DataStore
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } },
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        readonly string path;
        readonly object gate = new object();
        Data data;
        DateTime loadedStamp;

        public DataStore(string path)
        {
            this.path = Path.GetFullPath(path);
            lock (gate)
            {
                Load();
            }
        }

        public T Use<T>(Func<Data, T> work)
        {
            lock (gate)
            {
                DateTime stamp = File.GetLastWriteTimeUtc(path);
                if (stamp != loadedStamp)
                {
                    loadedStamp = stamp;
                    try
                    {
                        Load();
                    }
                    catch (Exception e) when (e is JsonException || e is IOException)
                    {
                        // A half-saved or mistyped edit: keep answering from the last good data.
                        Console.Error.WriteLine($"Server: {path} not read again: {e.Message}");
                    }
                }
                T result = work(data);
                if (data.Dirty)
                {
                    data.Dirty = false;
                    string tmp = path + ".tmp";
                    File.WriteAllText(tmp, Write(JToken.FromObject(data, JsonSerializer.Create(Settings))) + "\n");
                    File.Move(tmp, path, true);
                    loadedStamp = File.GetLastWriteTimeUtc(path);
                }
                return result;
            }
        }

        void Load()
        {
            loadedStamp = File.GetLastWriteTimeUtc(path);
            data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(path), Settings) ?? new Data();
        }

        /// <summary>Indented JSON that keeps short objects and arrays (a recorded value, a tag reference) on one line.</summary>
        static string Write(JToken token, string indent = "")
        {
            string flat = token.ToString(Formatting.None);
            if (!(token is JContainer container) || flat.Length <= 160)
            {
                return flat;
            }
            string inner = indent + "  ";
            var sb = new StringBuilder();
            bool isObject = token is JObject;
            sb.Append(isObject ? "{\n" : "[\n");
            int i = 0;
            foreach (JToken child in container.Children())
            {
                sb.Append(inner);
                if (child is JProperty p)
                {
                    sb.Append(JsonConvert.ToString(p.Name)).Append(": ").Append(Write(p.Value, inner));
                }
                else
                {
                    sb.Append(Write(child, inner));
                }
                sb.Append(++i < container.Count ? ",\n" : "\n");
            }
            return sb.Append(indent).Append(isObject ? "}" : "]").ToString();
        }
    }
}
