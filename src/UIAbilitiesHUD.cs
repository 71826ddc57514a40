using UnityEngine;

/// <summary>
/// Shows or hides the ability list; hiding it also disables every ability.
/// </summary>
public class UIAbilitiesHUD : MonoBehaviour
{
	public GameObject AbilitiesList;

	private bool _isEnabled = true;

	#region CUSTOM_SCRIPT

	public void SwitchAbilitiesShowState ()
	{
		if (_isEnabled) 
		{
			_isEnabled = false;
			AbilitiesList.SetActive(_isEnabled);
			AbilityManager.Instance.DisableAllAbilities();
		} 
		else
		{
			_isEnabled = true;
			AbilitiesList.SetActive(_isEnabled);
		}
	}

	/// <summary>
	/// Switch(Disables) abilities when game state is changed, without saving the switched state.
	/// </summary>
	public void SwitchAbilitiesExternal () 
	{
		if (_isEnabled) 
		{
			AbilitiesList.SetActive(false);
			AbilityManager.Instance.DisableAllAbilities();
		}
	}
	#endregion
}
