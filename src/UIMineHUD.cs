/*
 * Adds an optional grab-money button that follows the full structure HUD's visibility.
 */
using UnityEngine;

public class UIMineHUD : UIStructureHUD
{
	public Transform GrabMoneyButton;

	public override void EnableFullHUD(bool isEnabled)
	{
		if (GrabMoneyButton != null)
			GrabMoneyButton.gameObject.SetActive(isEnabled);

		base.EnableFullHUD(isEnabled);
	}
}
