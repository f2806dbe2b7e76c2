/*
 * A lazily created singleton component that can replace clips in AudioController items with sound
 * files from disk. The instance getter makes its GameObject, Awake loads the BGM clip from
 * Resources, and Init adds an AudioSource and switches the scan folder to Assets/ inside the
 * editor, then calls ReloadSounds, which lists that folder. For each ogg or wav file it starts a coroutine that
 * loads the file, derives an item name and sub-index from the file name, and assigns the clip.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalneRen
{
	public class SoundPlayer : MonoBehaviour
	{
		public SoundPlayer()
		{
		}

		private static SoundPlayer _instance;
		private FileInfo[] files;
		private string soundFolderPath = "./";
		private string[] fileTypes = new string[] { "ogg" , "wav"};
		public GameObject _soundPlayerGameObject;
		private AudioSource _soundSource;
		private AudioClip clip;

		private void Awake()
		{
			clip = Resources.Load<AudioClip>("music/BGM");
 		}

		public GameObject soundPlayerGameObject
		{
			get { return _soundPlayerGameObject; }
			set { _soundPlayerGameObject = value; }
		}

		/// <summary>
		/// Init relies on soundPlayerGameObject, which in this code only this getter sets. Get the
		/// component through here before calling Init.
		/// </summary>
		public static SoundPlayer instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject gameObject = new GameObject("SoundPlayer");
					_instance = gameObject.AddComponent<SoundPlayer>();
					_instance.soundPlayerGameObject = gameObject;
				}

				return _instance;
			}
		}

		public void Init()
		{
			_soundSource = _soundPlayerGameObject.AddComponent<AudioSource>();

			if(Application.isEditor)
            {
				soundFolderPath = "Assets/";
            }

			ReloadSounds();
		}

        void ReloadSounds()
		{
			DirectoryInfo dir = new DirectoryInfo(soundFolderPath);
			files = dir.GetFiles();
			foreach (FileInfo item in files)
			{
				if (ValidFileType(item.FullName))
				{
					Debug.Log("Start loading " + item.FullName);
					StartCoroutine(loadFile(item.FullName));
				}
			}
		}

		/// <summary>
		/// Matches anywhere in the full path, not just the extension. A path containing .meta is
		/// rejected before any type is checked, so Hit.wav passes and Hit.wav.meta does not.
		/// </summary>
		private bool ValidFileType(string filename)
		{
			foreach (string item in fileTypes)
			{
				if (filename.IndexOf(".meta") > -1)
				{
					return false;
				}

				if (filename.IndexOf(item) > -1)
				{
					return true;
				}
			}
			return false;
		}


		bool IsInt(string str)
		{
			int number;
			return int.TryParse(str, out number);
		}

		private IEnumerator loadFile(string path)
		{
			WWW www = new WWW("file://" + path);
			AudioClip clip = www.GetAudioClip(false);
			// Yields the WWW until the non-3D clip reports it is ready to play or the request fails.
			while (clip.isReadyToPlay == false && www.error == null)
			{
				yield return www;
			}
			string error = www.error;
			www.Dispose();
			if (error != null)
			{
				yield break;
			}

			// Strips backslash folders, then the extension, then slash folders, so
			// Sounds\Gun/Gun_Shot_2.wav becomes Gun_Shot_2.
			string[] parts = path.Split('\\');
			clip.name = parts[parts.Length - 1];
			parts = clip.name.Split('.');
			clip.name = parts[parts.Length - 2];
			parts = clip.name.Split('/');
			clip.name = parts[parts.Length - 1];

			// With three or more underscore parts, the two before the last form the name and a
			// numeric last part gives the index: Gun_Shot_2 gives Gun_Shot and 2, and A_B_C gives
			// A_B and 0. With two parts, Shot_2 gives Shot and 2, while Gun_Shot stays whole with
			// index 0. A name with no underscore is used as is.
			parts = clip.name.Split('_');
			int number = 0;
			string name;
			if (parts.Length > 2)
            {
				if (IsInt(parts[parts.Length - 1]))
				{
					number = System.Convert.ToInt32(parts[parts.Length - 1]);
				}
				name = parts[parts.Length - 3] + "_" + parts[parts.Length - 2];
				Debug.Log("Replacing audio item: " + name + "_" + number);
			}
            else if(parts.Length > 1)
            {
				if (IsInt(parts[parts.Length - 1]))
				{
					number = System.Convert.ToInt32(parts[parts.Length - 1]);
					name = parts[parts.Length - 2];
					Debug.Log("Replacing audio item: " + name + "_" + number);
				}
				else
                {
					name = parts[parts.Length - 2] + "_" + parts[parts.Length - 1];
					Debug.Log("Replacing audio item: " + name);
				}

			}
			else
            {
				number = 0;
				name = parts[parts.Length - 1];
				Debug.Log("Replacing audio item: " + name);
			}

			// An exact name match takes the clip at the parsed sub-index and stops there, even
			// when that index is out of range. Only when no such item exists is name_number tried,
			// and then its first sub-item is replaced.
			AudioItem item = AudioController.GetAudioItem(name);
			if (item!=null)
            {
				if(number < item.subItems.Length)
                {
					item.subItems[number].Clip = clip;
					Debug.Log("Replacement succesful!");
				}
                else
                {
					Debug.Log("Can't find sub item: " + number);
				}
				yield break;
			}
			item = AudioController.GetAudioItem(name + "_" + number);
			if (item != null)
			{
				item.subItems[0].Clip = clip;
				Debug.Log("Replacement succesful!");
			}
			else
            {
				Debug.Log("Can't find audio item: " + name);
			}
		}

		public void SetVolume(string categoryId, float volume)
		{
			AudioController.SetCategoryVolume(categoryId, volume);
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		// music

		public void PlayMusic(string soundId, float delay = 0)
		{

		}
		
		public void PauseMusic()
		{
		}

		public void ResumeMusic()
		{
		}
		
		public void StopMusic()
		{
			
		}

		public void PlaySound(string soundId)
		{
			AudioController.Play(soundId);
		}

		public void StopSound(string soundId)
		{
			
		}

		public void PlaySound(string soundId, float pitch, float volume = 1)
		{
			AudioController.Play(soundId, volume, 0, pitch);
		}
		
		public void PlaySoundDelayed(string soundId, float delay)
		{
			AudioController.Play(soundId, 1, delay);
		}

		public void PlaySoundDelayed(string soundId, float delay, float pitch)
		{

		}

		public void SetSoundVolume(float volume)
		{

		}

		public void SetMusicVolume(float volume)
		{

		}
	}
}
