/*
 * Base adapter closed on itself; every operation still throws.
 */
using UnityEngine;

public class GameCenterAdapter : BaseGameCenterAdapter<GameCenterAdapter>
{

}
