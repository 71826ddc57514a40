/*
 * On Awake, takes the Android adapter singleton and starts its session. On Start, it subscribes to
 * game-state changes, whose handler is empty.
 */
using UnityEngine;

public class FlurryController : MonoBehaviour
{
	public static FlurryAndroidAdapter Instance;

	private void Awake()
	{
		Instance = FlurryAndroidAdapter.Instance;
		Instance.StartSession();
	}

	// Use this for initialization
	private void Start () 
	{
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChanged;
	}
	
	public void OnGameStateChanged(GameManager.GameState state)
	{
	}
}
