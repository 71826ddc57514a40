/*
 * Drives five ability cooldown bars from start times kept on AbilityManager. Each frame, a bar
 * whose start time is nonzero shows the share of its cooldown still left. Once the full cooldown
 * has passed, the start time goes back to zero and that bar stops updating. Start times and bars
 * are cleared on restart and on entering the main menu, level select or game over.
 */
using UnityEngine;

public class UIAbilities : MonoBehaviour 
{
	public tk2dUIProgressBar MiningCD;
	public tk2dUIProgressBar BarbedWireCD;
	public tk2dUIProgressBar LocalExplosionCD;
	public tk2dUIProgressBar SpeedSlowCD;
	public tk2dUIProgressBar KillAllCD;

	#region UNITY_API

	private void Start() 
	{
		// These handlers are removed again in OnDestroy, so a destroyed panel stops receiving the
		// events.
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
		GameManager.Instance.OnRestartGameEvent += ResetCooldowns;
	}

	private void OnDestroy() 
	{
		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
		GameManager.Instance.OnRestartGameEvent -= ResetCooldowns;
	}

	private void Update() 
	{
		// A start time of zero means no cooldown is running. Example: a MiningCD of 10 s started 4
		// s ago gives 1 - 4/10 = 0.6, so the bar is 60% full.
		if (AbilityManager.Instance.MiningStartTime != 0.0f) 
		{
			float elapsedTime = Time.time - AbilityManager.Instance.MiningStartTime;
			MiningCD.Value = 1.0f - elapsedTime/AbilityManager.Instance.MiningCD;
			if (elapsedTime >= AbilityManager.Instance.MiningCD) 
			{
				// Zeroing the start time ends the updates; the bar keeps its last value, which is
				// at or just below zero.
				AbilityManager.Instance.MiningStartTime = 0.0f;
			}
		}

		if (AbilityManager.Instance.BarbedWireStartTime != 0.0f) 
		{
			float elapsedTime = Time.time - AbilityManager.Instance.BarbedWireStartTime;
			BarbedWireCD.Value = 1.0f - elapsedTime/AbilityManager.Instance.BarbedWireCD;
			if (elapsedTime >= AbilityManager.Instance.BarbedWireCD) 
			{
				AbilityManager.Instance.BarbedWireStartTime = 0.0f;
			}
		}

		if (AbilityManager.Instance.LocalExplosionStartTime != 0.0f) 
		{
			float elapsedTime = Time.time - AbilityManager.Instance.LocalExplosionStartTime;
			// This bar takes its duration from AbilityManager.AirBombCD.
			LocalExplosionCD.Value = 1.0f - elapsedTime/AbilityManager.Instance.AirBombCD; 
			if (elapsedTime >= AbilityManager.Instance.AirBombCD) 
			{
				AbilityManager.Instance.LocalExplosionStartTime = 0.0f;
			}
		}

		if (AbilityManager.Instance.SlowSpeedStartTime != 0.0f) 
		{
			float elapsedTime = Time.time - AbilityManager.Instance.SlowSpeedStartTime;
			SpeedSlowCD.Value = 1.0f - elapsedTime/AbilityManager.Instance.SpeedSlowCD; 
			if (elapsedTime >= AbilityManager.Instance.SpeedSlowCD) 
			{
				AbilityManager.Instance.SlowSpeedStartTime = 0.0f;
			}
		}

		if (AbilityManager.Instance.MassDeathStartTime != 0.0f) 
		{
			float elapsedTime = Time.time - AbilityManager.Instance.MassDeathStartTime;
			KillAllCD.Value = 1.0f - elapsedTime/AbilityManager.Instance.MassDeathCD; 
			if (elapsedTime >= AbilityManager.Instance.MassDeathCD) 
			{
				AbilityManager.Instance.MassDeathStartTime = 0.0f;
			}
		}
	}

	#endregion

	#region GAME_STATES

	private void OnGameStateChangedEventHandler(GameManager.GameState newState) 
	{
		// Battle, Pause and Tutorial keep running cooldowns as they are; an unlisted state only
		// logs a message.
		switch (newState) 
		{
			case GameManager.GameState.MainMenu:
				ResetCooldowns();
				break;

			case GameManager.GameState.SelectLevel:
				ResetCooldowns();
				break;

			case GameManager.GameState.Battle:
                break;

			case GameManager.GameState.GameOver:
				ResetCooldowns();
				break;

			case GameManager.GameState.Pause:
				break;

			case GameManager.GameState.Tutorial:
				break;

			default:
				Debug.Log("Unknown game state for UICooldowns");
				break;
		}
	}

	/// <summary>
	/// With the start times zeroed, Update skips every bar until AbilityManager records a new start
	/// time.
	/// </summary>
	private void ResetCooldowns() 
	{
		AbilityManager.Instance.MiningStartTime = 0.0f;
		AbilityManager.Instance.BarbedWireStartTime = 0.0f;
		AbilityManager.Instance.LocalExplosionStartTime = 0.0f;
		AbilityManager.Instance.SlowSpeedStartTime = 0.0f;
		AbilityManager.Instance.MassDeathStartTime = 0.0f;
		MiningCD.Value = 0.0f;
		BarbedWireCD.Value = 0.0f;
		LocalExplosionCD.Value = 0.0f;
		SpeedSlowCD.Value = 0.0f;
		KillAllCD.Value = 0.0f;
	}

	#endregion
}
