// Stand-in for the Unity player loop: object registry, lifecycle messages found by reflection,
// coroutines, Invoke, deferred Destroy, Instantiate and scene loading. Driven by StandIn.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        class InvokeEntry { public MonoBehaviour mb; public string name; public float at, rate; }
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static string pendingScene;
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();
        /// <summary>The components of type T on the objects active in the hierarchy.</summary>
        internal static List<T> Active<T>() => objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToList();

        internal static void Reset()
        {
            foreach (var g in objects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); toDestroy.Clear(); invokes.Clear(); pendingOps.Clear();
            pendingScene = null;
        }

        // ---- messages -------------------------------------------------------------------
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(t, name)] = m;
        }
        internal static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var args = ps.Length == 0 ? new object[0] : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            // An exception from a message leaves Frame and skips the rest of that frame's calls,
            // unlike Unity, which logs it and goes on with the next script.
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); return null; }
        }
        /// <summary>Sends a lifecycle or physics message; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Send(Component c, string name, object arg = null)
        {
            if (c is MonoBehaviour mb && !mb.destroyed && FindMethod(mb.GetType(), name) != null)
            {
                var r = CallByName(mb, name, arg);
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
        }
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled || name.StartsWith("OnCollision") || name.StartsWith("OnTrigger")) Send(mb, name, arg);
        }

        // ---- activation -----------------------------------------------------------------
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, "OnEnable");
        }
        internal static void ActiveChanged(GameObject go, bool before)
        {
            bool now = go.activeInHierarchy;
            if (now == before) return;
            Walk(go, now);
        }
        static void Walk(GameObject go, bool now)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                if (now) Wake(mb);
                else if (mb.awoken)
                {
                    if (mb.enabled) Send(mb, "OnDisable");
                    foreach (var c in Coroutines(mb)) c.done = true;
                }
            }
            foreach (var ch in go.transform.children.ToList()) if (ch.gameObject.activeSelf) Walk(ch.gameObject, now);
        }
        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (!(b is MonoBehaviour mb)) return;
            bool now = mb.isActiveAndEnabled;
            if (now && !was) Wake(mb);
            else if (was && !now) Send(mb, "OnDisable");
        }

        // ---- destroy --------------------------------------------------------------------
        internal static void ScheduleDestroy(Object o, float t) => toDestroy.Add((o, Time.time + t));
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var ch in go.transform.children.ToList()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                go.transform.parentField?.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                    if (mb.awoken) Send(mb, "OnDestroy");
                    foreach (var co in Coroutines(mb)) co.done = true;
                    invokes.RemoveAll(i => i.mb == mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // ---- instantiate ----------------------------------------------------------------
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                var clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, pos == null);
                if (pos != null) { clone.transform.position = pos.Value; clone.transform.rotation = rot.Value; }
                else if (parent == null) { clone.transform.position = srcGo.transform.position; clone.transform.rotation = srcGo.transform.rotation; }
                foreach (var kv in map) if (kv.Value is Component c) CopyFields(kv.Key, c, map);
                WakeTree(clone);
                return map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }
        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
            foreach (var ch in go.transform.children.ToList()) WakeTree(ch.gameObject);
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go; map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectField = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.children.ToList())
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.transform.parentField = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }
        static readonly Assembly standIn = typeof(Engine).Assembly;
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
                bool engineType = t.Assembly == standIn || t.Namespace?.StartsWith("UnityEngine") == true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engineType) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (f.IsNotSerialized || (!engineType && !serialized)) continue;
                    if (engineType && f.IsInitOnly) { CopyInto(f.GetValue(src), f.GetValue(dst), map); continue; }
                    var value = f.GetValue(src);
                    // Listeners added at run time stay with the original: a clone's UI events start empty, as in Unity.
                    if (engineType && value != null && IsEvent(value.GetType())) value = Activator.CreateInstance(value.GetType(), true);
                    f.SetValue(dst, CopyValue(value, map, engineType));
                }
            }
        }
        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t == typeof(Events.UnityEvent) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>))) return true;
            return false;
        }
        /// <summary>A read-only collection of an engine component gets the original's entries.</summary>
        static void CopyInto(object from, object to, Dictionary<Object, Object> map)
        {
            if (from is IDictionary fd && to is IDictionary td) { td.Clear(); foreach (DictionaryEntry e in fd) td[e.Key] = CopyValue(e.Value, map, true); }
            else if (from is IList fl && to is IList tl && !(to is Array)) { tl.Clear(); foreach (var e in fl) tl.Add(CopyValue(e, map, true)); }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, bool shallow)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // An engine component's own arrays are copied, their entries shared, as Unity copies them.
            if (shallow && v is Array sa) { var na = (Array)sa.Clone(); for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var me)) na.SetValue(me, i); return na; }
            if (shallow) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, false), i);
                return na;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, false));
                return nl;
            }
            if (vt.IsClass && vt != typeof(string) && vt.IsSerializable && !typeof(Delegate).IsAssignableFrom(vt))
            {
                var n = Activator.CreateInstance(vt, true);
                foreach (var f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, CopyValue(f.GetValue(v), map, false));
                return n;
            }
            return v;
        }

        // ---- coroutines -----------------------------------------------------------------
        internal static IEnumerable<Coroutine> Coroutines(MonoBehaviour mb) => coroutines.Where(c => c.owner == mb && !c.done).ToList();
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = mb, methodName = name, root = routine };
            co.stack.Push(routine);
            if (!mb.gameObject.activeInHierarchy) { co.done = true; return co; }
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            co.waitUntil = -1; co.endOfFrame = false; co.waitFor = null;
            while (!co.done)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; break; }
                var e = co.stack.Peek();
                bool more;
                // A coroutine that throws is ended, and its exception passes on to whoever called
                // StartCoroutine or Frame, where Unity would only log it.
                try { more = e.MoveNext(); }
                catch { co.done = true; throw; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = e.Current;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.endOfFrame = true; return;
                    case Coroutine other: co.waitFor = () => other.done; return;
                    case AsyncOperation op: co.waitFor = () => op.isDone; return;
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    default: return;
                }
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame != endOfFrame) continue;
                if (co.waitUntil >= 0 && Time.time < co.waitUntil - 1e-5f) continue;
                if (co.waitFor != null && !co.waitFor()) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- invoke ---------------------------------------------------------------------
        internal static void AddInvoke(MonoBehaviour mb, string name, float t, float rate) => invokes.Add(new InvokeEntry { mb = mb, name = name, at = Time.time + t, rate = rate });
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => i.mb == mb && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => Time.time >= i.at - 1e-5f).ToList())
            {
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                if (!i.mb.destroyed && i.mb.gameObject.activeInHierarchy) CallByName(i.mb, i.name, null);
            }
        }

        // ---- the frame ------------------------------------------------------------------
        static List<MonoBehaviour> Live() => objects.Where(g => !g.destroyed && g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => !m.destroyed && m.enabled).ToList();

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            foreach (var mb in Live()) if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            // One FixedUpdate per Frame, with the same dt as Update, whereas Unity runs
            // FixedUpdate on its own fixed step, zero or more times a frame.
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
            Physics2D.Simulate(dt);
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            Animator.AdvanceAll(dt);
            AudioSource.AdvanceAll(dt);
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in toDestroy.Where(d => d.at <= Time.time + 1e-5f).ToList()) { toDestroy.Remove(d); DestroyNow(d.obj); }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; SceneManagement.SceneManager.DoLoad(s); }
            // An async load is done, with progress 1, at the end of the frame it was asked in,
            // while in Unity it finishes in a later frame and its progress climbs in steps.
            foreach (var op in pendingOps.ToList()) { op.isDone = true; op.progress = 1f; pendingOps.Remove(op); }
            Input.EndFrame();
        }
    }
}
