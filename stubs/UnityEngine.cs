// Stand-in for the Unity engine's core: objects, components, messages, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pair = (UnityEngine.CircleCollider2D, UnityEngine.CircleCollider2D);

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.SetActive(false);
            // Copies every component but the Transform memberwise, awoken and started flags
            // included, and gives the copy a fresh Transform with no position or children; Unity
            // copies the whole hierarchy with its pose and sends Awake and Start to the copies.
            foreach (Component component in original.components.Skip(1))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool wasActive = true;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable is sent here, even on an active object; Unity sends both as
            // soon as the component is added.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // An object of an unloaded scene is destroyed, and Unity refuses it.
        public void SetActive(bool value)
        {
            if (!all.Contains(this))
            {
                throw new InvalidOperationException(name + " has been destroyed");
            }
            activeSelf = value;
            Refresh();
        }

        // Sends Awake, OnEnable or OnDisable where this object's activeInHierarchy changed, then to its children.
        internal void Refresh()
        {
            bool active = activeInHierarchy;
            if (active == wasActive)
            {
                return;
            }
            wasActive = active;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (active)
                {
                    behaviour.Enable();
                }
                else
                {
                    EngineHost.coroutines.RemoveAll(coroutine => coroutine.owner == behaviour);
                    behaviour.Send("OnDisable");
                }
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Refresh();
            }
        }

        internal void Send(string message, params object[] arguments)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send(message, arguments);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Vector3 localPosition;
        private float localAngle;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        private float Angle => localAngle + (parent == null ? 0 : parent.Angle);

        public Vector3 position
        {
            // A parent's scale does not enter the world position here, unlike Unity.
            get { return parent == null ? localPosition : parent.position + Rotate(localPosition, parent.Angle); }
            set { localPosition = parent == null ? value : Rotate(value - parent.position, -parent.Angle); }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(0, 0, Angle); }
            set { localAngle = value.eulerAngles.z - (parent == null ? 0 : parent.Angle); }
        }

        // Keeps the world position and rotation, as Unity does.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            gameObject.Refresh();
        }

        private static Vector3 Rotate(Vector3 vector, float degrees)
        {
            float angle = degrees * Mathf.PI / 180;
            return new Vector3(vector.x * Mathf.Cos(angle) - vector.y * Mathf.Sin(angle), vector.x * Mathf.Sin(angle) + vector.y * Mathf.Cos(angle), vector.z);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            EngineHost.coroutines.Add(coroutine);
            coroutine.Step();
        }

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        // Unity finds its messages by name, private methods too.
        internal void Send(string message, params object[] arguments)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A returned value is dropped, so an IEnumerator Start is not run as a coroutine, as
            // Unity would run it.
            method?.Invoke(this, arguments);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float wakeTime;

        internal void Step()
        {
            frame = EngineHost.frame;
            if (!routine.MoveNext())
            {
                EngineHost.coroutines.Remove(this);
                return;
            }
            // Anything but WaitForSeconds waits one frame, including a yielded Coroutine, which
            // Unity would wait on until it finishes.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            wakeTime = Time.time + (wait == null ? 0 : wait.seconds);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Game time here; Unity counts real time for this, apart from Time.time.
        /// </summary>
        public static float realtimeSinceStartup => time;
    }

    // The host's side of the engine (what Unity's player does): runs frames, presses keys, unloads the scene.
    public static class EngineHost
    {
        internal static int frame;
        internal static bool focusReturns;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        private static Dictionary<Pair, bool> contacts = new Dictionary<Pair, bool>();

        public static void RunFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            if (focusReturns)
            {
                focusReturns = false;
                Send(behaviours, "OnApplicationFocus", true);
            }
            List<MonoBehaviour> starting = behaviours.Where(behaviour => !behaviour.started).ToList();
            starting.ForEach(behaviour => behaviour.started = true);
            Send(starting, "Start");
            Send(behaviours, "Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && coroutine.frame < frame && Time.time >= coroutine.wakeTime)
                {
                    coroutine.Step();
                }
            }
            CheckTriggers();
            Input.pressed.Clear();
        }

        // The key or mouse button goes down in the next frame.
        public static void Press(KeyCode key)
        {
            Input.pressed.Add(key);
        }

        public static void Unload()
        {
            foreach (GameObject gameObject in GameObject.all.ToList())
            {
                gameObject.SetActive(false);
                gameObject.Send("OnDestroy");
            }
            GameObject.all.Clear();
            coroutines.Clear();
            contacts.Clear();
            Input.pressed.Clear();
            Time.time = 0;
            PlayerPrefs.values = null;
        }

        private static void Send(List<MonoBehaviour> behaviours, string message, params object[] arguments)
        {
            foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => behaviour.gameObject.activeInHierarchy))
            {
                behaviour.Send(message, arguments);
            }
        }

        // A pair of circle colliders that did not overlap at the last check and overlaps now gets OnTriggerEnter2D;
        // a pair seen for the first time only records whether it overlaps.
        private static void CheckTriggers()
        {
            // Only each object's first CircleCollider2D counts, no Rigidbody2D or trigger flag is
            // needed, and this runs after Update and coroutines; Unity needs a Rigidbody2D and
            // sends triggers in its physics step, before Update.
            List<CircleCollider2D> colliders = GameObject.all.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CircleCollider2D>()).Where(c => c != null).ToList();
            Dictionary<Pair, bool> seen = new Dictionary<Pair, bool>();
            List<Pair> entered = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Pair pair = (colliders[i], colliders[j]);
                    bool overlaps = Vector3.Distance(colliders[i].transform.position, colliders[j].transform.position) < colliders[i].radius + colliders[j].radius;
                    if (contacts.TryGetValue(pair, out bool overlapped) && !overlapped && overlaps)
                    {
                        entered.Add(pair);
                    }
                    seen[pair] = overlaps;
                }
            }
            contacts = seen;
            foreach ((CircleCollider2D first, CircleCollider2D second) in entered)
            {
                first.gameObject.Send("OnTriggerEnter2D", second);
                second.gameObject.Send("OnTriggerEnter2D", first);
            }
        }
    }
}
