// Stand-in for the Unity engine (UnityEngine core): the scene, lifecycle messages, coroutines, Instantiate/Destroy and the frame loop, driven by the host through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What Unity's player loop does, run by the host: Reset, build the scene (objects, Prefab),
    /// LoadScene, then Frame/Run. One frame is 0.02 s × Time.timeScale.
    /// </summary>
    public static class Engine
    {
        internal const float FrameSeconds = 0.02f;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<GameObject> s_Prefabs = new List<GameObject>();
        static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<GameObject> s_PendingDestroys = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), (MethodInfo, bool)> s_Messages = new Dictionary<(Type, string, int), (MethodInfo, bool)>();
        static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();
        static bool s_Building = true;
        static long s_Frame;

        // ---- Host API ----

        /// <summary>
        /// Throws away every scene object and prefab (no messages), coroutines, pending starts and
        /// destroys, physics contacts and input; resets time, gravity and the loaded PlayerPrefs;
        /// then enters building mode (no lifecycle messages until LoadScene).
        /// </summary>
        public static void Reset()
        {
            var all = SceneList();
            s_Prefabs.ForEach(p => AddSubtree(p, all));
            foreach (var go in all)
            {
                go.m_Destroyed = true;
                go.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            s_Roots.Clear();
            s_Prefabs.Clear();
            s_PendingStarts.Clear();
            s_Coroutines.ForEach(c => c.m_Done = true);
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_Building = true;
            s_Frame = 0;
            Time.Reset();
            Physics2D.Reset();
            Input.Clear();
            PlayerPrefs.Unload();
            Resources.Clear();
        }

        /// <summary>A new prefab root: active, out of the scene; objects parented under it are prefab parts.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, true, true);

        /// <summary>Ends building mode: Awake then OnEnable per component, object by object in scene order; Starts are queued.</summary>
        public static void LoadScene()
        {
            s_Building = false;
            foreach (var go in SceneList())
            {
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Wake(mb);
                    }
                }
            }
        }

        /// <summary>
        /// One frame: time, Starts, FixedUpdate and physics (unless paused), Update, coroutines,
        /// end-of-frame coroutines, destroys, then the one-frame input is cleared.
        /// </summary>
        public static void Frame()
        {
            s_Frame++;
            Time.Advance();
            RunStarts();
            var behaviours = new List<MonoBehaviour>();
            foreach (var go in SceneList())
            {
                foreach (var c in go.m_Components)
                {
                    if (c is MonoBehaviour mb && mb.m_Started)
                    {
                        behaviours.Add(mb);
                    }
                }
            }
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs exactly once per Frame here. Unity's fixed step is independent
                // of the frame rate, so there FixedUpdate may run zero or several times in one
                // frame.
                behaviours.ForEach(mb => { if (Runnable(mb)) Send(mb, "FixedUpdate"); });
                Physics2D.Step(Time.deltaTime);
            }
            // This stub sends only FixedUpdate and Update each frame and never calls LateUpdate.
            // Unity calls LateUpdate on enabled behaviours after Update.
            behaviours.ForEach(mb => { if (Runnable(mb)) Send(mb, "Update"); });
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            while (s_PendingDestroys.Count > 0)
            {
                var batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                Array.ForEach(batch, DestroyNow);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.Clear();
        }

        /// <summary>(int)Math.Round(seconds / 0.02) frames.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameSeconds);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Calls the message on every MonoBehaviour of every scene object active in hierarchy.</summary>
        public static void SendMessageToAll(string message, params object[] args)
        {
            foreach (var go in SceneList())
            {
                if (go.Live)
                {
                    SendToObject(go, message, args);
                }
            }
        }

        /// <summary>Every scene object, inactive ones included, in scene order.</summary>
        public static IEnumerable<GameObject> SceneObjects() => SceneList();

        /// <summary>
        /// Records one particle collision with `other` (its first Collider2D, else its transform),
        /// then sends OnParticleCollision(other) to the system's object if it is active.
        /// </summary>
        public static void ParticleHit(ParticleSystem system, GameObject other)
        {
            Component hit = other.GetComponent<Collider2D>();
            system.Record(other, new ParticleCollisionEvent(hit ?? other.transform));
            if (system.gameObject.Live)
            {
                // Only the particle system's object gets the message here. Unity also sends
                // OnParticleCollision to scripts on the collided object, passing the particle
                // system's GameObject.
                SendToObject(system.gameObject, "OnParticleCollision", other);
            }
        }

        // ---- Scene ----

        internal static List<GameObject> SceneList()
        {
            var list = new List<GameObject>();
            s_Roots.ForEach(root => AddSubtree(root, list));
            return list;
        }

        static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            go.transform.m_Children.ForEach(child => AddSubtree(child.m_GameObject, list));
        }

        internal static void AddRoot(GameObject go) => (go.m_IsPrefab ? s_Prefabs : s_Roots).Add(go);

        internal static void RemoveRoot(GameObject go) => RemoveRef(go.m_IsPrefab ? s_Prefabs : s_Roots, go);

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int index = list.FindIndex(x => ReferenceEquals(x, item));
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        // ---- Lifecycle ----

        static bool Runnable(MonoBehaviour mb) => !mb.m_Destroyed && mb.enabled && mb.m_GameObject.Live;

        /// <summary>Awake if never awoken, then OnEnable if enabled, then queues Start: only for live scene objects.</summary>
        static void Wake(MonoBehaviour mb)
        {
            if (s_Building || mb.m_Destroyed || !mb.m_GameObject.Live) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.m_OnEnableCalled && Runnable(mb))
            {
                mb.m_OnEnableCalled = true;
                Send(mb, "OnEnable");
            }
            if (mb.m_OnEnableCalled && !mb.m_Started && !mb.m_StartQueued)
            {
                mb.m_StartQueued = true;
                s_PendingStarts.Add(mb);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Wake(mb);
            }
        }

        /// <summary>Only colliders are toggled here: a disabled one loses its contacts.</summary>
        internal static void EnabledChanged(Behaviour b)
        {
            // Changing enabled on a MonoBehaviour sends nothing here: no OnDisable, no OnEnable
            // and no queued Start. Unity calls OnDisable and OnEnable when enabled changes on an
            // active object.
            if (b is Collider2D collider && !b.enabled) Physics2D.Forget(collider);
        }

        /// <summary>
        /// After SetActive, a reparenting or an Instantiate: wakes what became active (bodies at rest),
        /// or disables what became inactive (coroutines stopped, contacts forgotten).
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.Live;
            if (s_Building || was == now) return;
            var objects = new List<GameObject>();
            AddSubtree(go, objects);
            foreach (var obj in objects)
            {
                if (obj.Live != now) continue;
                if (now)
                {
                    obj.m_Components.ForEach(c => (c as Rigidbody2D)?.ResetMotion());
                }
                foreach (var c in obj.m_Components.ToArray())
                {
                    if (now && c is MonoBehaviour awake)
                    {
                        Wake(awake);
                    }
                    else if (!now && c is Collider2D collider)
                    {
                        Physics2D.Forget(collider);
                    }
                    else if (!now && c is MonoBehaviour mb)
                    {
                        StopAll(mb);
                        Disable(mb);
                    }
                }
            }
        }

        static void RunStarts()
        {
            var batch = s_PendingStarts.ToArray();
            s_PendingStarts.Clear();
            foreach (var mb in batch)
            {
                if (!mb.m_Destroyed && !mb.m_Started && !Runnable(mb))
                {
                    s_PendingStarts.Add(mb);
                    continue;
                }
                mb.m_StartQueued = false;
                if (mb.m_Destroyed || mb.m_Started) continue;
                mb.m_Started = true;
                if (Send(mb, "Start") is IEnumerator routine)
                {
                    StartCoroutine(mb, routine);
                }
            }
        }

        // ---- Messages ----

        /// <summary>Calls a message by name (private ones too, base classes included); exceptions are logged.</summary>
        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name, args.Length);
            if (!s_Messages.TryGetValue(key, out var message))
            {
                for (var t = key.Item1; t != typeof(MonoBehaviour) && message.Item1 == null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Declared))
                    {
                        int n = m.Name == name ? m.GetParameters().Length : -1;
                        if (n == args.Length || n == 0)
                        {
                            message = (m, n > 0);
                            break;
                        }
                    }
                }
                s_Messages[key] = message;
            }
            if (message.Item1 == null) return null;
            try
            {
                return message.Item1.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, message.Item2 ? args : null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>To every MonoBehaviour of the object, enabled or not (as Unity does for physics messages).</summary>
        internal static void SendToObject(GameObject go, string name, params object[] args)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Send(mb, name, args);
                }
            }
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null || mb.m_Destroyed || !mb.m_GameObject.Live)
            {
                Debug.LogError(routine == null ? "StartCoroutine: the routine is null."
                    : $"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = mb };
            c.m_Routine = routine;
            (mb.m_Coroutines ??= new List<Coroutine>()).Add(c);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.m_Done = true;
            RemoveRef(c.m_Owner.m_Coroutines, c);
        }

        static void StopAll(MonoBehaviour mb)
        {
            if (mb.m_Coroutines != null)
            {
                Array.ForEach(mb.m_Coroutines.ToArray(), StopCoroutine);
            }
        }

        /// <summary>Runs the coroutine to its next yield.</summary>
        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            bool moved;
            try
            {
                moved = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                StopCoroutine(c);
                return;
            }
            if (c.m_Done) return;
            if (!moved)
            {
                StopCoroutine(c);
                return;
            }
            c.m_Wait = c.m_Routine.Current;
            c.m_WaitFrame = s_Frame;
            c.m_ResumeTime = Time.s_Time + (c.m_Wait is WaitForSeconds wait ? wait.m_Seconds : 0);
        }

        /// <summary>
        /// After Update: those waiting for a frame or for their time (not the ones that yielded
        /// during this frame). At the end of the frame: those waiting for it.
        /// </summary>
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || (c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                // Any yielded value other than WaitForSeconds or WaitForEndOfFrame resumes on the
                // next frame. In Unity, yielding a nested coroutine or IEnumerator waits for it to
                // finish, WaitForFixedUpdate resumes after the physics step, and custom yield
                // instructions wait on their condition.
                bool due = endOfFrame || (c.m_WaitFrame < s_Frame && c.m_Wait switch
                {
                    WaitForSeconds _ => Time.s_Time >= c.m_ResumeTime - 1e-6,
                    _ => true,
                });
                if (due)
                {
                    Step(c);
                }
            }
        }

        // ---- Destroy ----

        internal static void Destroy(GameObject obj)
        {
            if (obj is null || obj.m_Destroyed || s_PendingDestroys.Exists(x => ReferenceEquals(x, obj))) return;
            s_PendingDestroys.Add(obj);
        }

        /// <summary>OnDisable (if enabled) then OnDestroy (if awoken); then the object is gone and compares equal to null.</summary>
        static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            var objects = new List<GameObject>();
            AddSubtree(go, objects);
            var components = new List<Component>();
            objects.ForEach(o => components.AddRange(o.m_Components));
            foreach (var c in components)
            {
                if (c is MonoBehaviour mb)
                {
                    StopAll(mb);
                    Disable(mb);
                }
            }
            foreach (var c in components)
            {
                if (c is MonoBehaviour mb && mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            go.transform.Detach();
            objects.ForEach(o => o.m_Destroyed = true);
            foreach (var c in components)
            {
                c.m_Destroyed = true;
                if (c is Collider2D collider) Physics2D.Forget(collider);
                if (c is MonoBehaviour mb) StopAll(mb);
            }
        }

        // ---- Instantiate ----

        /// <summary>
        /// Clones the whole hierarchy of the original's GameObject: new components (initialisers run),
        /// serialized fields copied, references inside the hierarchy re-pointed to the clones.
        /// </summary>
        internal static Object Instantiate(Object original, Transform parent, bool posed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original is Component sourceComponent ? sourceComponent.m_GameObject : original as GameObject;
            // Only GameObjects and components can be cloned here, while Unity's Instantiate also
            // copies other Object types such as ScriptableObjects.
            if (source == null) throw new NotSupportedException("Instantiate supports GameObjects and components only.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneShell(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            var t = clone.transform;
            t.Attach(parent);
            if (parent == null)
            {
                var s = source.transform;
                t.SetLocalRaw(posed ? position : s.position, posed ? rotation : s.rotation, s.localScale);
            }
            ActiveChanged(clone, false);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneShell(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false, false);
            go.tag = source.tag;
            go.SetActiveRaw(source.activeSelf);
            var s = source.transform;
            go.transform.SetLocalRaw(s.localPosition, s.localRotation, s.localScale);
            map[source] = go;
            map[s] = go.transform;
            foreach (var c in source.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in s.m_Children)
            {
                var childClone = CloneShell(child.m_GameObject, map);
                childClone.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childClone.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        /// <summary>Values as is, engine objects re-pointed, arrays copied.</summary>
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }

        /// <summary>Public or [SerializeField], not static/readonly/[NonSerialized]: values, strings, engine objects and arrays of them.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_SerializedFields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
                        (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsCopied(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            return s_SerializedFields[type] = list.ToArray();
        }

        /// <summary>
        /// List&lt;T&gt; fields and fields of [Serializable] classes are not copied, so clones keep
        /// their initialiser values. Unity serializes and copies both.
        /// </summary>
        static bool IsCopied(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false)) || (t.IsArray && IsCopied(t.GetElementType()));
    }
}
