/*
 * Reads its own number from its name and shows its first child briefly when asked.
 */
using UnityEngine;
using System.Collections;

public class UIButtonDelay : MonoBehaviour 
{
	private int _buttonNumber;

	private void Start () 
	{
		// Strips "TapPointButton" from the name, so "TapPointButton3" gives 3; int.Parse throws if
		// the rest isn't an integer.
		_buttonNumber = int.Parse(transform.name.Replace("TapPointButton", string.Empty));
		// Hiding tap number
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public void OnTapButtonClick () 
	{
	}

	public IEnumerator Delay () 
	{
		transform.GetChild(0).gameObject.SetActive(true);
		yield return new WaitForSeconds(1);
		transform.GetChild(0).gameObject.SetActive(false);
	}
}
