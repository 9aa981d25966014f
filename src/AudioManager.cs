/*
 * Plays background music and sound effects from clips listed in an XML sound list, loading each
 * clip on first use and unloading it again when idle. Load fills audioClips with every key. Clips
 * loaded on demand also go into audioClipPaths, and each play call resolves a key to a clip
 * through ResourceManager and records the time in audioClipReferences. BGM uses two swappable
 * AudioSources so a crossfade can fade one out while the other fades in, and SFX use a growing
 * pool of AudioSource components on this object. Start restores saved mixer volumes and schedules
 * UnloadRarelyUsedSFX every five seconds, which drops clips untouched for more than ten seconds.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class AudioManager : MonoBehaviour
{
	# region Static Fields, Properties, Methods, Events and Constructors.
	/// <summary>
	/// Returns the instance registered in Awake; before Awake has run, the first access searches
	/// the scene for one, and the result may still be null if none exists.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			if (sInstance != null)
				return sInstance;

			sInstance = FindObjectOfType<AudioManager>();
			return sInstance;
		}
	}

	private static AudioManager sInstance;

	private const float UNLOAD_TIME_THRESHOLD = 10.0f; 	//Unload an AudioClip if not used this amount of time.
	/// <summary>
	/// Number of in-game loop tracks StartPlayInGameBGM plays in order; only the last one loops.
	/// </summary>
	private const int LOOP_NO = 4;
	
	# endregion Static Fields, Properties, Methods, Events and Constructors.

	# region Fields and Properties.	
	[SerializeField]
	protected AudioSource bgmAudioSource;
	[SerializeField]
	protected AudioSource bgmAudioSourceSwap;
	/// <summary>
	/// Seconds CrossFadeVolume takes to change the volume by a full 1.0.
	/// </summary>
	[SerializeField]
	protected float crossFadeTime;

	[SerializeField]
	protected AudioMixer audioMixer;
	[SerializeField]
	protected AudioMixerGroup bgmGroup;
	[SerializeField]
	protected AudioMixerGroup sfxGroup;


	private string filePath = "Sounds/SoundList";
	/// <summary>
	/// audioClipPaths holds keys loaded on demand; audioClips holds every key, with a null clip
	/// until it is loaded; reversedAudioClips maps a loaded clip back to its key;
	/// audioClipReferences holds the unscaled time each on-demand clip was last used.
	/// </summary>
	protected Dictionary<string, string> audioClipPaths = new Dictionary<string, string>();
	protected Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	protected Dictionary<AudioClip, string> reversedAudioClips = new Dictionary<AudioClip, string>();
	protected Dictionary<string, float> audioClipReferences = new Dictionary<string, float>();
	protected List<AudioSource> sfxAudioSources = new List<AudioSource>();


	# endregion Fields and Properties.

	# region Public Methods.

	/// <summary>
	/// Reads the sound list through ResourceManager first and falls back to a Resources TextAsset
	/// at the same path; returns false when neither yields text.
	/// </summary>
	public bool LoadXml()
	{
		var content = ResourceManager.instance.GetAssetDirectly<string>(filePath, true);
		if (content == null) {
			var file = Resources.Load<TextAsset>(filePath);
			if (file != null) {
				return Load(file.text);
			}
		} else {
			return Load(content);
		}
		return false;
	}

	public bool Load(string content)
	{
		bool ret = false;
		try
		{
			// Each child of the root needs an ID attribute; a missing ID or malformed XML throws,
			// and the catch reports that as false.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(content);

			audioClips.Clear();
			foreach (XmlNode soundNode in doc.LastChild.ChildNodes)
			{
				string key = soundNode.Attributes["ID"].Value;
				string path = null;
				if (soundNode.Attributes["Path"] != null)
				{
					path = soundNode.Attributes["Path"].Value;
				}
				else
				{
					// With no Path attribute, a Path child element is used instead; if there are
					// several, the last one wins.
					foreach (XmlNode n in soundNode.ChildNodes)
					{
						if (n.Name == "Path")
						{
							path = n.InnerText;
						}
					}
				}
				// Entries with no path are skipped, so the play methods do not know their IDs.
				if (!string.IsNullOrEmpty(path))
				{
					// Preload is compared case-insensitively, so "True" also counts. Preloaded
					// clips are not put in audioClipPaths, so they never get a timestamp and are
					// never unloaded.
					if (soundNode.Attributes["Preload"] != null && soundNode.Attributes["Preload"].Value.ToLower() == "true")
					{
						var clip = ResourceManager.instance.GetAsset<AudioClip>(path, true, false);
						audioClips[key] = clip;
						if (clip != null) reversedAudioClips[clip] = key;
					}
					else
					{
						// A null clip marks the entry as not yet loaded, so the play methods load
						// it from this path.
						audioClipPaths[key] = path;
						audioClips[key] = null;
					}
				}
			}
			Debugger.Log("All sounds loaded.");
			// The preloaded count comes from reversedAudioClips, which holds only clips that
			// actually loaded.
			Debugger.Log("Total sounds: " + audioClips.Count + ". Preloaded: " + reversedAudioClips.Count + ".");
			ret = true;
		}
		catch
		{
			return false;
		}
		return ret;
	}

	public void PlayBGM(string sound, float volume = 1f, bool isLoop = true, bool crossFade = false)
	{
		// Cancels any running crossfade and the in-game loop sequence before switching tracks;
		// this also cancels a pending DelayedSaveVolumeSettings.
		StopAllCoroutines();

		Debugger.Log("PlayBGM: " + sound);
		Debugger.Log(UnityEngine.StackTraceUtility.ExtractStackTrace());

		// Unknown keys are ignored, and the current music keeps playing.
		if (audioClips.ContainsKey(sound))
		{
			AudioClip clip = null;
			// A null entry means the clip was never loaded or was unloaded by UnloadRarelyUsedSFX,
			// so it is loaded from its path and the time of use is recorded.
			if (audioClips[sound] == null)
			{
				clip = ResourceManager.instance.GetAsset<AudioClip>(audioClipPaths[sound], true, false);
				audioClips[sound] = clip;
				if (clip != null) reversedAudioClips[clip] = sound;
				audioClipReferences[sound] = Time.unscaledTime;
			}
			else
			{
				clip = audioClips[sound];
				// Only on-demand clips get a timestamp, which keeps preloaded clips out of the
				// unload check.
				if (audioClipPaths.ContainsKey(sound))
				{
					audioClipReferences[sound] = Time.unscaledTime;
				}
			}
			if (crossFade)
			{
				// The outgoing source fades to zero and then pauses. After the swap, the other
				// source starts the new clip and fades from its current volume toward the
				// requested one; both fades take crossFadeTime.
				StartCoroutine(CrossFadeVolume(bgmAudioSource, 0.0f, crossFadeTime));

				SwapBgmAudioSources();

				bgmAudioSource.Stop();
				bgmAudioSource.clip = clip;
				bgmAudioSource.Play();
				bgmAudioSource.loop = isLoop;

				StartCoroutine(CrossFadeVolume(bgmAudioSource, volume, crossFadeTime));
			}
			else
			{
				bgmAudioSource.Stop();
				bgmAudioSource.clip = clip;
				bgmAudioSource.volume = volume;
				bgmAudioSource.Play();
				bgmAudioSource.loop = isLoop;
			}
		}
	}

	public void OnPause(bool ispause)
	{
		if (ispause)
		{
			bgmAudioSource.Pause();
		}
		else
		{
			bgmAudioSource.UnPause();
		}
	}

	public void PlayInGameBGM(float volume, bool crossFade = false)
	{
		StopAllCoroutines();
		StartCoroutine(StartPlayInGameBGM(1, true));
	}

	/// <summary>
	/// Plays the in-game tracks in order. With LOOP_NO = 4, i = 0 gives m_ingame_loop01. Tracks 01
	/// to 03 each play once while the loop polls every half second until the source stops; then 04
	/// starts looping and the coroutine ends.
	/// </summary>
	IEnumerator StartPlayInGameBGM(float volume, bool crossFade = false)
	{
		for (int i = 0; i < LOOP_NO; i++) {
			string loopbgm = string.Format("m_ingame_loop0{0}", i + 1);
          
			if (i < LOOP_NO - 1) { //play once
				PlayBGMNotStop(loopbgm, volume, false, false);
				while (bgmAudioSource.isPlaying) {
					yield return new WaitForSeconds(0.5f);
				}
			} else {
				PlayBGMNotStop(loopbgm, volume, true, false);
			}
            
		}
	}

	/// <summary>
	/// Works like PlayBGM but does not call StopAllCoroutines, so StartPlayInGameBGM can call it
	/// without cancelling itself.
	/// </summary>
	void PlayBGMNotStop(string sound, float volume, bool isLoop = true, bool crossFade = false)
	{		
		Debugger.Log("PlayBGM: " + sound);
		Debugger.Log(UnityEngine.StackTraceUtility.ExtractStackTrace());

		if (audioClips.ContainsKey(sound))
		{
			AudioClip clip = null;
			if (audioClips[sound] == null)
			{
				clip = ResourceManager.instance.GetAsset<AudioClip>(audioClipPaths[sound], true, false);
				audioClips[sound] = clip;
				if (clip != null) reversedAudioClips[clip] = sound;
				audioClipReferences[sound] = Time.unscaledTime;
			}
			else
			{
				clip = audioClips[sound];
				if (audioClipPaths.ContainsKey(sound))
				{
					audioClipReferences[sound] = Time.unscaledTime;
				}
			}
			if (crossFade)
			{
				StartCoroutine(CrossFadeVolume(bgmAudioSource, 0.0f, crossFadeTime));

				SwapBgmAudioSources();

				bgmAudioSource.Stop();
				bgmAudioSource.clip = clip;
				bgmAudioSource.Play();
				bgmAudioSource.loop = isLoop;

				StartCoroutine(CrossFadeVolume(bgmAudioSource, volume, crossFadeTime));
			}
			else
			{
				bgmAudioSource.Stop();
				bgmAudioSource.clip = clip;
				bgmAudioSource.volume = volume;
				bgmAudioSource.Play();
				bgmAudioSource.loop = isLoop;
			}
		}
	}

	/// <summary>
	/// Stops both BGM sources, since after a crossfade either one may hold the playing clip. It
	/// also cancels coroutines, so the in-game sequence cannot start its next track.
	/// </summary>
	public void StopBGM()
	{
		StopAllCoroutines();

		bgmAudioSource.Stop();
		bgmAudioSourceSwap.Stop();
	}
    
	void SwapBgmAudioSources()
	{
		AudioSource tmp = bgmAudioSource;
		bgmAudioSource = bgmAudioSourceSwap;
		bgmAudioSourceSwap = tmp;
	}

	/// <summary>
	/// The getter returns -80 when the mixer has no exposed parameter of that name; the setter also
	/// schedules a save of both volumes.
	/// </summary>
	public float BGMVolume
	{
		get
		{
			float volume;
			if (audioMixer.GetFloat("BGMVolume", out volume))
				return volume;

			return -80;
		}
		set
		{
			audioMixer.SetFloat("BGMVolume", value);
			SaveVolumeSettings();
		}
	}

	public float SFXVolume
	{
		get
		{
			float volume;
			if (audioMixer.GetFloat("SFXVolume", out volume))
				return volume;

			return -80;
		}
		set
		{
			audioMixer.SetFloat("SFXVolume", value);
			SaveVolumeSettings();
		}
	}

	/// <summary>
	/// Restores saved mixer values; a restored BGM value of exactly -80 stops the music.
	/// </summary>
	void LoadVolumeSettings()
	{
		if (PlayerPrefs.HasKey("BGMVolume"))
			audioMixer.SetFloat("BGMVolume", PlayerPrefs.GetFloat("BGMVolume"));

		if (PlayerPrefs.HasKey("SFXVolume"))
			audioMixer.SetFloat("SFXVolume", PlayerPrefs.GetFloat("SFXVolume"));

		if (BGMVolume == -80)
			StopBGM();
	}

	void SaveVolumeSettings()
	{
		StartCoroutine(DelayedSaveVolumeSettings());
	}

	/// <summary>
	/// Waits one frame, then reads both volumes back from the mixer and writes them to PlayerPrefs.
	/// </summary>
	IEnumerator DelayedSaveVolumeSettings()
	{
		yield return null;		// This is to avoid race conditions with properties.
		PlayerPrefs.SetFloat("BGMVolume", BGMVolume);
		PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
	}

	IEnumerator CrossFadeVolume(AudioSource audioSource, float targetVolume, float duration)
	{
		float volumeRate = 1.0f / duration;		//e.g., duration = 2.0f: volumeRate = 0.5f (twice than original)

		// Each frame moves the volume by volumeRate times the unscaled frame time. For example,
		// duration 2 gives 0.5 per second, so going from 1.0 to 0.0 takes 2 seconds. The loop ends
		// once a step no longer changes the volume, which happens when the target is reached.
		while (true)
		{
			float lastFrameVolume = audioSource.volume;

			audioSource.volume = Mathf.MoveTowards(audioSource.volume, targetVolume, volumeRate * Time.unscaledDeltaTime);
			if (Mathf.Approximately(audioSource.volume, lastFrameVolume))
			{
				break;
			}

			yield return null;
		}

		// A faded-out source is paused rather than stopped.
		if (targetVolume == 0.0f)
		{
			audioSource.Pause();
		}

		yield break;
	}

	/// <summary>
	/// Returns the source playing the clip so the caller can pass it to StopSFX, or null for an
	/// unknown key; once the source stops playing, it can be reused for later effects.
	/// </summary>
	public AudioSource PlaySFX(string sound, float volume = 1f, bool isLoop = false)
	{
		if (audioClips.ContainsKey(sound))
		{
			AudioClip clip = null;
			if (audioClips[sound] == null)
			{
				clip = ResourceManager.instance.GetAsset<AudioClip>(audioClipPaths[sound], true, false);
				audioClips[sound] = clip;
				if (clip != null) reversedAudioClips[clip] = sound;
				audioClipReferences[sound] = Time.unscaledTime;
			}
			else
			{
				clip = audioClips[sound];
				if (audioClipPaths.ContainsKey(sound))
				{
					audioClipReferences[sound] = Time.unscaledTime;
				}
			}
			// The output group is set on every call because the pooled source may have just been
			// created.
			var audioSource = GetFirstIdleAudioSource();

			audioSource.outputAudioMixerGroup = sfxGroup;
			audioSource.clip = clip;
			audioSource.volume = volume;
			audioSource.Play();
			audioSource.loop = isLoop;
			return audioSource;
		}
		return null;
	}

	/// <summary>
	/// Stops the source; if it is in the SFX pool, also removes it and destroys the component,
	/// which shrinks the pool.
	/// </summary>
	public void StopSFX(AudioSource audioSource)
	{
		audioSource.Stop();
		if (sfxAudioSources.Contains(audioSource))
		{
			sfxAudioSources.Remove(audioSource);
			Destroy(audioSource);
		}
	}

	/// <summary>
	/// Stops every pooled source but keeps each one for reuse.
	/// </summary>
	public void StopAllSFX()
	{
		foreach(var sfx in sfxAudioSources) {
			sfx.Stop();
		}
	}

	/// <summary>
	/// InvokeRepeating in Start calls this by its name as a string, so renaming it stops the
	/// periodic unload.
	/// </summary>
	public void UnloadRarelyUsedSFX()
	{
		// Works on a copy of the pool plus any BGM source that has a clip, so playing music also
		// counts as use.
		List<AudioSource> allAudioSources = new List<AudioSource>(sfxAudioSources);
		if (bgmAudioSource.clip != null)
		{
			allAudioSources.Add(bgmAudioSource);
		}
		if (bgmAudioSourceSwap.clip != null)
		{
			allAudioSources.Add(bgmAudioSourceSwap);
		}
		// A source still playing an on-demand clip refreshes that clip's timestamp, which keeps it
		// from being unloaded.
		foreach (AudioSource audioSource in allAudioSources)
		{
			if (audioSource.clip == null)
			{
				continue;
			}
			if (reversedAudioClips.ContainsKey(audioSource.clip))
			{
				// Only paths can be unloaded.
				string key = reversedAudioClips[audioSource.clip];
				if (audioClipPaths.ContainsKey(key))
				{
					if (audioSource.isPlaying)
					{
						audioClipReferences[key] = Time.unscaledTime;
					}
				}
			}
		}

		var rarelyUsedAudioClips = new List<string>();
		// For example, a clip last used at 100 s is checked at 111 s; 11 > 10, so it is collected.
		foreach (var kvp in audioClipReferences)
		{
			if (Time.unscaledTime - kvp.Value > UNLOAD_TIME_THRESHOLD)
			{
				if (!rarelyUsedAudioClips.Contains(kvp.Key))
				{
					rarelyUsedAudioClips.Add(kvp.Key);
				}
			}
		}
		foreach (var key in rarelyUsedAudioClips)
		{
			var clip = audioClips[key];
			// Detaches the clip from every source first, so no source keeps referring to unloaded
			// data.
			foreach (var audio in allAudioSources)
			{
				if (audio.clip == clip) {
					audio.clip = null;
				}
			}
			// The entry is set to null rather than removed, so the key stays known and the next
			// play reloads the clip from audioClipPaths.
			audioClips[key] = null;
			if (clip != null && reversedAudioClips.ContainsKey(clip))
			{
				reversedAudioClips.Remove(clip);
			}
			if (key != null && audioClipReferences.ContainsKey(key))
			{
				audioClipReferences.Remove(key);
			}
			if (clip != null)
			{
				clip.UnloadAudioData();
				Resources.UnloadAsset(clip);
				clip = null;
			}
		}
	}
    
	/// <summary>
	/// Reuses the first pooled source that is not playing, skipping destroyed entries. Otherwise it
	/// adds a new AudioSource to this GameObject, so the pool grows to the peak number of
	/// overlapping effects.
	/// </summary>
	AudioSource GetFirstIdleAudioSource()
	{
		foreach (var audioSource in sfxAudioSources)
		{
			if (audioSource == null) {
				continue;
			}
			if (!audioSource.isPlaying)
			{
				return audioSource;
			}
		}
		var newAudioSource = gameObject.AddComponent<AudioSource>();
		sfxAudioSources.Add(newAudioSource);
		return newAudioSource;
	}
	# endregion Public Methods.

	# region Unity Methods.
	/// <summary>
	/// Keeps the first instance across scene loads and destroys the GameObject of any later
	/// duplicate.
	/// </summary>
	void Awake()
	{
		if (sInstance == null || sInstance == this)
		{
			sInstance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start()
	{
		LoadVolumeSettings();
		InvokeRepeating("UnloadRarelyUsedSFX", 1.0f, 5.0f);
	}

	// Update is called once per frame
	void Update()
	{

	}
	# endregion Unity Methods.

}
