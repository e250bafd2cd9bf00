// Stand-in for the Unity engine (not Unity's code): the frame loop, messages, coroutines, cloning, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Exception> errors = new List<Exception>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double time, realtime;
        internal static int frame;
        internal static string activeScene = "", pendingScene;
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static IEnumerable<GameObject> ActiveObjects() => objects.Where(g => g.activeInHierarchy).ToList();

        static IEnumerable<MonoBehaviour> Behaviours() =>
            ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        // Calls a message by name on one component, as Unity does (private methods too).
        internal static void Call(Component c, string method, params object[] args)
        {
            if (!methods.TryGetValue((c.GetType(), method), out MethodInfo m))
                methods[(c.GetType(), method)] = m = c.GetType().GetMethods(AnyInstance)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, args.Take(m.GetParameters().Length).ToArray());
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Debug.LogError(e);
        }

        // Sends a message to every component of the object that has that method.
        internal static void Send(GameObject go, string method, params object[] args)
        {
            foreach (Component c in go.components.ToList()) Call(c, method, args);
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void WakeTree(GameObject go)
        {
            foreach (Component c in go.components.ToList()) Wake(c);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) WakeTree(child.gameObject);
        }

        // A null serialized field of a [Serializable] class or a List gets a new instance, as Unity's serializer does.
        internal static void InitSerialized(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(AnyInstance))
            {
                Type t = f.FieldType;
                bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                bool fill = (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t));
                if (serialized && fill && f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        // Clones the object, its children and its components' serialized fields, then wakes the clone.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, map, original.transform.position, position);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (FieldInfo f in FieldsOf(pair.Key.GetType()))
                {
                    object v = f.GetValue(pair.Key);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    // Reference values that are not Objects, such as lists or Serializable class
                    // instances, end up shared between the original and the clone, whereas Unity's
                    // Instantiate gives the clone its own copies.
                    f.SetValue(pair.Value, v);
                }
            clone.name = original.name + "(Clone)";
            clone.transform.rotation = rotation;
            clone.transform.SetParent(parent);
            if (clone.activeInHierarchy) WakeTree(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, Vector3 from, Vector3 to)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActive(source.activeSelf);
            go.transform.localScale = source.transform.localScale;
            go.transform.position = to + (source.transform.position - from);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map, from, to).transform.SetParent(go.transform);
            return go;
        }

        static IEnumerable<FieldInfo> FieldsOf(Type t)
        {
            // Auto-property backing fields are copied too, which Unity's serializer skips unless
            // they are marked with [field: SerializeField].
            for (; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || f.Name.Contains("k__BackingField")) yield return f;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine to its next yield and notes what it waits for.
        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Report(e); return; }
            object y = co.routine.Current;
            if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested);
            co.waitingOn = y;
            co.readyFrame = frame + 1;
            if (y is WaitForSeconds w) co.resumeAt = time + w.seconds;
            if (y is WaitForSecondsRealtime r) co.resumeAt = realtime + r.seconds;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return time >= co.resumeAt - 1e-6;
                case WaitForSecondsRealtime _: return realtime >= co.resumeAt - 1e-6;
                case WaitUntil u: return u.predicate();
                case Coroutine c: return c.done;
                default: return frame >= co.readyFrame;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.done && (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)) co.done = true;
                if (co.done) continue;
                bool ready;
                try { ready = Ready(co); } catch (Exception e) { Report(e); co.done = true; continue; }
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => time >= i.at - 1e-6).ToList())
            {
                invokes.Remove(inv);
                if (!inv.target.destroyed) Call(inv.target, inv.method);
            }
        }

        internal static void Frame(float dt)
        {
            frame++;
            Input.down = Input.nextDown; Input.nextDown = new HashSet<KeyCode>();
            Input.up = Input.nextUp; Input.nextUp = new HashSet<KeyCode>();
            Input.mouseDown = Input.nextMouseDown; Input.nextMouseDown = false;
            Time.deltaTime = dt * Time.timeScale;
            time += Time.deltaTime;
            realtime += dt;

            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
            // Runs exactly once per frame with the frame's deltaTime, unlike Unity's fixed
            // timestep, which can run FixedUpdate zero or several times per frame.
            Each("FixedUpdate");
            foreach (GameObject go in ActiveObjects())
            {
                Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
                // Only velocity moves a body: Physics2D.gravity is never applied and no collisions
                // are resolved, whereas Unity accelerates Dynamic bodies by gravity.
                if (rb != null && rb.bodyType == RigidbodyType2D.Dynamic) go.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
            }
            Each("Update");
            RunInvokes();
            StepCoroutines();
            Each("LateUpdate");
            EndOfFrame();
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && Live(b)) Call(b, method);
        }

        static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                // No OnDisable or OnDestroy message is sent here, unlike Unity, which sends both
                // when a component or object is destroyed.
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            go.transform.SetParent(null);
            go.destroyed = true;
            foreach (Component comp in go.components) comp.destroyed = true;
            objects.Remove(go);
        }

        // Destroys every object that is not kept, builds the named scene's objects, then fires sceneLoaded.
        internal static void LoadNow(string name)
        {
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            activeScene = name;
            if (scenes.TryGetValue(name, out Action build)) build();
            SceneManager.RaiseLoaded(name);
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            scenes.Clear();
            errors.Clear();
            Resources.assets.Clear();
            SceneManager.ClearListeners();
            time = realtime = 0;
            frame = 0;
            activeScene = "";
            pendingScene = null;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Input.held.Clear(); Input.down.Clear(); Input.up.Clear(); Input.nextDown.Clear(); Input.nextUp.Clear();
            Input.mouseDown = Input.nextMouseDown = false;
            Input.mousePosition = Vector3.zero;
            Application.quit = false;
            Random.source = new System.Random(0);
        }
    }
}
