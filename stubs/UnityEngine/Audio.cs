// Stand-in for Unity's engine: UnityEngine.Audio (a mixer that keeps its exposed parameters).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // The game's mixer exposes these two volumes (in dB).
        readonly Dictionary<string, float> m_values = new Dictionary<string, float> { { "BGMVolume", 0f }, { "SFXVolume", 0f } };
        public bool SetFloat(string name, float value) { m_values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
