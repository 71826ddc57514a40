/*
 * Fills a column of text meshes with the local record times as minutes and seconds, blanking them
 * at start and wherever no record exists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UILocalRatings : MonoBehaviour
{
	public List<tk2dTextMesh> TimerTextMeshes;

	private void Start()
	{
		for (int i = 0; i < TimerTextMeshes.Count; i++)
		{
			TimerTextMeshes[i].text = string.Empty;
		}
	}

	public void SetLocalRatings()
	{
		List<float> records = StatisticsManager.Instance.GetLocalRecords();

		for (int i = 0; i < TimerTextMeshes.Count; i++)
		{
			if (i < StatisticsManager.Instance.StatisticsData.LocalRecords.Count)
			{
				// Each value is treated as seconds: 125.7 gives 2 minutes and 5 seconds, shown as
				// "02 : 05".
				int minutes = (int)(records[i] / 60);
				int seconds = (int)(records[i] - minutes * 60);
				string minutesStr = string.Empty;
				string secondsStr = string.Empty;

				if (seconds < 10)
					secondsStr = "0" + seconds;
				else
					secondsStr = seconds.ToString();

				if (minutes < 10)
					minutesStr = "0" + minutes;
				else
					minutesStr = minutes.ToString();

				TimerTextMeshes[i].text = minutesStr + " : " + secondsStr;
			}
			else
				TimerTextMeshes[i].text = string.Empty;
		}
	}
}
