using UnityEngine;

public class ManaStorage : Structure
{

	// Use this for initialization
	protected override void Start()
	{
		// Behaviour comes entirely from Structure.
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}
}
