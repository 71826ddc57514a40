using UnityEngine;

public class GameMusic : MonoBehaviour
{
		public static GameMusic Instance;
		private float _muteVolume;
		private bool _isMuted;
		public AudioSource GameMusicSource;

		private float _maxMusicVolume = 0.75f;
		
		private string _audioClipsPath = "Music/";

		#region Properties

		public float MusicVolume
		{
				get { return _maxMusicVolume; }
				// Volume is kept within 0..1.
				set { _maxMusicVolume = Mathf.Clamp01(value); }
		}

		#endregion

		#region AudioSource music source methods

		void Awake()
		{
				Instance = this;
		}

		// Use this for initialization
		void Start()
		{
		}

		// Automatically loads and unloads audio clips from the Resources.load method for better memory management
		void UnloadAudioClip()
		{
				Resources.UnloadAsset(GameMusicSource.clip);
		}

		void LoadAudioClip(string name)
		{
				GameMusicSource.clip = Resources.Load<AudioClip>(_audioClipsPath + name);
		}

		// Special void for BGM
		void PlaySource(string name)
		{
				UnloadAudioClip();
				LoadAudioClip(name);
				GameMusicSource.Play();
		}

		#endregion

		// Update is called once per frame
		void Update()
		{
				// Forces the source to the current maximum every frame, so volume changes on the
				// source from anywhere else are overwritten.
				if (GameMusicSource.volume > _maxMusicVolume)
				{
						GameMusicSource.volume = _maxMusicVolume;
				}
				else if (GameMusicSource.volume < _maxMusicVolume)
				{
						GameMusicSource.volume = _maxMusicVolume;
				}

				// The settings value wins each frame, so Mute must write to GameSettings as well
				// or the change would be undone on the next frame.
				MusicVolume = GameSettings.Instance.SettingsData.MusicVolume;
		}

		/// <summary>
		/// Pauses or un-pauses the music playback.
		/// </summary>
		/// <param name="isMusicEnabled">If set to <c>true</c> music is played, otherwise it is paused.</param>
		public void SwitchMusicPlayingState(bool isMusicEnabled)
		{
				if (isMusicEnabled == true && GameMusicSource.isPlaying == false)
				{
						GameMusicSource.Play();
				}
		    if (isMusicEnabled == false && GameMusicSource.isPlaying == true)
		    {
		        GameMusicSource.Stop();
		    }
		}

		/// <summary>
		/// Mutes and un-mutes all music and sound FX in the game.
		/// </summary>
		public void Mute()
		{
				// The volume before muting is kept in _muteVolume so unmuting can restore it.
				if (_isMuted == false)
				{
						// After mute cannot do anything to controls (buttons are disabled). Storing current volume to understand whether it has been muted or not.
						_muteVolume = _maxMusicVolume;
			
						MusicVolume = 0f;
						GameSettings.Instance.SettingsData.MusicVolume = 0f;

						_isMuted = true;            
				}
				else
				{
						// Restores only if the volume is still zero; if the player set a new
						// volume while muted, that value is kept.
						if (MusicVolume <= 0.0f)
						{
								MusicVolume = _muteVolume;
								GameSettings.Instance.SettingsData.MusicVolume = _muteVolume;
						}		        
		        
						_isMuted = false;
				}
		}

}
