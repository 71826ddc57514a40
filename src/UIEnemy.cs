/*
 * Shows the parent enemy unit's health as a bar fill and a three-step color, refreshed each frame.
 */
using UnityEngine;

public class UIEnemy : MonoBehaviour 
{
	public tk2dSlicedSprite UnitHPBarColor;
	public tk2dUIProgressBar UnitHPBar;

	private EnemyUnit _enemyUnit;

	#region UNITY_API

	private void Start () 
	{
		// Needs an EnemyUnit on the parent; the reference is looked up once.
		_enemyUnit = transform.parent.GetComponent<EnemyUnit>();
	}

	private void Update () 
	{
		if (_enemyUnit.UnitData.HP > 0.0f) 
		{
            // The cast keeps the ratio fractional if HP values are integers; 30 of 90 HP fills a
            // third.
            UnitHPBar.Value = (float)_enemyUnit.UnitData.HP/_enemyUnit.UnitData.FullHP;
        } 
		else
        {
            UnitHPBar.Value = 0.0f;
        }
		// Above 66% of full HP uses the full color, above 33% the half color, otherwise the bad
		// color; 50 of 100 picks half.
		if (_enemyUnit.UnitData.HP > _enemyUnit.UnitData.FullHP*0.66f && UnitHPBarColor.color != GameManager.Instance.HPBarFullColor) 
		{
            UnitHPBarColor.color = GameManager.Instance.HPBarFullColor;
        }
		else if (_enemyUnit.UnitData.HP > _enemyUnit.UnitData.FullHP*0.33f && _enemyUnit.UnitData.HP <= _enemyUnit.UnitData.FullHP*0.66f  && UnitHPBarColor.color != GameManager.Instance.HPBarHalfColor)
        {
            UnitHPBarColor.color = GameManager.Instance.HPBarHalfColor;
        } 
		else if (_enemyUnit.UnitData.HP <= _enemyUnit.UnitData.FullHP*0.33f  && UnitHPBarColor.color != GameManager.Instance.HPBarBadColor)
        {
            UnitHPBarColor.color = GameManager.Instance.HPBarBadColor;
        }
	}

	#endregion
}
