// Stand-in for the Unity engine: objects, components and the scene tree, as the game's scripts use them.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal virtual bool IsDestroyed => destroyed;

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aLive = !ReferenceEquals(a, null) && !a.IsDestroyed;
            bool bLive = !ReferenceEquals(b, null) && !b.IsDestroyed;
            return aLive || bLive ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            foreach (Object item in copies.Values)
            {
                for (System.Type type = item.GetType(); item is Component && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(item) is Object target && copies.TryGetValue(target, out Object targetCopy))
                        {
                            field.SetValue(item, targetCopy);
                        }
                    }
                }
            }
            copy.transform.SetParent(parent);
            Engine.Enable(copy);
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            // Only the local position carries over, and the copy's RectTransform keeps a zero
            // sizeDelta, whereas Unity copies the whole transform.
            copy.transform.localPosition = original.transform.localPosition;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    // MemberwiseClone copies every field, private ones too, and leaves lists
                    // shared with the original. Object references held inside lists still point at
                    // the original's objects, whereas Unity gives the copy its own remapped
                    // serialized lists.
                    Component componentCopy = (Component)component.MemberwiseClone();
                    componentCopy.gameObject = copy;
                    copy.components.Add(componentCopy);
                    copies[component] = componentCopy;
                }
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        // The object leaves its parent at once; a delay counts in scaled time.
        public static void Destroy(Object obj, float t = 0f)
        {
            // Only GameObjects are destroyed here: a component passed in, with or without a delay,
            // stays in place. Unity removes it, and also defers any destruction to the end of the
            // frame.
            if (t > 0f)
            {
                Engine.toDestroy[obj] = Time.time + t;
            }
            else if (obj is GameObject gameObject && !gameObject.destroyed)
            {
                gameObject.transform.SetParent(null);
                gameObject.MarkDestroyed();
                Engine.StopInactiveCoroutines();
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive)
            {
                Engine.Enable(this);
            }
            else if (!value)
            {
                // Deactivating stops coroutines but calls no OnDisable, unlike Unity, which calls
                // it on each enabled script.
                Engine.StopInactiveCoroutines();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                behaviour.Enable();
            }
            return component;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Transform child in transform.children)
            {
                child.gameObject.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool IsDestroyed => gameObject.destroyed;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The local position is left unchanged, unlike Unity's SetParent, which by default adjusts
        /// it to keep the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }
}
