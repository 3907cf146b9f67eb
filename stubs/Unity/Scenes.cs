// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by registered code; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<AsyncOperation> unloads = new List<AsyncOperation>();
        static string building, active;

        internal static string SceneForNewObjects => building ?? active;

        // Stand-in only: the code that builds a scene's objects.
        public static void Register(string name, Action build) => builders[name] = build;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var build = Builder(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                // Unity loads the scene on the next frame and keeps DontDestroyOnLoad objects.
                // This stub destroys every object at once and runs the builder before returning.
                foreach (var g in Engine.objects.ToArray()) Engine.DestroyNow(g);
                active = sceneName;
            }
            var outer = building;
            building = sceneName;
            try { build(); }
            finally { building = outer; }
        }

        // progress is 0.9 from the next Step; the scene loads (Single) on the first Step with allowSceneActivation.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Builder(sceneName);
            var op = new AsyncOperation { scene = sceneName };
            loads.Add(op);
            return op;
        }

        // The scene's objects are destroyed at the end of the frame.
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Builder(sceneName);
            foreach (var g in Engine.objects)
                if (g.scene == sceneName) Engine.QueueDestroy(g);
            if (active == sceneName) active = null;
            var op = new AsyncOperation { scene = sceneName };
            unloads.Add(op);
            return op;
        }

        static Action Builder(string sceneName) =>
            builders.TryGetValue(sceneName ?? "", out var build) ? build : throw new ArgumentException($"Scene '{sceneName}' is not registered.");

        internal static void ProcessOperations()
        {
            foreach (var op in loads.ToArray())
            {
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                loads.Remove(op);
                try { LoadScene(op.scene); }
                catch (Exception e) { Console.Error.WriteLine(e); }
                op.progress = 1;
                op.isDone = true;
            }
        }

        internal static void FinishUnloads()
        {
            foreach (var op in unloads) { op.progress = 1; op.isDone = true; }
            unloads.Clear();
        }

        internal static void Clear()
        {
            loads.Clear();
            unloads.Clear();
            building = active = null;
        }
    }
}
