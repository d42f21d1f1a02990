using UnityEngine;
using System.Collections;

/// <summary>
/// The scene's sound player. voicePlayer speaks for the character, sfxPlayer plays a single effect,
/// and the two looping players hold running sounds such as water. Callers test an effect player's
/// clip to know what it is playing, so stopping one also clears its clip. A delay really delays the
/// sound.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public static AudioPlayer instance;

	public AudioSource voicePlayer;
	public AudioSource sfxPlayer;
	public AudioSource sfxLoopingPlayer;
	public AudioSource sfxLoopingPlayer2;

	void Awake()
	{
		instance = this;
		// Players not set in the scene are made on this object.
		if (voicePlayer == null) voicePlayer = gameObject.AddComponent<AudioSource>();
		if (sfxPlayer == null) sfxPlayer = gameObject.AddComponent<AudioSource>();
		if (sfxLoopingPlayer == null) sfxLoopingPlayer = gameObject.AddComponent<AudioSource>();
		if (sfxLoopingPlayer2 == null) sfxLoopingPlayer2 = gameObject.AddComponent<AudioSource>();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void PlayOneShot(AudioClip clip, float delay = 0f, float volume = 1f)
	{
		if (delay > 0f)
			StartCoroutine(PlayOneShotAfter(sfxPlayer, clip, delay, volume));
		else
			sfxPlayer.PlayOneShot(clip, volume);
	}

	/// <summary>A one-shot on the second looping player, so it does not cut the first one's sounds.</summary>
	public void PlayOneShot2(AudioClip clip, float delay = 0f, float volume = 1f)
	{
		if (delay > 0f)
			StartCoroutine(PlayOneShotAfter(sfxLoopingPlayer2, clip, delay, volume));
		else
			sfxLoopingPlayer2.PlayOneShot(clip, volume);
	}

	IEnumerator PlayOneShotAfter(AudioSource source, AudioClip clip, float delay, float volume)
	{
		yield return new WaitForSeconds(delay);
		source.PlayOneShot(clip, volume);
	}

	/// <summary>Cuts whatever the character is saying and says clip after delay.</summary>
	public void PlayForcedVoiceOneShot(AudioClip clip, float delay = 0f)
	{
		voicePlayer.Stop();
		voicePlayer.clip = clip;
		voicePlayer.loop = false;
		voicePlayer.PlayDelayed(delay);
	}

	public bool IsPlayingVoise()
	{
		return voicePlayer.isPlaying;
	}

	public void StopPlayingVoice()
	{
		voicePlayer.Stop();
	}

	public void PlaySfx(AudioClip clip)
	{
		sfxPlayer.clip = clip;
		sfxPlayer.Play();
	}

	public void StopPlayingSfx()
	{
		Stop(sfxPlayer);
	}

	public void PlaySfxLoop(AudioClip clip, float delay = 0f)
	{
		PlayLoop(sfxLoopingPlayer, clip, delay);
	}

	public void StopPlayingSfxLoop()
	{
		Stop(sfxLoopingPlayer);
	}

	public void PlaySfxLoop2(AudioClip clip, float delay = 0f)
	{
		PlayLoop(sfxLoopingPlayer2, clip, delay);
	}

	public void StopPlayingSfxLoop2()
	{
		Stop(sfxLoopingPlayer2);
	}

	public void StopAllSounds()
	{
		StopAllCoroutines();
		Stop(voicePlayer);
		Stop(sfxPlayer);
		Stop(sfxLoopingPlayer);
		Stop(sfxLoopingPlayer2);
	}

	void PlayLoop(AudioSource source, AudioClip clip, float delay)
	{
		source.clip = clip;
		source.loop = true;
		source.PlayDelayed(delay);
	}

	void Stop(AudioSource source)
	{
		source.Stop();
		source.loop = false;
		source.clip = null;
	}
}
