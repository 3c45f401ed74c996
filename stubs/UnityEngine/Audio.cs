// Stand-in for Unity's audio (AudioSource as a speaker that prints what it plays, clips, the
// mixer) and JsonUtility (through System.Text.Json with fields); not the game's code.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        void Say(string what, AudioClip played, float vol) =>
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "[Audio] {0}: {1} {2} volume {3:0.00}", name, what, played?.name ?? "(none)", vol));

        public void Play()
        {
            isPlaying = clip != null;
            Say("Play", clip, volume);
        }

        public void Stop()
        {
            isPlaying = false;
            Say("Stop", clip, volume);
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => Say("PlayOneShot", oneShot, volume * volumeScale);
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty };
        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
