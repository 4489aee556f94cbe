// A stand-in for Unity (see README.md): the object registry, the lifecycle messages, Invoke,
// coroutines, delayed destruction, cloning and the frame loop that StandIn.Host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(MonoBehaviour target, MethodInfo method, float due, int frame)> invokes = new List<(MonoBehaviour, MethodInfo, float, int)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static bool building;
        internal static int frame;
        internal static string pendingScene;
        static double fixedAccumulator;

        /// <summary>Every object of the last run ends as if destroyed.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToList())
                Unlink(go);
            sceneObjects.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            building = false;
            frame = 0;
            pendingScene = null;
            fixedAccumulator = 0;
        }

        static bool InScene(GameObject go) { return !go.destroyed && !go.isPrefab; }

        internal static void Register(GameObject go) { sceneObjects.Add(go); }

        internal static void MarkPrefab(GameObject go)
        {
            go.isPrefab = true;
            sceneObjects.Remove(go);
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            foreach (Transform child in go.transform)
                MarkPrefab(child.gameObject);
        }

        // ---- messages ----

        /// <summary>The most derived methods of that name, private ones included.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                if (list.Count > 0) break;
            }
            return methods[(type, name)] = list.ToArray();
        }

        static object Call(MonoBehaviour target, MethodInfo method, object value, bool withValue)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { withValue ? value : null } : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Calls a lifecycle method (no parameters) if the script has one.</summary>
        internal static void Message(MonoBehaviour target, string name)
        {
            MethodInfo m = Methods(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) Call(target, m, null, false);
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (MonoBehaviour mb in go.ComponentsOf<MonoBehaviour>().ToList())
                {
                    MethodInfo[] found = Methods(mb.GetType(), name);
                    MethodInfo m = found.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                        ?? found.FirstOrDefault(x => x.GetParameters().Length == 0);
                    if (m == null) continue;
                    received = true;
                    Call(mb, m, value, true);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- lifecycle ----

        /// <summary>wake is false for a clone: it has its required components and wakes as a whole.</summary>
        internal static Component AddComponent(GameObject go, Type type, bool wake)
        {
            if (wake)
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (go.components.All(c => c.destroyed || !req.type.IsInstanceOfType(c)))
                        AddComponent(go, req.type, true);
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = go;
            go.components.Add(component);
            if (component is MonoBehaviour mb && !go.isPrefab)
            {
                behaviours.Add(mb);
                if (wake && !building && go.activeInHierarchy) Wake(mb);
            }
            return component;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        /// <summary>Awake and OnEnable, or OnDisable, for an object whose active state in the hierarchy changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || building || go.isPrefab) return;
            Walk(go, now);
        }

        static void Walk(GameObject go, bool active)
        {
            if (!go.activeSelf) return;
            foreach (MonoBehaviour mb in go.ComponentsOf<MonoBehaviour>().ToList())
            {
                if (active) Wake(mb);
                else if (mb.awoken && mb.enabled) Message(mb, "OnDisable");
            }
            foreach (Transform child in go.transform)
                Walk(child.gameObject, active);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (building || mb.gameObject.isPrefab || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            Message(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>Runs a scene-building step: Awake and OnEnable wait until it is done.</summary>
        internal static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject go in sceneObjects.ToList())
            {
                if (!InScene(go) || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in go.ComponentsOf<MonoBehaviour>().ToList())
                    if (!mb.awoken) Wake(mb);
            }
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.started || !Live(mb)) continue;
                mb.started = true;
                Message(mb, "Start");
            }
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb.started && Live(mb)) Message(mb, name);
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed) Message(mb, "OnApplicationQuit");
        }

        // ---- Invoke and coroutines ----

        internal static void Invoke(MonoBehaviour target, string name, float delay)
        {
            MethodInfo m = Methods(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add((target, m, Time.time + delay, frame));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, frame = frame };
            if (routine.MoveNext()) coroutines.Add(c);
            return c;
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.OrderBy(i => i.due).ToList())
            {
                if (call.frame >= frame || call.due > Time.time) continue;
                invokes.Remove(call);
                if (!call.target.destroyed) Call(call.target, call.method, null, false);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                // Any yield value other than an unfinished WWW waits exactly one frame. Unity's
                // timed yields, such as WaitForSeconds, therefore resume on the next frame here
                // instead of after their time.
                if (c.frame >= frame || (c.routine.Current is WWW www && !www.isDone)) continue;
                if (!c.routine.MoveNext()) coroutines.Remove(c);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj) destroys.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.isPrefab) Walk(go, false);
                // Destroyed scripts get OnDisable but no OnDestroy, here and for a single
                // component below. Unity sends OnDestroy to each script of a destroyed object.
                Unlink(go);
                go.transform.parent?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Message(mb, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            else obj.destroyed = true;
        }

        static void Unlink(GameObject go)
        {
            go.destroyed = true;
            sceneObjects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
            foreach (Transform child in go.transform)
                Unlink(child.gameObject);
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, from.GetType(), map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (!building) ActiveChanged(clone, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            bool wasBuilding = building;
            building = true;
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelfValue };
            building = wasBuilding;
            Transform t = go.transform;
            t.parentTransform = parent;
            parent?.children.Add(t);
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = t;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed)
                    map[c] = AddComponent(go, c.GetType(), false);
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, t, map);
            return go;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>
        /// Copies what Unity would serialize: all fields of the engine's own types, the public fields
        /// of scripts and of [Serializable] classes.
        /// </summary>
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                if (t.Assembly == engine) flags |= BindingFlags.NonPublic;
                // Only public fields of scripts are copied, while Unity also copies private fields
                // marked SerializeField.
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // A field whose type is not Serializable, such as a Dictionary, ends up sharing the
            // original's instance. Unity does not serialize such a field, so its clone keeps the
            // value the field's own initializer gave.
            if ((type.Attributes & TypeAttributes.Serializable) == 0) return value;
            object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, type, map);
            return result;
        }

        // ---- the frame ----

        internal static void Frame(float dt)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            Time.frameDelta = dt * Time.timeScale;
            Time.time += Time.frameDelta;
            Input.NextFrame();
            RunStarts();
            fixedAccumulator += Time.frameDelta;
            // Steps run until the accumulated scaled time is spent, with no cap. A 1 s frame with
            // a fixedDeltaTime of 0.02 runs 50 FixedUpdates, where Unity would limit the catch-up
            // by Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try { Broadcast("FixedUpdate"); }
                finally { Time.inFixedStep = false; }
            }
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            GUI.labels.Clear();
            // OnGUI runs once per frame here, while Unity calls it once per GUI event, so it runs
            // at least for a layout pass and a repaint pass each frame.
            Broadcast("OnGUI");
            foreach (var d in destroys.ToList())
            {
                if (d.due > Time.time) continue;
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene != null) LoadScene();
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in sceneObjects.ToList())
                if (InScene(go) && go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            SceneManager.activeScene = name;
            Build(() => SceneManager.RaiseLoaded(name));
        }
    }
}
