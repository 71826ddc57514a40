/*
 * Creates count instances of one prefab at the origin with identity rotation, each named after the
 * prefab, in creation order.
 */
using UnityEngine;

public class SimpleGameObjectsPoolFiller : IGameObjectsPoolFiller
{
    public GameObject prefab;
    public int count;    

    public override void Fill(out GameObjectPool.PoolItem[] pool)
    {
        // A count of zero yields an empty array, which the pool warns about.
        pool = new GameObjectPool.PoolItem[count];
        for(int i = 0; i < count; i++)
        {
            pool[i] = new GameObjectPool.PoolItem()
            {                
                Obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject,
                Name = prefab.name,                
            };
        }
    }
}
