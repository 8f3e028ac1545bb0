/*
 * Plays music and effects through static calls that go to the most recently awakened instance and
 * its one AudioSource. Music loops and can fade out in Update, and effects play as one-shots over
 * it. Each call does nothing when no instance exists or when the profile's matching option is off.
 */
using UnityEngine;

/// <summary>
/// The game scene's music and sound effects, played through the static calls. The sound object
/// in the scene carries this script, its AudioSource and the clips; the profile's options switch
/// music and effects off.
/// </summary>
public class MainGameSound : MonoBehaviour
{
	public enum ItemSound { coin, item, heal, obstacle, magnet }
	/// <summary>
	/// Each enum value indexes its clip array by ordinal, so itemSounds and comboSounds must be
	/// filled in enum order: magnet plays itemSounds[4].
	/// </summary>
	public enum ComboSound { combo, good, great, awesome, breake }

	public AudioClip[] bgm;
	public AudioClip[] itemSounds;
	public AudioClip[] comboSounds;
	public AudioClip jelly;
	public AudioClip jump;
	public AudioClip landing;
	public AudioClip gameOver;
	public AudioClip rainbow;

	static MainGameSound _instance;
	bool isFadeout;

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (isFadeout)
		{
			// Volume falls by one per second, so from the full 1 that PlayBGM sets, the music
			// stops after about a second.
			audio.volume -= Time.deltaTime;
			if (audio.volume <= 0f)
			{
				audio.Stop();
				isFadeout = false;
			}
		}
	}

	public static void PlayBGM(int index)
	{
		if (!_instance || !UserProfile.Instance().confBGM)
			return;

		// Starting music cancels a fade that is still running.
		_instance.isFadeout = false;
		_instance.audio.clip = _instance.bgm[index];
		_instance.audio.loop = true;
		_instance.audio.volume = 1f;
		_instance.audio.Play();
	}

	public static void SetFadeoutBGM()
	{
		if (_instance)
			_instance.isFadeout = true;
	}

	static void PlaySound(AudioClip clip)
	{
		if (!_instance || !UserProfile.Instance().confSF)
			return;

		_instance.audio.PlayOneShot(clip);
	}

	public static void PlaySoundItem(ItemSound sound) { if (_instance) PlaySound(_instance.itemSounds[(int)sound]); }
	public static void PlaySoundCombo(ComboSound sound) { if (_instance) PlaySound(_instance.comboSounds[(int)sound]); }
	public static void PlaySoundJelly() { if (_instance) PlaySound(_instance.jelly); }
	public static void PlaySoundJump() { if (_instance) PlaySound(_instance.jump); }
	public static void PlaySoundLanding() { if (_instance) PlaySound(_instance.landing); }
	public static void PlayGameOver() { if (_instance) PlaySound(_instance.gameOver); }
	public static void PlayRainbow() { if (_instance) PlaySound(_instance.rainbow); }
}
