using UnityEngine;

/// <summary>
/// This component handles animation of Main Menu panel
/// </summary>
public class UIMainMenu : MonoBehaviour
{
	/// <summary>
	/// Main panel transform. Actually the one that moves.
	/// </summary>
	public Transform SettingsPanel;
	public tk2dTextMesh EnemyCounterTextMesh;
	/// <summary>
	/// This is the direction of animation. Animation is flexible
	/// and both (In and Out) directions are valid
	/// </summary>
	private int _direction = -1;
	/// <summary>
	/// Hidden x position of the panel; the tween runs between 0 and this value.
	/// </summary>
	private float _offXpos = 0.4f;
	//Time.time, when animation started
	private float _startAnimTime;
	/// <summary>
	/// Total animation duration time
	/// </summary>
	private float _animationDuration = 0.5f;

	public static UIMainMenu Instance;


	#region LIFECYCLE
	private void Awake()
	{
		Instance = this;
	}
	private void Start()
	{
		SettingsPanel.localPosition = new Vector3(_offXpos, SettingsPanel.localPosition.y, SettingsPanel.localPosition.z);
		SetTextMesh();
	}
	private void Update()
	{
		// A zero start time means no animation is running.
		if (_startAnimTime != 0f)
			SettingsPanel.localPosition = new Vector3(AnimatedPosition(), SettingsPanel.localPosition.y, SettingsPanel.localPosition.z);
	}
	#endregion

	#region METHODS
	/// <summary>
	/// Triggers animation cycle of button panel
	/// </summary>
	public void ToggleMenuPanel()
	{
		_startAnimTime = Time.time;
	}
	/// <summary>
	/// Calculates animated position of button panel
	/// </summary>
	/// <returns>
	/// The animated position.
	/// </returns>
	private float AnimatedPosition()
	{
		float distToTravel = _offXpos;

		float timePassed = Time.time - _startAnimTime;
		// Going in (negative direction) plays the tween backwards by counting time down from the
		// duration.
		if (_direction < 0)
			timePassed = _animationDuration - timePassed;

		float value = Tween.Apply(Tween.QuarEaseIn, timePassed, 0f, distToTravel, _animationDuration);

		// Once either end is reached the animation stops and the next toggle runs the other way.
		if (timePassed >= _animationDuration || timePassed <= 0f)
		{
			_startAnimTime = 0;
			_direction *= -1;
		}

		return value;
	}
	public void SetTextMesh()
	{
		EnemyCounterTextMesh.text = StatisticsManager.Instance.StatisticsData.MainScreenEnemiesKilled + string.Empty;
	}
	#endregion
}
