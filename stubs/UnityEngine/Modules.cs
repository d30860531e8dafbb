// Stand-in for Unity's scenes, audio mixer, events, input, web request, UI and TextMeshPro.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name, int buildIndex);

    public static class SceneManager
    {
        public static readonly List<(string name, Action build)> buildList = new();
        private static Scene activeScene;
        private static int? pending;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => activeScene;
        public static void LoadScene(string sceneName) => LoadScene(buildList.FindIndex(s => s.name == sceneName));
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void LoadPending()
        {
            if (pending is not int index) return;
            pending = null;
            GameObject.all.Where(g => !g.kept).ToList().ForEach(Object.DestroyImmediate);
            var oldScene = activeScene;
            activeScene = new Scene(buildList[index].name, index);
            buildList[index].build();
            activeSceneChanged?.Invoke(oldScene, activeScene);
        }

        internal static void Reset()
        {
            buildList.Clear();
            activeSceneChanged = null;
            activeScene = default;
            pending = null;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new();

        /// <summary>
        /// Any name is stored and true is returned, unlike Unity, which returns false for a
        /// parameter that is not exposed.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private Action<T0> listeners;

        public void AddListener(Action<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputValue(object value)
    {
        public TValue Get<TValue>() => (TValue)value;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequest(HttpRequestMessage request) : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        private static readonly HttpClient client = new();

        public Result result { get; private set; }
        public DownloadHandler downloadHandler { get; } = new();

        public static UnityWebRequest Get(string uri) => new(new HttpRequestMessage(HttpMethod.Get, uri));
        public static UnityWebRequest Put(string uri, string bodyData) => new(new HttpRequestMessage(HttpMethod.Put, uri) { Content = new StringContent(bodyData) });
        public AsyncOperation SendWebRequest() => new() { task = Send() };
        public void Dispose() => request.Dispose();

        private async Task Send()
        {
            try
            {
                using var response = await client.SendAsync(request);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (HttpRequestException)
            {
                result = Result.ConnectionError;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { }

    /// <summary>
    /// Keeps only interactable and has no onClick, unlike Unity's Button.
    /// </summary>
    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Slider : Component
    {
        private float sliderValue;
        public readonly UnityEvent<float> onValueChanged = new();

        public float value
        {
            get => sliderValue;
            // Every set fires onValueChanged, even with the same value, and nothing clamps the
            // value. Unity's Slider clamps to its range and fires only when the value changes.
            set => onValueChanged.Invoke(sliderValue = value);
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }

    public class TMP_InputField : Component
    {
        public string text = "";
    }
}
