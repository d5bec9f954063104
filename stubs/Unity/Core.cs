// Stand-in for the Unity engine (UnityEngine core): objects, GameObject, components, Transform, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        readonly int m_Id = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        /// <summary>A component's name is its GameObject's name.</summary>
        public string name
        {
            get => this is Component c ? c.gameObject?.name : m_Name;
            set => m_Name = value;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.m_Destroyed;
            bool yNull = y is null || y.m_Destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && m_Destroyed;
        }

        public override int GetHashCode() => m_Id;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null, false, default, default);

        public static Object Instantiate(Object original, Transform parent) =>
            Engine.Instantiate(original, parent, false, default, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Instantiate(original, null, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.Destroy(obj);

        /// <summary>Components of type T on scene objects active in hierarchy, in scene order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Matches come back in the order Engine.SceneList gives them; Unity's
            // FindObjectsOfType promises no particular order, so an order seen here may not hold
            // in Unity.
            var found = new List<T>();
            foreach (var go in Engine.SceneList())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) found.Add(t);
                foreach (var component in go.m_Components)
                {
                    if (component is T tc) found.Add(tc);
                }
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity's ScriptableObject.CreateInstance also calls the
        /// new object's Awake and OnEnable, so setup in those methods does not happen in this stub.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        /// <summary>
        /// Component.tag is read-only here, while Unity's can also be set, which sets the
        /// GameObject's tag.
        /// </summary>
        public string tag => m_GameObject.tag;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle bookkeeping (not copied by Instantiate).
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal List<Coroutine> m_Coroutines;

        /// <summary>Runs the routine at once up to its first yield; refused on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                Engine.StopCoroutine(routine);
            }
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_IsPrefab;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false, true)
        {
        }

        /// <summary>A new object: a prefab root, a scene root, or (for clones) not placed yet.</summary>
        internal GameObject(string name, bool prefab, bool place)
        {
            this.name = name;
            m_IsPrefab = prefab;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            transform = t;
            if (place)
            {
                Engine.AddRoot(this);
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;

        public string tag
        {
            get => m_Tag;
            // Any string is accepted as a tag here, while Unity throws when the tag is not defined
            // in its Tag Manager.
            set => m_Tag = value;
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                {
                    return false;
                }
                var parent = transform.m_Parent;
                return parent == null || parent.m_GameObject.activeInHierarchy;
            }
        }

        /// <summary>Part of the scene: not destroyed and its root is not a prefab.</summary>
        internal bool InScene
        {
            get
            {
                var t = transform;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return !m_Destroyed && !t.m_GameObject.m_IsPrefab;
            }
        }

        internal bool Live => InScene && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = Live;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        internal void SetActiveRaw(bool value) => m_ActiveSelf = value;

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        /// <summary>Self first, then the parents; only objects active in hierarchy.</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy && t.m_GameObject.GetComponent<T>() is T found) return found;
            }
            return default;
        }

        /// <summary>Self first, then the children depth first; only objects active in hierarchy.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            if (GetComponent<T>() is T found) return found;
            foreach (var child in transform.m_Children)
            {
                if (child.m_GameObject.GetComponentInChildren<T>() is T inChild) return inChild;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        /// <summary>Active scene objects with the tag, in scene order.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, and FindGameObjectWithTag then
            // gives null, while Unity throws an exception for an undefined tag.
            return Engine.SceneList().FindAll(go => go.activeInHierarchy && go.m_Tag == tag).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }
    }

    public sealed class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value.Normalized();
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        /// <summary>World scale; exact for uniform or axis-aligned scales.</summary>
        internal Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>World rotation as angles in 0..360.</summary>
        public Vector3 eulerAngles => rotation.eulerAngles;

        /// <summary>
        /// Both forward and eulerAngles are read-only here, while Unity's Transform lets each be
        /// assigned to turn the object.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;

        internal Vector3 TransformPoint(Vector3 local) => position + rotation * Vector3.Scale(lossyScale, local);

        internal Vector3 InverseTransformPoint(Vector3 world) =>
            Vector3.InverseScale(Quaternion.Inverse(rotation) * (world - position), lossyScale);

        /// <summary>Local (self) space, as Unity's default.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>With worldPositionStays the world position, rotation and scale are kept, else the local values.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (var t = p; t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("A transform can't be a child of itself or of its children.");
                    return;
                }
            }
            var go = m_GameObject;
            bool was = go.Live;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Detach();
            Attach(p);
            if (worldPositionStays)
            {
                m_LocalPosition = p == null ? worldPosition : p.InverseTransformPoint(worldPosition);
                m_LocalRotation = (p == null ? worldRotation : Quaternion.Inverse(p.rotation) * worldRotation).Normalized();
                m_LocalScale = p == null ? worldScale : Vector3.InverseScale(worldScale, p.lossyScale);
            }
            Engine.ActiveChanged(go, was);
        }

        internal void Detach()
        {
            if (m_Parent != null)
            {
                Engine.RemoveRef(m_Parent.m_Children, this);
                m_Parent = null;
            }
            else
            {
                Engine.RemoveRoot(m_GameObject);
            }
        }

        internal void Attach(Transform p)
        {
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else
            {
                Engine.AddRoot(m_GameObject);
            }
        }

        internal void SetLocalRaw(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            m_LocalPosition = position;
            m_LocalRotation = rotation;
            m_LocalScale = scale;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal object m_Wait;
        internal long m_WaitFrame;
        internal double m_ResumeTime;

        internal Coroutine()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored, so AddComponent adds nothing extra here, while Unity adds
        /// the required component, if missing, whenever a component carrying this attribute is
        /// added.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
