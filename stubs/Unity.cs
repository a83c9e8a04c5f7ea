// Stand-in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.Events, TMPro): the members MultiCraft calls, and the
// little of the engine behind them. Nothing is drawn; the host sends Start, Update and LateUpdate by SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public override string ToString() => $"{name} ({GetType()})";

        /// <summary>
        /// Only a null check here; Unity also gives false for an object that has been destroyed.
        /// </summary>
        public static implicit operator bool(Object obj) => obj is not null;

        /// <summary>
        /// The copy keeps the source's name; Unity adds "(Clone)" to the root copy's name.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Copy(source, parent);
            return original is Component component ? (T)(Object)copy.components[source.components.IndexOf(component)] : (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = (GameObject)source.MemberwiseClone();
            copy.components = source.components.Select(c => c.CopyTo(copy)).ToList();
            GameObject.live.Add(copy);
            copy.transform.parent = parent;
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Takes effect at once and leaves child objects in place. Unity destroys at the end of the
        /// frame and takes the children with the object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                GameObject.live.Remove(gameObject);
                foreach (Component c in gameObject.components.ToArray())
                    Destroy(c);
            }
            else if (obj is Component component && component.gameObject.components.Remove(component))
                GameObject.Call(component, "OnDestroy");
        }

        /// <summary>
        /// Includes inactive objects; Unity's call without includeInactive skips them.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.live.SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            // Every object gets a RectTransform here; Unity gives a plain Transform to an object
            // made this way.
            AddComponent<RectTransform>();
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>
        /// A message that no component takes is dropped silently; Unity by default logs an error.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                Call(behaviour, methodName);
        }

        internal static void Call(Component component, string methodName)
        {
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component CopyTo(GameObject copy)
        {
            Component component = (Component)MemberwiseClone();
            component.gameObject = copy;
            return component;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 position;
        public Vector3 localScale;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        /// <summary>
        /// Matches a direct child's name only; Unity also takes a path such as "a/b".
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetAsFirstSibling()
        {
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        internal override Component CopyTo(GameObject copy)
        {
            Transform transform = (Transform)base.CopyTo(copy);
            transform.children = new List<Transform>();
            transform._parent = null;
            return transform;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin;
        public Vector2 pivot;
        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size;
            else sizeDelta.y = size;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public enum KeyCode { LeftShift = 304, LeftControl = 306 }

    public static class Input
    {
        // The keys that the host says are held.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        public bool interactable = true;

        // A click: onClick only while the button is enabled, interactable and active.
        public void Press()
        {
            if (enabled && interactable && gameObject.activeInHierarchy)
                onClick.Invoke();
        }

        // Listeners added at run time are not copied.
        internal override Component CopyTo(GameObject copy)
        {
            Button button = (Button)base.CopyTo(copy);
            button.onClick = new Events.UnityEvent();
            return button;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
