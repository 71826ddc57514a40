/*
 * Totem adds nothing to Structure. Every override, from Awake and OnDestroy to BuildStructure,
 * DestroyStructure, Start and Update, only calls the base method, so it behaves as a plain
 * structure.
 */
using UnityEngine;

public class Totem : Structure
{



    protected override void Awake()
    {
        base.Awake();

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void BuildStructure()
    {

        base.BuildStructure();
    }

    protected override void DestroyStructure()
    {
        base.DestroyStructure();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }
}
