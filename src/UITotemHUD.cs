/*
 * Extends the structure HUD with two ability buttons, local explosion and barbed wire, each with
 * an on and off look and a cost label. EnableFullHUD shows or hides them before the base HP and
 * repair parts. While the full HUD is showing, Update rewrites both cost labels from
 * AbilityManager each frame. For a built structure it picks on or off by affordability, and for an
 * unbuilt one it hides all four; it then runs the base update.
 */
using UnityEngine;

public class UITotemHUD : UIStructureHUD
{
	public GameObject LocalExplosionButtonON;
	public GameObject LocalExplosionButtonOFF;
	public GameObject BarbedWireButtonON;
	public GameObject BarbedWireButtonOFF;

	public tk2dTextMesh LocalExplosionOnText;
	public tk2dTextMesh LocalExplosionOffText;
	public tk2dTextMesh BarbedWireOnText;
	public tk2dTextMesh BarbedWireOffText;


	public override void EnableFullHUD(bool isEnabled)
	{
		EnableLocalExplosionButton(isEnabled);
		EnableBarbedWireButton(isEnabled);

		base.EnableFullHUD(isEnabled);
	}
	protected override void Update()
	{
		if (IsFullHUDShowing)
		{
			int localExplosionCost = AbilityManager.Instance.MineCost;
			string localExplosionCostStr = localExplosionCost.ToString();
			LocalExplosionOnText.text = localExplosionCostStr;
			LocalExplosionOffText.text = localExplosionCostStr;

			int barbedWireCost = AbilityManager.Instance.BarbedWireCost;
			string barbedWireCostStr = barbedWireCost.ToString();
			BarbedWireOnText.text = barbedWireCostStr;
			BarbedWireOffText.text = barbedWireCostStr;

			if (_struct.IsStructureBuilt)
			{
				CheckLocalExplosionPosibility();
				CheckBarbedWirePosibility();
			}
			else
			{
				// Only acts when something is still visible, so hidden buttons are not reset every
				// frame.
				if (LocalExplosionButtonON.activeSelf || LocalExplosionButtonOFF.activeSelf || BarbedWireButtonON.activeSelf || BarbedWireButtonOFF.activeSelf)
				{
					EnableLocalExplosionButton(false);
					EnableBarbedWireButton(false);
				}
			}
		}

		base.Update();
	}

	/// <summary>
	/// Showing both before the check guarantees the check finds a mismatch and leaves one variant
	/// visible.
	/// </summary>
	private void EnableLocalExplosionButton(bool isEnabled)
	{
		LocalExplosionButtonON.SetActive(isEnabled);
		LocalExplosionButtonOFF.SetActive(isEnabled);

		if (isEnabled) CheckLocalExplosionPosibility();
	}
	private void EnableBarbedWireButton(bool isEnabled)
	{
		BarbedWireButtonON.SetActive(isEnabled);
		BarbedWireButtonOFF.SetActive(isEnabled);

		if (isEnabled) CheckBarbedWirePosibility();
	}
	private void CheckLocalExplosionPosibility()
	{
		int localExplosionCost = AbilityManager.Instance.MineCost;
		// Unlike repair, equal coins are enough: with a cost of 30, exactly 30 coins lights the on
		// button.
		if (Player.Instance.Storage.CurrentCoins >= localExplosionCost)
		{
			if (!LocalExplosionButtonON.activeSelf || LocalExplosionButtonOFF.activeSelf)
			{
				SetLocalExplosionPosibility(true);
				return;
			}
		}
		else if (Player.Instance.Storage.CurrentCoins < localExplosionCost)
		{
			if (LocalExplosionButtonON.activeSelf || !LocalExplosionButtonOFF.activeSelf)
			{
				SetLocalExplosionPosibility(false);
			}
		}
	}
	/// <summary>
	/// Same rule as the local explosion check, using BarbedWireCost.
	/// </summary>
	private void CheckBarbedWirePosibility()
	{
		int barbedWireExplosionCost = AbilityManager.Instance.BarbedWireCost;
		if (Player.Instance.Storage.CurrentCoins >= barbedWireExplosionCost)
		{
			if (!BarbedWireButtonON.activeSelf || BarbedWireButtonOFF.activeSelf)
			{
				SetBarbedWirePosibility(true);
				return;
			}
		}
		else if (Player.Instance.Storage.CurrentCoins < barbedWireExplosionCost)
		{
			if (BarbedWireButtonON.activeSelf || !BarbedWireButtonOFF.activeSelf)
			{
				SetBarbedWirePosibility(false);
			}
		}
	}
	private void SetLocalExplosionPosibility(bool isPosible)
	{
		LocalExplosionButtonON.SetActive(isPosible);
		LocalExplosionButtonOFF.SetActive(!isPosible);
	}
	private void SetBarbedWirePosibility(bool isPosible)
	{
		BarbedWireButtonON.SetActive(isPosible);
		BarbedWireButtonOFF.SetActive(!isPosible);
	}
}
