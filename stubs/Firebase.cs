// Stand-in for Firebase's Unity SDK. Firebase and Firebase.Auth are plain: the dependencies are always available and
// one local player is signed in, with the fixed UserId "local-player" (sign-in is not rebuilt). Firebase.Database is a
// small working replacement of the Realtime Database: one JSON tree, read at first use from the file that the
// environment variable FIREBASE_DATABASE names and written back after each set, or kept in memory where it names none.
// Firebase.Extensions runs continuations on the engine's main thread (the engine stand-in's) at a later frame.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            // Always Available here; the real SDK checks the dependencies first.
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId
        {
            get { return "local-player"; }
        }
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; } = new FirebaseUser();
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        private static FirebaseDatabase instance;
        private readonly string file = Environment.GetEnvironmentVariable("FIREBASE_DATABASE");
        internal JsonObject root = new JsonObject();

        private FirebaseDatabase()
        {
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                root = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            }
        }

        public static FirebaseDatabase DefaultInstance
        {
            get { return instance ??= new FirebaseDatabase(); }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, new string[0]); }
        }

        public DatabaseReference GetReference(string path)
        {
            return RootReference.Child(path);
        }

        internal void Save()
        {
            if (!string.IsNullOrEmpty(file))
            {
                File.WriteAllText(file, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }

    public class DatabaseReference
    {
        private readonly FirebaseDatabase database;
        private readonly string[] path;

        internal DatabaseReference(FirebaseDatabase database, string[] path)
        {
            this.database = database;
            this.path = path;
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(database, path.Concat(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            JsonNode node = database.root;
            foreach (string key in path)
            {
                node = (node as JsonObject)?[key];
            }
            return Task.FromResult(new DataSnapshot(node?.DeepClone()));
        }

        public Task SetValueAsync(object value)
        {
            JsonNode node = value == null ? null : JsonNode.Parse(JsonSerializer.Serialize(value));
            if (path.Length == 0)
            {
                database.root = node as JsonObject ?? new JsonObject();
            }
            else
            {
                JsonObject parent = database.root;
                foreach (string key in path.Take(path.Length - 1))
                {
                    parent = parent[key] as JsonObject ?? (JsonObject)(parent[key] = new JsonObject());
                }
                if (node == null)
                {
                    parent.Remove(path[path.Length - 1]);
                }
                else
                {
                    parent[path[path.Length - 1]] = node;
                }
            }
            database.Save();
            // The write is already complete on return, unlike the real SDK, where it finishes
            // later.
            return Task.CompletedTask;
        }
    }

    public class DataSnapshot
    {
        private readonly JsonNode node;

        internal DataSnapshot(JsonNode node)
        {
            this.node = node;
        }

        // The leaf stored here: a string, a whole number (long) or another number (double); null where nothing is.
        public object Value
        {
            get
            {
                if (node is JsonValue value && value.TryGetValue(out string text))
                {
                    return text;
                }
                if (node is JsonValue number && number.TryGetValue(out long whole))
                {
                    return whole;
                }
                return node?.GetValue<double>();
            }
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<TTask>(this TTask task, Action<TTask> continuation) where TTask : Task
        {
            return task.ContinueWith(done => continuation((TTask)done), UnityEngine.Engine.mainThread);
        }
    }
}
