/*
 * Plays sound effects through a pool of audio sources and music through one source. It also stores
 * and applies the volumes for each. Callers can stop all effects and wait in a coroutine until
 * none is playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public AudioSource[] m_efxSources;
	public AudioSource m_musicSource;
	private float m_efxVolume = 1f;
	private float m_musicVolume = 1f;

	public void SetEfxVolume(float efxVolume) {
		m_efxVolume = efxVolume;

		// Volume is written to every effect source now; the stored value is only returned by
		// GetEfxVolume.
		foreach (AudioSource efxSource in m_efxSources) {
			efxSource.volume = m_efxVolume;
		}
	}

	public float GetEfxVolume() {
		return (m_efxVolume);
	}

	public void SetMusicVolume(float musicVolume) {
		m_musicVolume = musicVolume;
		m_musicSource.volume = m_musicVolume;
	}

	public float GetMusicVolume() {
		return (m_musicVolume);
	}

	/// <summary>
	/// Uses the first idle source. If every source is busy, it reuses the one furthest into its
	/// clip: with sources at 0.3 s and 1.2 s, the 1.2 s one is cut off and restarted with the new
	/// clip.
	/// </summary>
	public void PlayEfxClip(AudioClip clip) {
		AudioSource freeSource = null;
		float timePlaying = -1;
		foreach (AudioSource efxSource in m_efxSources) {
			if (!efxSource.isPlaying) {
				freeSource = efxSource;
				timePlaying = 0f;
				break;
			} 
			else if (efxSource.time > timePlaying) {
				freeSource = efxSource;
				timePlaying = efxSource.time;
			}
		}
		freeSource.Stop ();
		freeSource.clip = clip;
		freeSource.Play ();
	}

	public void StopEfx() {
		foreach (AudioSource efxSource in m_efxSources) {
			efxSource.Stop ();
		}
	}

	/// <summary>
	/// Polls every 0.1 s, so the caller resumes up to 0.1 s after the last effect ends.
	/// </summary>
	public IEnumerator WaitFinishEfx() {
		while (IsAnyPlaying (m_efxSources)) {
			yield return new WaitForSeconds (0.100f);
		}
	}

	public bool IsAnyPlaying(AudioSource[] sources) {
		foreach (AudioSource efxSource in sources) {
			if (efxSource.isPlaying) {
				return (true);
			}
		}
		return (false);
	}

	public void PlayMusicClip(AudioClip clip, bool loop) {
		// Stopping first lets a new clip or loop setting replace whatever was playing.
		m_musicSource.Stop ();
		m_musicSource.clip = clip;
		m_musicSource.loop = loop;
		m_musicSource.Play ();
	}

	public void StopMusic() {
		m_musicSource.Stop ();
	}
}
