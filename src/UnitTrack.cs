/*
 * Holds one lane's three waypoints, its tap ID and the unit currently occupying it.
 */
using UnityEngine;

public class UnitTrack : MonoBehaviour 
{
    /// <summary>
    /// CheckRightLeft uses values 3 to 8 to pick the second side.
    /// </summary>
    public int TapID;

    public Transform StartPoint;
    public Transform MiddlePoint;
    public Transform EndPoint;

    public EnemyUnit Unit;
}
