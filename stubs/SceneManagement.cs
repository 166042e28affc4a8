// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement). Scenes are not
// files here: the host gives one builder per build index, which makes the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static readonly List<Action> builders = new();
        private static Scene activeScene = new() { buildIndex = -1 };
        private static int? pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCountInBuildSettings => builders.Count;
        public static Scene GetActiveScene() => activeScene;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        /// <summary>
        /// Unloads every object that is not DontDestroyOnLoad, builds the next scene, then sends its
        /// objects Awake and OnEnable in creation order.
        /// </summary>
        internal static void LoadPending()
        {
            if (pending is not int index)
                return;
            pending = null;

            List<GameObject> unloaded = Engine.objects.Where(o => o.scene != -1).ToList();
            foreach (MonoBehaviour behaviour in unloaded.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (behaviour.enabledState)
                    Engine.Send(behaviour, "OnDisable");
                behaviour.enabledState = false;
            }
            foreach (MonoBehaviour behaviour in unloaded.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awake).ToList())
                Engine.Send(behaviour, "OnDestroy");
            foreach (GameObject o in unloaded)
            {
                o.destroyed = true;
                o.components.ForEach(component => component.destroyed = true);
                Engine.objects.Remove(o);
            }
            if (activeScene.buildIndex >= 0)
                sceneUnloaded?.Invoke(activeScene);

            activeScene = new Scene { buildIndex = index };
            Engine.building = true;
            builders[index]();
            Engine.building = false;
            Engine.Wake(Engine.objects.Where(o => o.scene == index));
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}
