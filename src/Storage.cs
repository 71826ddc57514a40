/*
 * Holds the player's coin count and raises OnCoinsUpdatedEvent after every assignment to
 * CurrentCoins, even when the value is unchanged.
 */
using System;
using UnityEngine;


public class Storage : MonoBehaviour
{
    public event Action OnCoinsUpdatedEvent;

    private int _currentCoins;


    public int CurrentCoins
    {
        get { return _currentCoins; }
        set
        {
            _currentCoins = value;
            if (OnCoinsUpdatedEvent != null)
            {
                OnCoinsUpdatedEvent();
            }

        }

    }

}
