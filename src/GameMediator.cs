/*
 * Static access point for sound effects and music, backed by the GameObject holding this
 * component. Start stores that object and keeps it across scenes; the play methods use it, so they
 * need Start to have run. Clips are loaded under 'Se/' or 'Music/' and fetched by name; each music
 * name gets its own AudioSource, kept in a static table until stopped.
 */
using System.Collections;
using System.Collections.Generic;
using Torrivik.Game.Unity;
using UnityEngine;

namespace Torrivik.Game
{
	public class GameMediator : MonoBehaviour
	{
		private static GameObject go;

		public GameMediator()
		{

		}



		/// <summary>
		/// Keyed by the exact name passed to PlayMusic, including any 'A:' prefix.
		/// </summary>
		private static IDictionary<string, AudioSource> audioSources = new Dictionary<string, AudioSource> ();

		// Use this for initialization
		void Start ()
		{
			go = gameObject;
			DontDestroyOnLoad (this);
		}

	
		public static void LoadSound(string resourceName, string alternativeName = null)
		{
			UnityResourceManager<AudioClip>.Load ("Se/" + resourceName, alternativeName);
		}
	
		public static void PlaySound(string resourceName)
		{
			AudioClip clip;
			// A leading 'A:' is stripped before the clip lookup.
			if (resourceName.StartsWith("A:")) {
				clip = UnityResourceManager<AudioClip>.Get(resourceName.Substring(2));
			} else {
				clip = UnityResourceManager<AudioClip>.Get(resourceName);
			}
			go.audio.PlayOneShot(clip);
		}
	
		public static void LoadMusic(string resourceName, string alternativeName = null)
		{
			UnityResourceManager<AudioClip>.Load ("Music/" + resourceName, alternativeName);
		}

		public static void PlayMusic(string resourceName, float volume = 1.0f, PlayMusicOptions options = PlayMusicOptions.None)
		{
			AudioClip clip;
			if (resourceName.StartsWith("A:")) {
				clip = UnityResourceManager<AudioClip>.Get(resourceName.Substring(2));
			} else {
				clip = UnityResourceManager<AudioClip>.Get(resourceName);
			}

			AudioSource audioSource;
			if (audioSources.ContainsKey(resourceName)) {
				audioSource = audioSources[resourceName];
			} else {
				// Volume is set only when the source is created; SetMusicVolume changes it later.
				audioSource = go.AddComponent<AudioSource>();
				audioSources.Add(resourceName, audioSource);
				audioSource.volume = volume;
			} 


			audioSource.clip = clip;
			audioSource.loop = (options & PlayMusicOptions.Loop) != 0;
			// Without the Restart flag, a source already playing keeps playing instead of starting
			// over.
			if (audioSource.isPlaying && ((options & PlayMusicOptions.Restart) == 0)) {
				return;
			}
			audioSource.Play ();
		}

		public static void StopMusic(string resourceName)
		{
			if (audioSources.ContainsKey(resourceName)) {
				AudioSource source = audioSources[resourceName];
				source.Stop();
				// Destroy removes the AudioSource component, not the GameObject.
				GameObject.Destroy(source);
			}
			audioSources.Remove (resourceName);
		}

	

		public static void StopAllMusic()
		{
			foreach (var source in audioSources.Values) {
				source.Stop();
				GameObject.Destroy(source);
			}
			audioSources.Clear();
		}

		public static void SetMusicVolume(string resourceName, float volume)
		{
			if (audioSources.ContainsKey(resourceName)) {
				AudioSource source = audioSources[resourceName];
				source.volume = volume;
			}
		}

		public static bool Save()
		{
			GameData.SaveSaveData ();
		    return true;
		}
	
		public static bool Load()
		{
			return true;
		}

	}
}
