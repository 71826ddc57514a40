using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Only holds touch and line fields; Start and Update are empty.
/// </summary>
public class DefenceManager : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	// Update is called once per frame
	void Update () {
	
	}


	private float _firstTouchTime;
	private Vector3 _firstTouchPoint;
	private Vector3 _secondTouchPoint;
	
	private float _firstTouchDelay = 1.0f;

	private bool _isOffsetChanged;

	public Color c2 = Color.red;
	List<GameObject> Lines = new List<GameObject>();

}
