// Stand-in for the Unity engine: the player loop. Scenes are built by builders that the host program
// registers; each Frame() runs one frame of 1/60 simulated second, in Unity's order of messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameSeconds = 1f / 60f;

        private static readonly List<string> sceneNames = new List<string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Func<string, Action> noBuilder = n => null;
        private static readonly List<GameObject> live = new List<GameObject>();
        private static readonly Queue<string> pendingLoads = new Queue<string>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static float fixedAccumulator;

        internal static bool buildingPrefab;
        internal static bool building;
        internal static string activeScene = "";
        internal static int activeSceneIndex = -1;
        internal static int sceneGeneration;

        /// <summary>Exceptions thrown by the game's messages, logged as Unity logs them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Gives the builder of a scene that has none registered under its name (or null).</summary>
        public static Func<string, Action> BuilderFallback = noBuilder;

        public static int frameCount { get; private set; }

        /// <summary>Registers a scene's builder; the build index is the order of registration (0 is the boot scene).</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name)) sceneNames.Add(name);
            builders[name] = build;
        }

        public static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }

        public static int SceneIndex(string name) { return sceneNames.IndexOf(name); }

        /// <summary>Creates an object outside any scene: it and its children get no messages until cloned.</summary>
        public static GameObject Prefab(string name, params Type[] types)
        {
            bool was = buildingPrefab;
            buildingPrefab = true;
            try { return new GameObject(name, types); }
            finally { buildingPrefab = was; }
        }

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void NextFrame(Action action) { nextFrame.Add(action); }

        internal static void QueueLoad(string name) { pendingLoads.Enqueue(name); }

        internal static bool IsLoadPending(string name) { return pendingLoads.Contains(name); }

        internal static void Register(GameObject go) { go.sceneGeneration = sceneGeneration; live.Add(go); }

        internal static void Unregister(GameObject go) { live.Remove(go); }

        internal static GameObject[] LiveObjects() { return live.Where(g => !g.destroyed).ToArray(); }

        internal static IEnumerable<GameObject> SceneRoots()
        {
            return LiveObjects().Where(g => g.transform.parent == null && !g.keepOnLoad);
        }

        public static GameObject[] AllRoots() { return LiveObjects().Where(g => g.transform.parent == null).ToArray(); }

        public static void Frame()
        {
            frameCount++;
            Time.frameCount = frameCount;
            if (nextFrame.Count > 0)
            {
                Action[] actions = nextFrame.ToArray();
                nextFrame.Clear();
                foreach (Action a in actions) Guard(a);
            }
            while (pendingLoads.Count > 0) LoadNow(pendingLoads.Dequeue());

            Time.Advance(FrameSeconds);
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Behaviours()) Messages.CallIfAny(mb, "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            // Start runs only after this frame's fixed steps, so on a behaviour's first frame its
            // FixedUpdate can come before its Start, whereas Unity calls Start before the first
            // FixedUpdate.
            RunStarts();
            foreach (MonoBehaviour mb in Behaviours()) Messages.CallIfAny(mb, "Update");
            RunInvokes();
            Coroutine.RunPhase(false);
            foreach (MonoBehaviour mb in Behaviours()) Messages.CallIfAny(mb, "LateUpdate");
            Coroutine.RunPhase(true);

            foreach (KeyValuePair<Object, float> td in timedDestroys.ToArray())
            {
                if (Time.time >= td.Value)
                {
                    timedDestroys.Remove(td);
                    if (td.Key) DestroyNow(td.Key);
                }
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in list)
                {
                    if (!o.destroyed) DestroyNow(o);
                }
            }
            Input.EndFrame();
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameSeconds);
            for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
        }

        /// <summary>Loads the boot scene (index 0) and runs its first frame.</summary>
        public static void Boot()
        {
            QueueLoad(SceneName(0));
            Frame();
        }

        /// <summary>Destroys every object and forgets pending work: a new process for the next boot.</summary>
        public static void Reset()
        {
            foreach (GameObject go in live.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            live.Clear();
            pendingLoads.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            nextFrame.Clear();
            Errors.Clear();
            fixedAccumulator = 0;
            frameCount = 0;
            activeScene = "";
            activeSceneIndex = -1;
            Time.Reset();
            Input.EndFrame();
            Physics2D.Reset();
            Coroutine.Reset();
            Application.quitRequested = false;
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours()) Messages.Call(mb, "OnApplicationPause", paused, true);
        }

        internal static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in Behaviours()) Messages.Call(mb, "OnApplicationQuit", null, false);
        }

        private static void LoadNow(string name)
        {
            foreach (GameObject root in SceneRoots().ToArray()) DestroyNow(root);
            sceneGeneration++;
            activeScene = name;
            activeSceneIndex = SceneIndex(name);
            Time.timeSinceLevelLoad = 0;
            Action build;
            if (!builders.TryGetValue(name, out build)) build = BuilderFallback(name);
            if (build == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder");
                return;
            }
            building = true;
            try { Guard(build); }
            finally { building = false; }
            foreach (GameObject go in LiveObjects()) AwakeTree(go);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed) list.Add(mb);
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                List<MonoBehaviour> todo = Behaviours().Where(mb => !mb.started).ToList();
                if (todo.Count == 0) return;
                foreach (MonoBehaviour mb in todo)
                {
                    if (mb.started || mb.destroyed) continue;
                    mb.started = true;
                    Messages.Call(mb, "Start", null, false);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed || mb.invokes.Count == 0) continue;
                    foreach (MonoBehaviour.InvokeEntry e in mb.invokes.ToArray())
                    {
                        if (e.due > Time.time || !mb.invokes.Contains(e)) continue;
                        if (e.repeat > 0) e.due += e.repeat;
                        else mb.invokes.Remove(e);
                        Messages.Call(mb, e.method, null, false);
                    }
                }
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.isPrefab || building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) AwakeBehaviour(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void AwakeBehaviour(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || mb.gameObject.isPrefab || building) return;
            mb.awoken = true;
            // Only Awake is sent. This stub never sends OnEnable or OnDisable, which Unity sends
            // after Awake and whenever enabled or activation changes.
            Messages.Call(mb, "Awake", null, false);
        }

        internal static void StopCoroutinesInTree(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) mb.StopAllCoroutines();
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!obj.destroyPending)
            {
                obj.destroyPending = true;
                pendingDestroys.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                {
                    // Unity sends OnDisable before OnDestroy to enabled behaviours of an active
                    // object; here only OnDestroy is sent, and only to behaviours that got Awake.
                    if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
                }
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) { mb.coroutines.Clear(); mb.invokes.Clear(); }
                }
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                Unregister(go);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
