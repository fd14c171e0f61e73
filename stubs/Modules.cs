// Stand-in for the Unity engine's modules that src/ calls (rendering, animation, UI, video, scenes), its
// Input System package and the Wwise sound engine, none of which a registry serves. Art is blank; the
// Animator, the input actions and the Wwise events record what they are given for the host to show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state that Play set last.</summary>
        public string state;
        public List<string> triggers = new();
        Dictionary<string, float> floats = new();

        public void Play(string stateName) => state = stateName;

        public void SetTrigger(string name) => triggers.Add(name);

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Canvas : Behaviour { }

    public class AudioSource : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }

    public class RawImage : Behaviour
    {
        public Texture2D texture;
    }

    public class Button : Behaviour { }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { Direct, AudioSource }

    public class VideoPlayer : Behaviour
    {
        public VideoAudioOutputMode audioOutputMode;
        public bool isPlaying { get; private set; }
        Dictionary<ushort, bool> tracks = new();
        Dictionary<ushort, AudioSource> targets = new();

        public void EnableAudioTrack(ushort trackIndex, bool enabled) => tracks[trackIndex] = enabled;

        public bool IsAudioTrackEnabled(ushort trackIndex) => tracks.GetValueOrDefault(trackIndex);

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => targets[trackIndex] = source;

        public AudioSource GetTargetAudioSource(ushort trackIndex) => targets.GetValueOrDefault(trackIndex);

        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scenes' names by build index, and the host's builder for an index.</summary>
        public static string[] names = { };
        public static Action<int> build;
        internal static int? pending;

        /// <summary>The old scene goes and the new one is built at the frame's end.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadScene(string sceneName) => pending = Array.IndexOf(names, sceneName);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; } = new();
    }

    public class InputAction
    {
        public struct CallbackContext { }

        public event Action<CallbackContext> started;

        /// <summary>The value that the host's device holds on this action.</summary>
        public object value;

        /// <summary>Actions are enabled from the start, as project-wide actions are.</summary>
        public void Enable() { }

        public T ReadValue<T>() where T : struct => value is T held ? held : default;

        public void Press() => started?.Invoke(default);
    }
}

namespace AK.Wwise
{
    public class Event
    {
        /// <summary>Every event posted, with the object it was posted on.</summary>
        public static readonly List<(string name, GameObject on)> posted = new();
        public string Name;

        public void Post(GameObject gameObject) => posted.Add((Name, gameObject));
    }
}
