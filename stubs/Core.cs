// Stand-in for the Unity engine's core (no registry serves the engine): objects, prefabs, components,
// messages, coroutines and the frame loop, written from what src/ calls. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyedSelf;
        public string name;

        internal virtual bool destroyed => destroyedSelf;

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object Clone() => (Object)MemberwiseClone();

        /// <summary>
        /// Only GameObjects are removed at the frame's end in this stub; a Component given here is
        /// dequeued and left in place, while Unity destroys the component itself.
        /// </summary>
        public static void Destroy(Object obj) => Runtime.destroyQueue.Add(obj);

        /// <summary>
        /// The rotation is ignored here; Unity gives the copy that rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Runtime.Copy(original, null, position);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Runtime.Copy(original, parent, position);

        public static T FindFirstObjectByType<T>() where T : Component => Runtime.Live<T>().FirstOrDefault();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Component => Runtime.Live<T>();
    }

    public enum FindObjectsSortMode { None }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A new object is in the scene; Runtime.MakePrefab takes it out.</summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Runtime.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy && Runtime.scene.Contains(this)) Runtime.Send(component, "Awake");
            return component;
        }

        /// <summary>
        /// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable and runs
        /// Awake on the first activation, which this never does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Where(child => child.gameObject.activeSelf)
                .Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        public static GameObject Find(string name) => Runtime.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A message with no receiver is silently skipped here, where Unity's default options log
        /// an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToArray()) Runtime.Send(component, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool destroyed => gameObject.destroyed;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        /// <summary>The parent's position plus localPosition times the parent's scale.</summary>
        public Vector3 position
        {
            // Rotation plays no part in this stub's position; Unity's also rotates localPosition
            // by the parents' rotations.
            get => parent == null ? localPosition : parent.position + Vector3.Scale(localPosition, parent.lossyScale);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 offset = value - parent.position, scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent; Unity's
        /// SetParent(parent) keeps the world position instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 seconds here, and Step runs FixedUpdate once per frame;
        /// in Unity deltaTime varies and FixedUpdate may run zero or several times a frame.
        /// </summary>
        public static float deltaTime { get; } = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host stops there.</summary>
        public static bool isQuitting;

        /// <summary>
        /// Only a flag is set; Unity closes the player.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    /// <summary>The frame loop and the scene's objects, driven by the host.</summary>
    public static class Runtime
    {
        internal static readonly List<GameObject> scene = new();
        internal static readonly List<Object> destroyQueue = new();
        static readonly List<Routine> routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        /// <summary>Takes an object and its children out of the scene, as a prefab asset.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            scene.Remove(prefab);
            foreach (var child in prefab.transform.children) MakePrefab(child.gameObject);
        }

        /// <summary>One frame: Start, FixedUpdate, the physics step, Update, coroutines, the frame's end.</summary>
        public static void Step()
        {
            frame++;
            Time.time += Time.deltaTime;
            RunStarts();
            Each("FixedUpdate");
            Physics2D.Step();
            RunStarts();
            Each("Update");
            foreach (var routine in routines.ToArray())
                if (routine.owner == null || !routine.owner.gameObject.activeInHierarchy) routines.Remove(routine);
                else if (routine.frame < frame && Time.time >= routine.until && !Advance(routine)) routines.Remove(routine);
            EndFrame();
        }

        /// <summary>Destroys what was destroyed this frame, then loads a scene that was asked for.</summary>
        public static void EndFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj is GameObject gameObject) Kill(gameObject);
            }
            if (SceneManagement.SceneManager.pending is int index)
            {
                SceneManagement.SceneManager.pending = null;
                while (scene.Count > 0) Kill(scene[0]);
                routines.Clear();
                SceneManagement.SceneManager.build(index);
            }
        }

        static void Kill(GameObject gameObject)
        {
            if (!scene.Remove(gameObject)) return;
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>()) Send(behaviour, "OnDestroy");
            foreach (var child in gameObject.transform.children.ToArray()) Kill(child.gameObject);
            gameObject.destroyedSelf = true;
        }

        internal static T[] Live<T>() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        static void RunStarts()
        {
            foreach (var behaviour in Live<MonoBehaviour>())
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
        }

        static void Each(string message)
        {
            foreach (var behaviour in Live<MonoBehaviour>())
                if (behaviour.started && behaviour.gameObject.activeInHierarchy) Send(behaviour, message);
        }

        /// <summary>Calls a script's method by name, private or not; an exception is logged and play goes on.</summary>
        internal static void Send(Component target, string name, object arg = null)
        {
            if (target is not MonoBehaviour) return;
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        /// <summary>Runs the routine at once up to its first yield.</summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Advance(routine)) routines.Add(routine);
        }

        static bool Advance(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
            routine.frame = frame;
            routine.until = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }

        /// <summary>Copies the whole hierarchy into the scene; references inside it point at the copies.</summary>
        internal static GameObject Copy(GameObject original, Transform parent, Vector3 position)
        {
            var copies = new Dictionary<Object, Object>();
            var root = Clone(original, copies);
            root.transform.SetParent(parent);
            root.transform.position = position;
            foreach (var component in copies.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(component);
                        if (value is Object obj && copies.TryGetValue(obj, out var copy)) field.SetValue(component, copy);
                        else if (value is ICollection && value is not Array) field.SetValue(component, Activator.CreateInstance(value.GetType(), value));
                    }
            foreach (var behaviour in copies.Values.OfType<MonoBehaviour>())
                if (behaviour.gameObject.activeInHierarchy) Send(behaviour, "Awake");
            return root;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in original.transform.children) Clone(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }
    }
}
