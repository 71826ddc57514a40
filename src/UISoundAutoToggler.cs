/*
 * Keeps the menu and pause copies of the sound toggle, and of the music toggle, showing the same
 * state. Each toggle's handler copies its new on state to its counterpart, so a change made on
 * either screen shows on the other. Handlers are attached in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;

public class UISoundAutoToggler : MonoBehaviour
{
	public tk2dUIToggleControl SoundButtonPause;
	public tk2dUIToggleControl SoundButtonMenu;
	public tk2dUIToggleControl MusicButtonPause;
	public tk2dUIToggleControl MusicButtonMenu;


	void Start()
	{
		SoundButtonMenu.OnToggle += OnSoundButtonMenuToggleHandler;
		SoundButtonPause.OnToggle += OnSoundButtonPauseToggleHandler;
		MusicButtonMenu.OnToggle += OnMusicButtonMenuToggleHandler;
		MusicButtonPause.OnToggle += OnMusicButtonPauseToggleHandler;
	}
	void OnDestroy()
	{
		SoundButtonMenu.OnToggle -= OnSoundButtonMenuToggleHandler;
		SoundButtonPause.OnToggle -= OnSoundButtonPauseToggleHandler;
		MusicButtonMenu.OnToggle -= OnMusicButtonMenuToggleHandler;
		MusicButtonPause.OnToggle -= OnMusicButtonPauseToggleHandler;
	}



	void Update()
	{
		if (SoundButtonMenu.IsOn && !SoundButtonPause.IsOn) {
		}
	}



	#region EVENT HANDLERS
	/// <summary>
	/// Each pair has a handler on both sides, so mirroring works in either direction.
	/// </summary>
	private void OnSoundButtonMenuToggleHandler(tk2dUIToggleButton toggler)
	{
		SoundButtonPause.IsOn = toggler.IsOn;
	}
	private void OnSoundButtonPauseToggleHandler(tk2dUIToggleButton toggler)
	{
		SoundButtonMenu.IsOn = toggler.IsOn;
	}
	private void OnMusicButtonMenuToggleHandler(tk2dUIToggleButton toggler)
	{
		MusicButtonPause.IsOn = toggler.IsOn;
	}
	private void OnMusicButtonPauseToggleHandler(tk2dUIToggleButton toggler)
	{
		MusicButtonMenu.IsOn = toggler.IsOn;
	}
	#endregion
}
