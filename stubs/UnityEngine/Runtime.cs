// Stands in for the Unity engine: Random, Debug, Gizmos, Application and LayerMask.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so apart from float rounding this Range and value stay below
        /// their maximum, which Unity's can return.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        public static float value => (float)generator.NextDouble();
    }

    public static class Debug
    {
        static void Print(string kind, object message) => Console.WriteLine($"[{Time.time,7:F2}] {kind}{message}");
        public static void Log(object message) => Print("", message);
        public static void LogWarning(object message) => Print("warning: ", message);
        public static void LogError(object message) => Print("error: ", message);
        /// <summary>
        /// Draws nothing, where Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Draws nothing here, unlike Unity.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Application
    {
        public static bool isQuitting { get; set; }
        /// <summary>
        /// Only sets the flag; Unity closes the running player.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the host names the project's own with SetLayerName.
        static readonly string[] names = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }.Concat(new string[26]).ToArray();

        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };

        public static void SetLayerName(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly System.Collections.Generic.List<(string name, Action build)> scenes = new System.Collections.Generic.List<(string, Action)>();
        static Scene active = new Scene { buildIndex = -1 };
        static int pending = -1;

        // The host's side: scenes are added in build order, each with the code that builds it.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
        public static void LoadScene(string sceneName) => pending = scenes.FindIndex(s => s.name == sceneName);

        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            active = new Scene { name = scenes[index].name, buildIndex = index };
            PlayerLoop.Load(scenes[index].build);
        }
    }
}
