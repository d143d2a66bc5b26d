// Stand-in for the Unity player loop: frames, lifecycle messages, coroutines, scenes; driven by the host (tests, examples/Launch).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        internal class SceneData
        {
            public string name;
            public SceneData(string name) { this.name = name; }
        }

        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public float until;
            public int frame;
            public Coroutine handle = new Coroutine();
        }

        public const float FrameTime = 1f / 30f;

        static List<GameObject> objects = new List<GameObject>();
        static List<Routine> routines = new List<Routine>();
        static List<Object> destroyQueue = new List<Object>();
        internal static List<Object> assets = new List<Object>();
        static List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        static string pendingScene;
        static SceneData keptScene = new SceneData("DontDestroyOnLoad");
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene;
        static SceneData loadingScene;
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        // Clears the whole player and opens the first scene, as a fresh start of the app.
        public static void Reset(string firstScene = "Launch")
        {
            // Objects made while the old ones are destroyed go too.
            while (objects.Count > 0) foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            routines.Clear();
            destroyQueue.Clear();
            assets.Clear();
            pendingLoads.Clear();
            pendingScene = null;
            scenes.Clear();
            SceneManager.ClearHandlers();
            Application.ClearHandlers();
            Resources.Clear();
            PlayerPrefs.DeleteAll();
            Input.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            OpenScene(firstScene, LoadSceneMode.Single);
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Input.NextFrame();
            LoadPendingScenes();
            // Each frame sends only Start and Update, so unlike Unity's loop no FixedUpdate or
            // LateUpdate message ever arrives.
            MonoBehaviour[] all = Behaviours();
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in all)
            {
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            }
            ResumeRoutines(false);
            ResumeRoutines(true);
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += FrameTime) Step();
        }

        // Runs frames until the condition holds; false when it still fails after maxSeconds.
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        // A tap on the object, as the EventSystem delivers it: nothing while input is locked.
        public static bool Click(GameObject target)
        {
            GameObject es = GameObject.Find("EventSystem");
            if (es == null || !es.GetComponent<EventSystem>().enabled || !target.activeInHierarchy) return false;
            PointerEventData data = new PointerEventData();
            foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>())
            {
                try { h.OnPointerClick(data); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return true;
        }

        internal static IEnumerable<GameObject> Live() { return objects.Where(o => !o.destroyed).ToArray(); }

        static MonoBehaviour[] Behaviours()
        {
            return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(m => !m.destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            go.scene = loadingScene ?? activeScene;
            objects.Add(go);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (GameObject g in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)) objects.Remove(g);
        }

        internal static void KeepOnLoad(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.scene = keptScene;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            string key = mb.GetType().FullName + "." + message;
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = m;
            }
            if (m == null) return;
            // A message method that returns IEnumerator, such as a coroutine Start, is invoked and
            // its iterator dropped unstarted, so its body never runs, where Unity would run it as
            // a coroutine.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (go.activeInHierarchy != nowActive) return;
                if (nowActive)
                {
                    AwakeAndEnable(mb);
                }
                else
                {
                    StopCoroutines(mb);
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
            }
        }

        internal static void QueueDestroy(Object obj) { destroyQueue.Add(obj); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (!(obj is Component) && !(obj is GameObject))
            {
                obj.destroyed = true;
                assets.Remove(obj);
                return;
            }
            if (obj is Component comp && !(obj is Transform))
            {
                comp.destroyed = true;
                if (comp is MonoBehaviour m) Finish(m);
                comp.gameObject.components.Remove(comp);
                return;
            }
            GameObject go = obj is Component c ? c.gameObject : (GameObject)obj;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.destroyed = true;
            foreach (Component part in go.components)
            {
                part.destroyed = true;
                if (part is MonoBehaviour mb) Finish(mb);
            }
            Transform p = go.transform.parent;
            if (p != null) p.children.Remove(go.transform);
            objects.Remove(go);
        }

        static void Finish(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (mb.awoken) Send(mb, "OnDestroy");
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            foreach (Object o in map.Values.ToArray()) Relink(o, map);
            copy.name = original.name + "(Clone)";
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            if (copy.activeInHierarchy) ActiveChanged(copy, true);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = (GameObject)src.CloneShallow();
            go.isAsset = false;
            go.components = new List<Component>();
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component copy = (Component)c.CloneShallow();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            go._transform = (Transform)map[src.transform];
            go._transform._parent = parent;
            go._transform.children = new List<Transform>();
            Register(go);
            foreach (Transform child in src.transform.children)
            {
                go._transform.children.Add(CloneTree(child.gameObject, go._transform, map).transform);
            }
            return go;
        }

        // Points a copy's references into the copied hierarchy; event listeners added at run time are not copied.
        static void Relink(Object copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
                    else if (value is Events.UnityEventBase) f.SetValue(copy, Activator.CreateInstance(value.GetType()));
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(r => r.owner == (object)owner).ToArray()) End(r);
        }

        static void End(Routine r)
        {
            r.handle.done = true;
            routines.Remove(r);
        }

        static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    End(r);
                    return;
                }
                if (!moved)
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = top.Current;
                r.frame = Time.frameCount;
                if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) End(r);
                return;
            }
            End(r);
        }

        static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case WaitForSeconds _: return Time.time >= r.until - 0.0001f;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case Coroutine c: return c.done;
                default: return r.frame < Time.frameCount;
            }
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r) || (r.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (endOfFrame ? r.frame <= Time.frameCount : Ready(r)) Advance(r);
            }
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { sceneName = name };
            pendingLoads.Add(op);
            return op;
        }

        static void LoadPendingScenes()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject go in objects.Where(o => o.transform.root.gameObject.scene != keptScene).ToArray()) DestroyNow(go);
                scenes.Clear();
                OpenScene(name, LoadSceneMode.Single);
            }
            foreach (AsyncOperation op in pendingLoads.ToArray())
            {
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                pendingLoads.Remove(op);
                OpenScene(op.sceneName, LoadSceneMode.Additive);
                op.progress = 1;
                op.isDone = true;
            }
        }

        // Every scene holds an EventSystem, as Unity's UI scenes do; the host lays out the rest on sceneLoaded.
        static void OpenScene(string name, LoadSceneMode mode)
        {
            SceneData scene = new SceneData(name);
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single) activeScene = scene;
            loadingScene = scene;
            try
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                SceneManager.RaiseLoaded(new Scene(name), mode);
            }
            finally
            {
                loadingScene = null;
            }
        }

        internal static void UnloadScene(string name)
        {
            SceneData scene = scenes.FirstOrDefault(s => s.name == name);
            if (scene == null) return;
            foreach (GameObject go in objects.Where(o => o.transform.root.gameObject.scene == scene).ToArray()) DestroyNow(go);
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.LastOrDefault();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; private set; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void ClearHandlers() { sceneLoaded = null; }

        public static void LoadScene(string sceneName) { Player.LoadScene(sceneName); }
        /// <summary>
        /// The mode is ignored and the scene always opens additively, so Single neither unloads the
        /// open scenes nor makes the new one active as it would in Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Player.LoadSceneAsync(sceneName); }
        /// <summary>
        /// Gives true even when no scene of that name is open, where Unity reports false.
        /// </summary>
        public static bool UnloadScene(string sceneName) { Player.UnloadScene(sceneName); return true; }
        public static Scene GetActiveScene() { return new Scene(Player.activeScene == null ? string.Empty : Player.activeScene.name); }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
