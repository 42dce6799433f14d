// Working in-process replacement for the Firebase Realtime Database server: one JSON-like tree per
// process, with references, multi-path updates, reads, push keys and value listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        private static FirebaseDatabase defaultInstance;
        private static long lastPushTicks;
        private SortedDictionary<string, object> root = NewNode();
        private readonly List<(string path, DatabaseReference sender, EventHandler<ValueChangedEventArgs> handler)> listeners =
            new List<(string, DatabaseReference, EventHandler<ValueChangedEventArgs>)>();

        public static FirebaseDatabase DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseDatabase()); }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, string.Empty); }
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(this, Normalize(path));
        }

        internal static string Normalize(string path)
        {
            return string.Join("/", path.Split('/', StringSplitOptions.RemoveEmptyEntries));
        }

        internal static string Combine(string a, string b)
        {
            return Normalize(a + "/" + b);
        }

        // Keys sort as Firebase sorts them: integer keys first by value, then the rest by text.
        private static SortedDictionary<string, object> NewNode()
        {
            return new SortedDictionary<string, object>(Comparer<string>.Create((a, b) =>
            {
                bool aInt = long.TryParse(a, out long x);
                bool bInt = long.TryParse(b, out long y);
                return aInt && bInt ? x.CompareTo(y) : aInt ? -1 : bInt ? 1 : string.CompareOrdinal(a, b);
            }));
        }

        internal static string NewPushKey()
        {
            // Keys here are a dash and 16 hex digits of the UTC ticks, pushed up by one when
            // needed so they keep rising; real push IDs are 20 characters long and include random
            // characters.
            lastPushTicks = Math.Max(DateTime.UtcNow.Ticks, lastPushTicks + 1);
            return "-" + lastPushTicks.ToString("x16");
        }

        internal object Get(string path)
        {
            object node = this.root;
            foreach (string key in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!(node is SortedDictionary<string, object> children) || !children.TryGetValue(key, out node))
                {
                    return null;
                }
            }
            return node;
        }

        // A null value deletes, and parents left empty go with it.
        internal void Set(string path, object value)
        {
            object stored = ToNode(value);
            string[] keys = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (keys.Length == 0)
            {
                this.root = stored as SortedDictionary<string, object> ?? NewNode();
                return;
            }
            var chain = new List<SortedDictionary<string, object>> { this.root };
            for (int i = 0; i < keys.Length - 1; i++)
            {
                SortedDictionary<string, object> parent = chain[i];
                if (!(parent.TryGetValue(keys[i], out object next) && next is SortedDictionary<string, object> node))
                {
                    node = NewNode();
                    parent[keys[i]] = node;
                }
                chain.Add(node);
            }
            if (stored != null)
            {
                chain[keys.Length - 1][keys[keys.Length - 1]] = stored;
                return;
            }
            chain[keys.Length - 1].Remove(keys[keys.Length - 1]);
            for (int i = keys.Length - 1; i > 0 && chain[i].Count == 0; i--)
            {
                chain[i - 1].Remove(keys[i - 1]);
            }
        }

        private static object ToNode(object value)
        {
            if (value is IDictionary<string, object> dict)
            {
                SortedDictionary<string, object> node = NewNode();
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    object child = ToNode(pair.Value);
                    if (child != null)
                    {
                        node[pair.Key] = child;
                    }
                }
                return node.Count > 0 ? node : null;
            }
            return value;
        }

        internal static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select((v, i) => (i, v)).ToDictionary(p => p.i.ToString(), p => FromJson(p.v));
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return e.GetBoolean();
                default:
                    return null;
            }
        }

        internal void AddListener(string path, DatabaseReference sender, EventHandler<ValueChangedEventArgs> handler)
        {
            this.listeners.Add((path, sender, handler));
            // The first value reaches the handler at once, inside the subscription itself, and
            // later ones inside the write that causes them; the real SDK delivers these through
            // later callbacks.
            handler(sender, new ValueChangedEventArgs(this.Snapshot(path)));
        }

        internal void RemoveListener(string path, EventHandler<ValueChangedEventArgs> handler)
        {
            this.listeners.RemoveAll(l => l.path == path && l.handler == handler);
        }

        // Calls every listener at, above or under one of the written paths.
        internal void Notify(IEnumerable<string> written)
        {
            foreach (var l in this.listeners.ToList())
            {
                // Every related listener is called on each write, even when its value did not
                // change, and a root listener on every write at all; the real database raises
                // ValueChanged only when the data at that location changes.
                if (written.Any(p => Related(l.path, p)))
                {
                    l.handler(l.sender, new ValueChangedEventArgs(this.Snapshot(l.path)));
                }
            }
        }

        private static bool Related(string a, string b)
        {
            return a.Length == 0 || b.Length == 0 || a == b || a.StartsWith(b + "/") || b.StartsWith(a + "/");
        }

        internal DataSnapshot Snapshot(string path)
        {
            return new DataSnapshot(path.Length == 0 ? null : path.Substring(path.LastIndexOf('/') + 1), Copy(this.Get(path)));
        }

        private static object Copy(object node)
        {
            if (node is SortedDictionary<string, object> children)
            {
                return children.ToDictionary(p => p.Key, p => Copy(p.Value));
            }
            return node;
        }
    }

    public class DatabaseReference
    {
        private readonly FirebaseDatabase database;
        private readonly string path;

        internal DatabaseReference(FirebaseDatabase database, string path)
        {
            this.database = database;
            this.path = path;
        }

        public string Key
        {
            get { return this.path.Length == 0 ? null : this.path.Substring(this.path.LastIndexOf('/') + 1); }
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { this.database.AddListener(this.path, this, value); }
            remove { this.database.RemoveListener(this.path, value); }
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(this.database, FirebaseDatabase.Combine(this.path, pathString));
        }

        public DatabaseReference Push()
        {
            return this.Child(FirebaseDatabase.NewPushKey());
        }

        // Each key is a path from this reference; a null value deletes.
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            List<string> written = new List<string>();
            foreach (KeyValuePair<string, object> pair in update)
            {
                // Overlapping keys such as a path and its own child are applied one after another
                // here, while the real database refuses such an update.
                string target = FirebaseDatabase.Combine(this.path, pair.Key);
                this.database.Set(target, pair.Value);
                written.Add(target);
            }
            this.database.Notify(written);
            return Task.CompletedTask;
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            using (JsonDocument doc = JsonDocument.Parse(jsonValue))
            {
                this.database.Set(this.path, FirebaseDatabase.FromJson(doc.RootElement));
            }
            this.database.Notify(new[] { this.path });
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(this.database.Snapshot(this.path));
        }
    }

    public class DataSnapshot
    {
        internal DataSnapshot(string key, object value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; }

        // A Dictionary<string, object> for a node with children, the stored value for a leaf, null
        // when absent.
        public object Value { get; }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                return this.Value is Dictionary<string, object> children
                    ? children.Select(p => new DataSnapshot(p.Key, p.Value)).ToList()
                    : new List<DataSnapshot>();
            }
        }
    }

    public class DatabaseError
    {
        public string Message { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        internal ValueChangedEventArgs(DataSnapshot snapshot)
        {
            this.Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; }

        /// <summary>
        /// Always null in this stub, since no listener is ever cancelled; the real SDK sets it when
        /// a listener is cancelled, for example by security rules.
        /// </summary>
        public DatabaseError DatabaseError { get; }
    }
}
