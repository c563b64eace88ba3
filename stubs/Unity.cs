// Stand-in for Unity (UnityEngine), Unity UI (UnityEngine.UI) and TextMeshPro (TMPro):
// a plain tree of objects with the members the mod calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Anything with a name.</summary>
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Copies the object the original is on, with its components and children,
        /// under the parent, and returns the copy's component of the original's type.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            // The copy keeps the source's name and gets no Awake when the source's components have
            // already woken, since each member-wise clone keeps the woken flag; Unity adds
            // "(Clone)" to the name and runs Awake on the copy's components when the copy is
            // active.
            GameObject copy = GameObject.Copy(original.gameObject);
            copy.transform.SetParent(parent, false);
            return (T)copy.GetComponent(original.GetType());
        }
    }

    /// <summary>An object of the scene: a transform and the components on it.</summary>
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.AddComponent(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    this.AddComponent(type);
                }
            }
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform
        {
            get { return (Transform)this._components[0]; }
        }

        internal IEnumerable<Component> Components
        {
            get { return this._components; }
        }

        /// <summary>Adds a component; its Awake runs now, or when an inactive object is activated.</summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            this._components.Add(component);
            if (this.activeSelf)
            {
                Wake(component);
            }

            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return this._components.Find(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)this.GetComponent(typeof(T));
        }

        public void SetActive(bool value)
        {
            this.activeSelf = value;
            foreach (Component component in this._components.ToArray())
            {
                if (value && !component.Woken)
                {
                    Wake(component);
                }
            }
        }

        private static void Wake(Component component)
        {
            component.Woken = true;
            component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
        }

        internal static GameObject Copy(GameObject source)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copy._components.Clear();
            foreach (Component component in source._components)
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy._components.Add(clone);
            }

            copy.transform.Children = new List<Transform>();
            copy.transform.Parent = null;
            foreach (Transform child in source.transform.Children)
            {
                Copy(child.gameObject).transform.SetParent(copy.transform, false);
            }

            return copy;
        }
    }

    /// <summary>A part of a game object.</summary>
    public class Component : Object
    {
        internal bool Woken;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public override string name
        {
            get { return this.gameObject.name; }
            set { this.gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        /// <summary>The components of a type on this object and below it.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this.transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform transform, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !transform.gameObject.activeSelf)
            {
                return;
            }

            foreach (Component component in transform.gameObject.Components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }

            foreach (Transform child in transform.Children)
            {
                Collect(child, includeInactive, found);
            }
        }

        internal Component Clone()
        {
            return (Component)this.MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool isActiveAndEnabled
        {
            // Only this object's own activeSelf counts here, whereas Unity also needs every parent
            // to be active and the behaviour to be enabled.
            get { return this.gameObject.activeSelf; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>Where an object is, and the objects under it.</summary>
    public class Transform : Component
    {
        internal List<Transform> Children = new List<Transform>();
        internal Transform Parent;

        public Vector3 position;
        public Quaternion localRotation;

        public int childCount
        {
            get { return this.Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.Children[index];
        }

        public Transform Find(string name)
        {
            // Only direct children are matched, and only by exact name, whereas Unity's Find also
            // takes a path such as "a/b" down through the children.
            return this.Children.Find(child => child.name == name);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // The worldPositionStays argument is ignored and position is never adjusted, whereas
            // Unity, given false, keeps the local position so the world position follows the new
            // parent.
            this.Parent?.Children.Remove(this);
            this.Parent = parent;
            parent?.Children.Add(this);
        }

        public void SetAsLastSibling()
        {
            this.SetParent(this.Parent, false);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 sizeDelta;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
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

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }
    }

    /// <summary>A rotation, kept as the angles it was made from.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    /// <summary>The game's clock, in seconds; the host moves it on.</summary>
    public static class Time
    {
        /// <summary>
        /// This is a plain field that the host moves on by hand, whereas Unity's Time.time is
        /// read-only and advances by itself each frame.
        /// </summary>
        public static float time;
    }
}

namespace UnityEngine.UI
{
    /// <summary>A button; a click runs the listeners of its onClick.</summary>
    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> _listeners = new List<Action>();

            public void AddListener(Action listener)
            {
                this._listeners.Add(listener);
            }

            public void Invoke()
            {
                foreach (Action listener in this._listeners.ToArray())
                {
                    listener();
                }
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f);
        public bool raycastTarget = true;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }

    public class LayoutGroup : MonoBehaviour
    {
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}
