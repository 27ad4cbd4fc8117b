/*
 * Plays named or direct audio clips through one pooled AudioSource object per clip. Two static
 * maps, one keyed by clip and one by clip name, find existing players. Each player adds itself to
 * these maps in Awake and removes itself in OnDestroy. Global volume and mute settings are stored
 * in preferences and pushed to every registered source. Tap, StopAllSounds and DestroyAllSounds
 * act on these players by clip name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
public class VSoundOld : MonoBehaviour
{
	private const string RESOURCES_SOUND_PATH = "sound";
	private static Dictionary<AudioClip, VSoundOld> clips = new Dictionary<AudioClip, VSoundOld>();
	private static Dictionary<string, VSoundOld> clipsName = new Dictionary<string, VSoundOld>();
	private static List<VAudioSource> audioL = new List<VAudioSource>();

	private const string PREFS_NAME_VOLUME = "soundvolume";
	private const string TAP_CLIP_NAME = "click";

	private AudioSource source;

	public class VAudioSource {
		public string clipName;
		public AudioClip clip;
		public VSound vs;
	}

	public static void Tap() 
	{
		Play(TAP_CLIP_NAME);   
	}

	/// <summary>
	/// The getter reads the inverse of the stored sound-enabled flag. The setter mutes every
	/// registered source and then saves the flag.
	/// </summary>
	public static bool mute {
		get {
			return !Preferences.soundEnabled.Value;
		}
		set {
			foreach (var item in clips) {
				item.Value.source.mute = value;
			}
			Preferences.soundEnabled.Value = !value;
		}
	}
	/// <summary>
	/// Defaults to 1 when nothing is saved. Setting it updates every registered source and saves
	/// the value.
	/// </summary>
	public static float volume {
		get {
			return PlayerPrefs.GetFloat(PREFS_NAME_VOLUME, 1f);
		}
		set {
			foreach (var item in clips) {
				item.Value.source.volume = value;
			}
			PlayerPrefs.SetFloat (PREFS_NAME_VOLUME, value);
		}
	}

	//===============
	public static void Play(string clipName, bool isLoop = false) 
	{
		// An idle player with this name is reused. A busy one falls through to New, which returns
		// the same player for an already-registered clip, so the clip restarts from the beginning.
		if (clipsName.Any (x => x.Key == clipName && !x.Value.isPlaying()) ) {
			clipsName[clipName].play();
		}
		else {
			VSoundOld vs = New (clipName);
			// The OR keeps looping on once any call has asked for it.
			vs.source.loop |= isLoop;
			vs.play ();
		}
	}

	public static void Play(AudioClip clip) {
		if (clips.ContainsKey(clip)) {
			clips [clip].play ();
		} 
		else {
			VSoundOld vs = New (clip);
			vs.play ();
		}
	}

	/// <summary>
	/// Unlike Play, this reuses an existing player even when it is playing, and sets loop only on a
	/// new one.
	/// </summary>
	public static void PlayLoop(string clipName) {
		if (clipsName.ContainsKey (clipName)) {
			clipsName[clipName].play();
		}
		else {
			VSoundOld vs = New (clipName);
			vs.source.loop = true;
			vs.play ();
		}
	}

	public static bool IsPlaying(string clipName) 
	{
		return clipsName.ContainsKey (clipName) && clipsName[clipName].isPlaying();
	}

	public static void Stop(string clipName) {
		if (clipsName.ContainsKey (clipName)) {
			clipsName [clipName].stop ();
		}
	}

	public static void Stop(AudioClip clip) {
		if (clips.ContainsKey (clip)) {
			clips [clip].stop ();
		}
	}

	public static void Pause(string clipName) {
		if (clipsName.ContainsKey (clipName)) {
			clipsName [clipName].pause ();
		}
	}

	public static void Pause(AudioClip clip) {
		if (clips.ContainsKey (clip)) {
			clips [clip].pause ();
		}
	}

	private static VSoundOld New(string clipName) {
		// Loads a clip from Resources under the sound folder, e.g. "sound/click" for Tap.
		AudioClip clip = Resources.Load<AudioClip >(RESOURCES_SOUND_PATH + "/" + clipName);
		return New (clip);
	}

	private static VSoundOld New(AudioClip clip) {
		if (clips.ContainsKey (clip)) { 
			return clips[clip];
		}
		// Adding VSoundOld last triggers its Awake after the AudioSource and clip exist, and Awake
		// registers it in both maps.
		GameObject go = new GameObject ();
		go.AddComponent<AudioSource> ().clip = clip;
		go.GetComponent<AudioSource> ().playOnAwake = false;
		go.name = clip.name;
		return go.AddComponent<VSoundOld> ();
	}

	void Awake()
	{
		source = GetComponent<AudioSource> ();
		clips.Add (source.clip, GetComponent<VSoundOld> ());
		source.volume = volume;
		source.mute = mute;
		// Only the first player registered under a name goes into the name map.
		if (!clipsName.ContainsKey (source.clip.name)) {
			clipsName.Add (source.clip.name, this);
		}
	}

	void OnDestroy() 
	{
		clips.Remove (source.clip);
		clipsName.Remove (source.clip.name);
	}

	void play() 
	{
		source.Play();
	}

	void stop() 
	{
		source.Stop();
	}

	void pause() 
	{
		source.Pause ();
	}

	bool isPlaying() 
	{
		return source.isPlaying;
	}

	public static void StopAllSounds() {
		foreach (var item in clips) {
			// Each player's GameObject is named after its clip, so the click and "music" players
			// are spared.
			if (item.Value.name != TAP_CLIP_NAME && item.Value.name != "music" ) {
				item.Value.stop ();
			}
		}
	}

	public static void DestroyAllSounds() {
		VSoundOld[] v = GameObject.FindObjectsOfType<VSoundOld> ();
		for (int i = 0; i < v.Length; i++) {
			if (v [i].name != TAP_CLIP_NAME && v [i].name != "music") {
				Destroy (v [i].gameObject);
			}
		}
	}
}
