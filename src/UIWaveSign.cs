/*
 * Shows the current wave every frame, 1-based: index 0 reads "WAVE 1".
 */
using UnityEngine;

public class UIWaveSign : MonoBehaviour
{
	public tk2dTextMesh WaveText;


	void Update()
	{
		WaveText.text = ("WAVE " + (WavesManager.Instance.CurrentWaveIndex + 1));
	}
}
