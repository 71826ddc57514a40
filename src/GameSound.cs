/*
 * Plays named sound effects and keeps looping ambient tracks in step with the game state. The
 * AudioSource on every child GameObject is gathered into SoundsAudioSources, and a sound is found
 * by matching that GameObject's name against a key built in PlaySound. Each frame Update copies
 * the sound volume from GameSettings onto all gathered sources when it changes, and starts or
 * stops the battle and game-over ambients. Mute switches between zero volume and the stored volume
 * by writing the same settings value, so Update applies the change on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSound : MonoBehaviour
{


	#region Sounds classification enum

	/// <summary>
	/// Member names double as source keys: the default case of PlaySound uses the name itself, so a
	/// child GameObject must be named, for example, Battle_Begin to be heard.
	/// </summary>
	public enum SoundType
	{
	   
        Ability_Mine,
        Ability_Wire,
        Ability_Artillery,
        Ability_SlowDown,
        Ability_MassDeath,
        Ability_Recharging,

        Battle_Begin,
        Battle_Win,
        Battle_Loose,

        Building_Build,
        Building_Damage,
        Building_Dead,
        Building_Repair,
        Building_Shoot,

        Enemy_BazookamanShoot,
        Enemy_MachineGunnerShoot,
        Enemy_MarineShoot,
        Enemy_Death,
        Enemy_Explosion,
        Enemy_FunAnim,
        Enemy_Tap,

        GameOver_CountScores,
        GameOver_ShowStar
	   
	}

	#endregion

	#region Sound Manager class variable definitions

	// Instance of the sound manager
	public static GameSound Instance;
	/// <summary>
	/// Sound volume applied on the previous frame. It starts at zero, so the first frame with a
	/// non-zero setting pushes that volume to every source.
	/// </summary>
	private float _prevVolume;
	private float _muteVolume;
	private float _maxSoundVolume;
	private bool _isMuted;

    private tk2dUISoundItem[] _uiSounds;
	// List of audio sources associated with each sound (including prefabs)
	public List<AudioSource> SoundsAudioSources = new List<AudioSource>();
	#endregion

	#region Sound initialization methods

	// Use this for initialization
	void Awake()
	{
		Instance = this;
		for (int i = 0; i < Instance.transform.childCount; i++)
	    {
	        var source = Instance.transform.GetChild(i).GetComponent<AudioSource>();
            SoundsAudioSources.Add(source);
	    }

        // Collected once here, so UI sound items created later are not touched by Mute.
        _uiSounds = FindObjectsOfType<tk2dUISoundItem>();
	}

	void Start()
	{
		// Adding the audio sources from the child laying in the prefab that Awake has not added
		for (int i = 0; i < transform.childCount; i++)
		{
			var source = transform.GetChild(i).GetComponent<AudioSource>();
			// Contains skips sources that Awake already added, so each child appears once.
			if (!SoundsAudioSources.Contains(source))
				SoundsAudioSources.Add(source);
		}
	}

	#endregion

	#region Play Methods

	public void PlaySound(SoundType soundType, int soundIndex = -1)
	{
        int index = 0; // temporary storage var for index operations
        string key = string.Empty; // temporary storage var for audio source operations

		// depending on the type of sound, we either set the pitch or select a source randomly
		switch (soundType)
		{

            case SoundType.Enemy_Tap:
                // Random.Range with int arguments excludes the upper bound, so this picks one of
                // Enemy_Tap0 to Enemy_Tap4.
                index = Random.Range(0, 5);
                key = "Enemy_Tap" + index;
                break;

            case SoundType.Enemy_Death:
                index = Random.Range(0, 5);
                key = "Enemy_Death" + index;
                break;

		    case SoundType.Enemy_FunAnim:
		        // Accepted indices are 0 to 7. The default -1, or anything above 7, logs an error
		        // and leaves key at its initial value.
		        if (soundIndex == -1 || soundIndex > 7)
		        {
		            Debug.LogError("Wrong fun anim index passed.");                    
		        }
		        else
		        {
		            index = soundIndex;
                    key = "Enemy_FunAnim" + index;
		        }
		        break;

			default:
                key = soundType.ToString();
				break;
		}

		PlaySource(key, true);
	}

	/// <summary>
	/// Plays every source whose GameObject name equals name. With once set, PlayOneShot lets
	/// repeated calls overlap instead of restarting the clip.
	/// </summary>
	void PlaySource(string name, bool once)
	{
		for (int i = 0; i < SoundsAudioSources.Count; i++)
		{
			if (name == SoundsAudioSources[i].name)
			{
				if (once)
				{
                    SoundsAudioSources[i].PlayOneShot(SoundsAudioSources[i].clip);
				}
				else
				{
					SoundsAudioSources[i].Play();
				}

			}
		}
	}

	#endregion

	void Update()
	{
		// Read from settings every frame, which is how Mute's writes to SoundVolume reach the
		// sources.
		_maxSoundVolume = GameSettings.Instance.SettingsData.SoundVolume;
		// This if-statements make the background music sounds' max volume to be changed when user changes it in the options. 
		if (_prevVolume > _maxSoundVolume)
		{
						ChangeSoundsVolume(_maxSoundVolume);
				}
				else if (_prevVolume < _maxSoundVolume)
				{
						ChangeSoundsVolume(_maxSoundVolume);
				}

		_prevVolume = _maxSoundVolume;
 
        // Battle_Ambient is started only if it is not already playing, so it keeps running across
        // Battle, Pause and Tutorial, and it is stopped in any other state.
        if (GameManager.Instance.State == GameManager.GameState.Battle
            || GameManager.Instance.State == GameManager.GameState.Pause
            || GameManager.Instance.State == GameManager.GameState.Tutorial)
        {
            for (int i = 0; i < SoundsAudioSources.Count; i++)
            {
                if ("Battle_Ambient" == SoundsAudioSources[i].name)
                {
                    if (!SoundsAudioSources[i].isPlaying)
                    {
                        SoundsAudioSources[i].Play();
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < SoundsAudioSources.Count; i++)
            {
                if ("Battle_Ambient" == SoundsAudioSources[i].name)
                {
                    if (SoundsAudioSources[i].isPlaying)
                    {
                        SoundsAudioSources[i].Stop();
                    }
                }
            }
        }

        // The score-counting ambient follows the same pattern and runs only while the state is
        // GameOver.
        if (GameManager.Instance.State == GameManager.GameState.GameOver)
        {
            for (int i = 0; i < Instance.SoundsAudioSources.Count; i++)
            {
                if ("GameOver_CountScores_Ambient" == Instance.SoundsAudioSources[i].name)
                {
                    if (!SoundsAudioSources[i].isPlaying)
                    {
                        SoundsAudioSources[i].Play();
                    }
                }
            }


        }
        else
        {
            for (int i = 0; i < SoundsAudioSources.Count; i++)
            {
                if ("GameOver_CountScores_Ambient" == Instance.SoundsAudioSources[i].name)
                {
                    if (SoundsAudioSources[i].isPlaying)
                    {
                        SoundsAudioSources[i].Stop();
                    }
                }
            }
        }



	}

	void ChangeSoundsVolume(float param)
	{
		for (int i = 0; i < SoundsAudioSources.Count; i++)
		{
			SoundsAudioSources[i].volume = param;
		}
	}

    public void Mute()
        {
            // This runs before _isMuted flips, so muting disables the UI sound items and unmuting
            // enables them again.
            for (int i = 0; i < _uiSounds.Length; i++)
            {
                _uiSounds[i].enabled = _isMuted;
            }

            if (_isMuted)
            {
                _isMuted = false;
                // The stored volume is restored only while the volume is still zero, so a volume
                // set during the mute is kept.
                if (_maxSoundVolume == 0.0f)
                {
                    _maxSoundVolume = _muteVolume;
                    GameSettings.Instance.SettingsData.SoundVolume = _muteVolume;
                }
            }
            else
            {
                _isMuted = true;
                _muteVolume = _maxSoundVolume;
                _maxSoundVolume = 0.0f;
                GameSettings.Instance.SettingsData.SoundVolume = 0.0f;            
            }
        }
	
}
