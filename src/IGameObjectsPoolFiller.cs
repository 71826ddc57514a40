/*
 * Abstract component whose Fill builds the item array that GameObjectPool adopts in Awake.
 */
using UnityEngine;

public abstract class IGameObjectsPoolFiller : MonoBehaviour
{
    public abstract void Fill(out GameObjectPool.PoolItem[] pool);    
}
