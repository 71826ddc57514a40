/*
 * Switches the game's top-level screens and handles main-menu extras and tutorial prompts, using
 * UIGameOverFree for the game-over screen. Start gathers the children of InterfaceParent.
 * SwitchInterfaceState then turns on only those whose names contain the requested state's name.
 * Pause and game over first hide abilities through AbilitiesHUD. In the main menu, Update spawns a
 * pooled guy at random gaps. On level 0's first wave, it asks GameManager for the first tutorial
 * after a 5 s wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIInterfaceFree : MonoBehaviour 
{
	public Transform InterfaceParent;
	public GameObject MainMenu;
	public GameObject SelectLevel;
	public GameObject Battle;
	public GameObject Pause;
	public GameObject GameOver;
	public GameObject LocalRatings;
	[HideInInspector] public bool IsTutor1Shown = false;
	
	public float MinMarchingGuyInterval = 2.0f;
	public float MaxMarchingGuyInterval = 3.0f;
	public GameObjectPool MarchingGuysPool;
	
	public UIAbilitiesHUD AbilitiesHUD;
	public GameObject Tutorial1;
	public GameObject Tutorial2;
	
	private float _nextGuySpawnTime = 0.0f;
	private float _lastGuySpawnTime = 0.0f;
	private List<GameObject> _uiStates = new List<GameObject>();
	
	#region UI_STATES
	
	public void EnableMainMenu () 
	{
		// Pooled guys left from a previous visit are returned before the menu reappears.
		MarchingGuysPool.ReturnAllObjectsToThisPool();
		SwitchInterfaceState(GameManager.GameState.MainMenu);
		// The first guy then appears between MinMarchingGuyInterval and MaxMarchingGuyInterval
		// seconds after entering the menu, 2 to 3 s by default.
		_nextGuySpawnTime = Random.Range(MinMarchingGuyInterval, MaxMarchingGuyInterval);
		_lastGuySpawnTime = Time.time;
	}
	
	public void EnableLevelSelect () 
	{
		SwitchInterfaceState(GameManager.GameState.SelectLevel);
	}
	
	public void EnableBattle () 
	{
		SwitchInterfaceState(GameManager.GameState.Battle);
	}
	
	public void EnablePause () 
	{
		AbilitiesHUD.SwitchAbilitiesExternal();
		SwitchInterfaceState(GameManager.GameState.Pause);
	}
	
	public void EnableGameOver (bool isWin) 
	{
		AbilitiesHUD.SwitchAbilitiesExternal();
		SwitchInterfaceState(GameManager.GameState.GameOver);
		// Runs after the switch, so the now active screen's Update drives the stars and score
		// count this call starts.
		GameOver.GetComponent<UIGameOverFree>().SetGameOverType(isWin);
	}
	
	/// <summary>
	/// Sets each screen field directly instead of matching names, then fills the ratings panel.
	/// </summary>
	public void EnableLocalRatings () 
	{
		MainMenu.SetActive(false);
		SelectLevel.SetActive(false);
		Battle.SetActive(false);
		Pause.SetActive(false);
		GameOver.SetActive(false);
		LocalRatings.SetActive(true);
		LocalRatings.GetComponent<UILocalRatings>().SetLocalRatings();
	}
	
	private void SwitchInterfaceState (GameManager.GameState state) 
	{
		// Names are compared lowercased and by substring. Pause becomes "pause", so any child
		// whose name contains it turns on and every other child turns off.
		string stateKeyWord = state.ToString().ToLower();
		for (int i = 0; i < _uiStates.Count; i++) 
		{
			if (_uiStates[i].name.ToLower().Contains(stateKeyWord)) 
			{
				_uiStates[i].SetActive(true);
				
			}
			else
			{
				_uiStates[i].SetActive(false);
			}
		}
	}
	
	#endregion
	
	#region UNITY_API
	
	private void Start () 
	{
		// Must run before any Enable call; with an empty list no screen would change.
		for (int i = 0; i < InterfaceParent.childCount; i++) 
		{
			_uiStates.Add(InterfaceParent.GetChild(i).gameObject);
		}
	}
	
	private void Update () 
	{
		if (GameManager.Instance.State == GameManager.GameState.MainMenu) 
		{
			float elapsedTime = Time.time - _lastGuySpawnTime;
			
			// Spawns one guy per gap, then picks the next gap between the two limits.
			if (elapsedTime >= _nextGuySpawnTime) 
			{
				MarchingGuysPool.GetRandomPoolItem(Vector3.zero, Quaternion.identity).Obj.GetComponent<MarchingGuyController>().EnableMarchingGuy();
				
				_nextGuySpawnTime = Random.Range(MinMarchingGuyInterval, MaxMarchingGuyInterval);
				_lastGuySpawnTime = Time.time;
			}
		}
		
		if (GameManager.Instance.State == GameManager.GameState.Battle && GameManager.Instance.CurrentLVL == 0 && WavesManager.Instance.CurrentWaveIndex == 0) 
		{
			// The flag keeps the 5 s coroutine from being started on every frame of the first
			// wave.
			if (!IsTutor1Shown) 
			{
				IsTutor1Shown = true;
				StartCoroutine(EnableTutorial1());
			}
		}
	}
	
	private IEnumerator EnableTutorial1 () 
	{
		yield return new WaitForSeconds(5.0f);
		GameManager.Instance.EnableTutorial(1);
	}
	
	#endregion
	
	#region CUSTOM_SCRIPT
	
	/// <summary>
	/// Only indexes 1 and 2 exist; anything else logs an error.
	/// </summary>
	public void EnableTutorial (int index) 
	{
		if (index == 1) 
		{
			Tutorial1.SetActive(true);
		}
		else if (index == 2)
		{
			Tutorial2.SetActive(true);
		}
		else
		{
			Debug.LogError("Bad tutorial index.");
		}
	}
	
	/// <summary>
	/// Hides both prompts whichever was shown.
	/// </summary>
	public void DeactivateTutorial () 
	{
		Tutorial1.SetActive(false);
		Tutorial2.SetActive(false);
	}
	
	#endregion
}
