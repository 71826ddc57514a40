/*
 * Calls AbilityManager.KillAll 2.5 seconds after EnableMassDeathCountDown; a zero start time means
 * idle, and firing resets it, so each call triggers one kill-all.
 */
using UnityEngine;

public class KillAllController : MonoBehaviour
{
    private float _massDeathCalledTime;

    private float _massDeathDelay = 2.5f;

    public void EnableMassDeathCountDown()
    {
        _massDeathCalledTime = Time.time;
    }

    void Update()
    {
        if (_massDeathCalledTime != 0)
        {
            var duration = (Time.time - _massDeathCalledTime);
            if (duration >= _massDeathDelay)
            {
                _massDeathCalledTime = 0;
                AbilityManager.Instance.KillAll();
            }
        }
    }
}
