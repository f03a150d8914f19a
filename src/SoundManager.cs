using UnityEngine;

namespace GameCache {

/// <summary>
/// Scene singleton that plays the game's sounds and music through AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour {

	[System.Serializable]
	public class Sound {
		public AudioClip clip;
	}

	public static SoundManager Instance = null;

#region Exposed
	public Sound countdown;
	public Sound jump;
	public Sound dig;
	public Sound hit;
	public Sound bgMusic;

	[SerializeField] private bool _muted;
#endregion

	private AudioSource _effects;
	private AudioSource _music;

	void Awake() {
		// Enforce singleton
		if(Instance == null) {
			Instance = this;
			DontDestroyOnLoad(this);
		} else {
			DestroyImmediate(this);
			return;
		}

		_effects = gameObject.AddComponent<AudioSource>();
		_music = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// A one-shot plays over whatever the effects source is playing; otherwise it replaces it.
	/// </summary>
	public void PlaySound(Sound sound, bool oneShot, float volume) {
		if(oneShot) {
			_effects.PlayOneShot(sound.clip, volume);
		} else {
			_effects.clip = sound.clip;
			_effects.volume = volume;
			_effects.Play();
		}
	}

	public void PlayMusic(Sound sound, bool loop) {
		_music.clip = sound.clip;
		_music.loop = loop;
		_music.Play();
	}

	public void PauseMusic() {
		_music.Pause();
	}

	public void Stop() {
		_music.Stop();
	}

	public bool IsMuted() {
		return _muted;
	}
}
}
