/*
 * Collects the mine and the four towers into the possible-targets list, caches the main camera and
 * keeps the device screen from sleeping. Each frame, Update compares the camera's orthographic
 * size with 1. It raises OnCameraZoomChangedEvent with 0 when the size drops below 1, and with 1
 * when it rises to 1 or more.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player Instance;

    public int BaseCoins;

    public Mine Mine;

    public Storage Storage;

    public List<Structure> AllPosibleTargets = new List<Structure>();
    float _prevCamSize;
    public Tower TopRightTower;

    public Tower TopLeftTower;
    public Tower BotRightTower;

    public Tower BotLeftTower;
    [HideInInspector] public Camera MainCam;

    public float MineHPMultiplier = 1f;

    public event System.Action<int> OnCameraZoomChangedEvent;

    private void Awake()
    {
        Storage = GetComponent<Storage>();
        AllPosibleTargets.Add(Mine);
        AllPosibleTargets.Add(TopRightTower);
        AllPosibleTargets.Add(TopLeftTower);
        AllPosibleTargets.Add(BotRightTower);
        AllPosibleTargets.Add(BotLeftTower);
        Instance = this;
        // The camera is found by the Player tag. Starting _prevCamSize from its current size means
        // no crossing is reported on the first frame.
        MainCam = GameObject.FindGameObjectWithTag("Player").GetComponent<Camera>();
        _prevCamSize = MainCam.orthographicSize;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Start()
    {
    }

    private void Update()
    {
        float nowCamSize = MainCam.orthographicSize;
        if (_prevCamSize >= 1 && nowCamSize < 1)
        {
            if (OnCameraZoomChangedEvent != null) OnCameraZoomChangedEvent(0);
        }
        if (_prevCamSize < 1 && nowCamSize >= 1)
        {
            if (OnCameraZoomChangedEvent != null) OnCameraZoomChangedEvent(1);
        }

        _prevCamSize = nowCamSize;
    }
}
