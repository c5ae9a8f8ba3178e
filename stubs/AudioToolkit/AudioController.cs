// Stand-in for Audio Toolkit (ClockStone): AudioController.
using System.Collections.Generic;
using UnityEngine;

// No sound is heard: what is asked to play is kept in Played, in order, so it can be read back
public class AudioController : MonoBehaviour
{
	static AudioController m_instance;

	public static readonly List<string> Played = new List<string>();
	public static string CurrentMusic;

	public static AudioController Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType<AudioController>();
			}
			if (m_instance == null)
			{
				m_instance = new GameObject("AudioController").AddComponent<AudioController>();
			}
			return m_instance;
		}
	}

	void Awake()
	{
		if (m_instance == null) m_instance = this;
	}

	public static void Play(string audioID)
	{
		Played.Add(audioID);
	}

	public static void PlayMusic(string audioID)
	{
		CurrentMusic = audioID;
		Played.Add(audioID);
	}

	public void PlayClip(AudioClip clip)
	{
		if (clip != null) Played.Add(clip.name);
	}

	public void PlayItem(AudioItem item)
	{
		if (item != null) Played.Add(item.Name);
	}
}
