// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): not the engine, only what the game's
// scripts call, plus Engine, the engine's own part that the example and the tests drive: set serialized fields as a
// scene file would, run a frame (Awake, queued continuations, Start, a click, Update, coroutines), let game time pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Awake and Start for the copies wait for the next Engine.Frame, where Unity runs Awake
        /// during Instantiate on an active object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Copy(source, null, copies).name = source.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object copy))
                        {
                            field.SetValue(component, copy);
                        }
                    }
                }
            }
            return (T)copies[original];
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { tag = source.tag, scene = source.scene };
            copy.SetActive(source.activeSelf);
            copy.transform.position = source.transform.position;
            copy.transform.SetParent(parent);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                copies[component] = copy.Add((Component)component.MemberwiseClone());
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        /// <summary>
        /// Removes the object at once, so the find methods stop returning it in the same frame;
        /// Unity destroys it only after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                gameObject.transform.SetParent(null);
                gameObject.components.ForEach(component => component.destroyed = true);
                Engine.objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            if (obj != null)
            {
                obj.destroyed = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Checks only each object's own active flag; Unity also leaves out objects under an
        /// inactive parent.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag here, where Unity throws for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        internal int scene = Engine.loadingScene;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Add(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Awake waits for the next Engine.Frame; Unity calls it inside AddComponent on an active
        /// object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.awoken = behaviour.started = false;
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field: a child does not move with its parent and SetParent leaves it as it is,
        /// unlike Unity's world position.
        /// </summary>
        public Vector3 position;
        private Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (Engine.Step(routine))
            {
                Engine.coroutines.Add((this, routine));
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        // Plays nothing: makes the object that the real engine plays the clip on.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // The object stays until something destroys it; Unity's PlayClipAtPoint destroys it
            // once the clip ends.
            new GameObject("One shot audio").AddComponent<AudioSource>().transform.position = position;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSeconds(float seconds)
        {
            until = Time.time + seconds;
        }

        public override bool keepWaiting
        {
            get { return Time.time < until; }
        }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/32 s, and time is frames since the last Reset times 1/32; Unity measures real
        /// frame times.
        /// </summary>
        public static float deltaTime
        {
            get { return 1f / 32; }
        }

        public static float time
        {
            get { return Engine.frameCount * deltaTime; }
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// A seed gives System.Random's sequence, not the one Unity gives for that seed.
        /// </summary>
        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return min > max ? random.Next(max, min) : random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    // The engine's main thread: continuations queued here run at the next frame, never inline.
    internal class MainThread : TaskScheduler
    {
        internal readonly Queue<Task> queue = new Queue<Task>();

        protected override void QueueTask(Task task)
        {
            queue.Enqueue(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool wasPreviouslyQueued)
        {
            return !wasPreviouslyQueued && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return queue;
        }

        internal void RunQueued()
        {
            for (int n = queue.Count; n > 0; n--)
            {
                Task task = queue.Dequeue();
                TryExecuteTask(task);
                if (task.IsFaulted)
                {
                    Debug.LogError(task.Exception.InnerException);
                }
            }
        }
    }

    public static class Engine
    {
        public static int loadingScene;
        internal static int frameCount;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly MainThread mainThread = new MainThread();

        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            mainThread.queue.Clear();
            frameCount = 0;
            loadingScene = 0;
        }

        public static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        public static void Wait(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--)
            {
                Frame();
            }
        }

        // One frame, run as a task on the main thread so that a plain ContinueWith in a script comes back to it.
        public static void Frame(GameObject clicked = null)
        {
            var frame = new Task(() =>
            {
                behaviours.RemoveAll(b => b.destroyed);
                MonoBehaviour[] live = behaviours.ToArray();
                var running = coroutines.ToArray();
                foreach (MonoBehaviour behaviour in live.Where(b => !b.awoken))
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                mainThread.RunQueued();
                foreach (MonoBehaviour behaviour in live.Where(b => !b.started && !b.destroyed))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
                foreach (MonoBehaviour behaviour in clicked == null ? new MonoBehaviour[0] : clicked.components.OfType<MonoBehaviour>().ToArray())
                {
                    Send(behaviour, "OnMouseDown");
                }
                foreach (MonoBehaviour behaviour in live.Where(b => !b.destroyed && b.gameObject.activeSelf))
                {
                    Send(behaviour, "Update");
                }
                foreach (var coroutine in running)
                {
                    bool waiting = coroutine.routine.Current is CustomYieldInstruction instruction && instruction.keepWaiting;
                    if (coroutine.owner.destroyed || !waiting && !Step(coroutine.routine))
                    {
                        coroutines.Remove(coroutine);
                    }
                }
                frameCount++;
            });
            frame.RunSynchronously(mainThread);
            frame.GetAwaiter().GetResult();
        }

        internal static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys the scene's objects at once and returns nothing; Unity's returns an
        /// AsyncOperation and unloads over later frames.
        /// </summary>
        public static void UnloadSceneAsync(int sceneBuildIndex)
        {
            foreach (GameObject gameObject in Engine.objects.Where(o => o.scene == sceneBuildIndex).ToArray())
            {
                Object.Destroy(gameObject);
            }
        }
    }
}
