using UnityEngine;

public class MobileAppTracker : MonoBehaviour 
{
	//Replace the below with configuration from the MobileAppTracking website
	private string advertiserID="YOUR_ADVERTISER_ID";
	private string conversionKey="YOUR_CONVERSION_KEY";

	void Awake() 
	{
		// Runs once per component instance, so each tracker in a scene repeats init and session
		// measurement.
		MATBinding.Init(advertiserID, conversionKey);
		MATBinding.SetDelegate(true); 
		MATBinding.MeasureSession();
	}
}
