/*
 * Treats the UnitTracks under one object as a tappable group of enemies. Each frame it derives
 * whether any unit is still alive, then shows or hides a tap button placed at the centroid of the
 * living units. A cue arrow is shown once per appearance of the group. Tapping queues the group in
 * EnemyManager.UnitGroupsToDestroy and, if any unit has reached its middle point, hands the group
 * to the Tower as its target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitGroup : MonoBehaviour 
{
    public int ID;

    public Tower Tower;
    public List<UnitTrack> UnitsTracks;

    public Transform TapButton;
    public GameObject Arrow;

    /// <summary>
    /// True when no track holds a unit with positive HP, including when the list is empty.
    /// </summary>
    public bool IsDestroyed
    {
        get
        {
            for (int i = 0; i < UnitsTracks.Count; i++)
            {
                if (UnitsTracks[i].Unit != null && UnitsTracks[i].Unit.UnitData.HP > 0)
                    return false;
            }

            return true;
        }
    }

    public bool IsSomebodyReachedMiddlePoint
    {
        get
        {
            for (int i = 0; i < UnitsTracks.Count; i++)
            {
                if (UnitsTracks[i].Unit != null && UnitsTracks[i].Unit.UnitData.HP > 0 &&
                    UnitsTracks[i].Unit.MiddlePointReached)
                    return true;
            }

            return false;
        }
    }

    public bool IsArrowAnimationWasPlayed;

    void Start () 
    {
        // Tracks are collected once at start, so tracks added later are not seen.
        UnitsTracks = GetComponentsInChildren<UnitTrack>().ToList();

        TapButton.gameObject.SetActive(false);
        TapButton.GetChild(0).gameObject.SetActive(false);
    }
	
	void Update () 
    {
	    if(IsDestroyed)
	    {
	        if (TapButton.gameObject.activeSelf)
	            TapButton.gameObject.SetActive(false);

	        if (Arrow.activeSelf)
	            Arrow.SetActive(false);

	        // Resetting the flag lets the arrow show again the next time the group has living
	        // units.
	        IsArrowAnimationWasPlayed = false;
	    }
	    else
	    {
	        // The inactive sprite is set only when the button reappears, so an activated sprite
	        // set by a tap stays until HideTarget hides it.
	        if (!TapButton.gameObject.activeSelf)
	        {
	            TapButton.gameObject.SetActive(true);
	            TapButton.GetChild(0).GetComponent<tk2dSprite>().SetSprite("Battle_Target_Inactive");
	        }

	        if (!IsArrowAnimationWasPlayed)
	        {
	            if (!Arrow.activeSelf)
	                Arrow.SetActive(true);

	            IsArrowAnimationWasPlayed = true;
	        }
	        else if(Arrow.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
	        {
	            if (Arrow.activeSelf)
	                Arrow.SetActive(false);
	        }

	        List<Vector3> points = new List<Vector3>();

	        for (int i = 0; i < UnitsTracks.Count; i++)
	        {
	            if (UnitsTracks[i].Unit != null && UnitsTracks[i].Unit.UnitData.HP > 0)
	            {
	                Vector3 point = UnitsTracks[i].Unit.transform.position;
	                points.Add(new Vector3(point.x, point.y + 0.07f, point.z + 1.5f));
	            }
	        }

	        // The scale is indexed by the living-unit count minus one. This branch only runs when
	        // IsDestroyed is false, so at least one unit is alive and the index is at least 0.
	        TapButton.localScale = EnemyManager.Instance.TapPointScale[points.Count - 1];
	        TapButton.position = getCentroid(points.ToArray());
	    }
	}

    /// <summary>
    /// Returns the arithmetic mean of the points. The caller must pass a non-empty array.
    /// </summary>
    public Vector3 getCentroid(Vector3[] array)
    {
        Vector3 center = Vector3.zero;

        for (int i = 0; i < array.Length; i++)
        {
            center += array[i];
        }

        center /= array.Length;

        return center;
    }

    public void OnGroupClicked()
    {
        if (!EnemyManager.Instance.UnitGroupsToDestroy.Contains(this))
            EnemyManager.Instance.UnitGroupsToDestroy.Add(this);

        bool anyReachedMiddle = false;

        for (int i = 0; i < UnitsTracks.Count; i++)
        {
            // Unlike IsSomebodyReachedMiddlePoint, this check ignores HP.
            if (UnitsTracks[i].Unit != null && UnitsTracks[i].Unit.MiddlePointReached)
                anyReachedMiddle = true;
        }

        if(anyReachedMiddle)
            Tower.SetTargetGroup(this);

        GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_Tap, -1);

        TapButton.GetChild(0).gameObject.SetActive(true);
        TapButton.GetChild(0).GetComponent<tk2dSprite>().SetSprite("Battle_Target_Activated");

        StartCoroutine(HideTarget());
    }

    /// <summary>
    /// Hides the activated marker two seconds after a tap.
    /// </summary>
    IEnumerator HideTarget()
    {
        yield return new WaitForSeconds(2);
        TapButton.GetChild(0).gameObject.SetActive(false);
    }
}
