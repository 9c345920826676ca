// Stand-in for the Unity engine's object model (Object, GameObject, components, transforms,
// behaviours, coroutines). Unity is not rebuilt: this is a plain replacement that lets the game's
// scripts run on this machine, driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order = 0) { }
    }

    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original)
        {
            // Only GameObjects can be copied in this stub: a component throws an
            // InvalidCastException, unlike Unity, which clones the component's object and returns
            // the copied component.
            return Host.Copy((GameObject)original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : (GameObject)target;
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            // Inactive objects are searched too in this stub, unlike Unity, which skips components
            // on inactive GameObjects.
            foreach (GameObject go in Host.Objects)
            {
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool keptOnLoad;
        internal bool prefab;
        Transform transformComponent;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            Attach(transformComponent);
            Host.Register(this);
        }

        public Transform transform { get { return transformComponent; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parent)
                    if (!t.gameObject.selfActive) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            Host.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                RectTransform rect = new RectTransform();
                transformComponent.MoveTo(rect);
                components[components.IndexOf(transformComponent)] = rect;
                rect.owner = this;
                transformComponent = rect;
                return rect;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T) return c as T;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            // The object's own component is returned even when it is inactive, unlike Unity, which
            // by default only returns components on active objects.
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transformComponent.children)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, unlike Unity, which reads a name with slashes as a
            // hierarchy path.
            foreach (GameObject go in Host.Objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Host.Objects)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (owner != null && owner.activeInHierarchy && awoken)
                    Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && owner != null && owner.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal int frame;
        public bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
        }

        public bool IsInvoking(string methodName)
        {
            return invokes.Exists(i => i.Key == methodName);
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(i => i.Key == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Host.Step(c);
            if (!c.done) Host.coroutines.Add(c);
            return c;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 local;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Quaternion rotation { get { return rot; } set { rot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }

        public Vector3 position
        {
            // Parent position plus local offset, ignoring parent rotation and scale, unlike Unity.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            position = world;
        }

        public Transform Find(string childName)
        {
            foreach (Transform child in children)
                if (child.name == childName) return child;
            return null;
        }

        public Transform FindChild(string childName) { return Find(childName); }

        /// <summary>
        /// Moves along world axes, unlike Unity, whose Translate by default uses the object's own
        /// axes.
        /// </summary>
        public void Translate(Vector3 translation) { position = position + translation; }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        internal virtual void CopyFrom(Transform other)
        {
            local = other.local;
            rot = other.rot;
            scale = other.scale;
        }

        internal void MoveTo(Transform other)
        {
            other.CopyFrom(this);
            other.parentTransform = parentTransform;
            other.children = children;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = other;
            foreach (Transform child in children) child.parentTransform = other;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// Assumes a centred pivot, unlike Unity, which offsets the rect by the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform) sizeDelta = ((RectTransform)other).sizeDelta;
        }
    }

    public class AsyncOperation
    {
        public bool allowSceneActivation = true;
        public bool isDone;
        internal string sceneName;
    }
}
