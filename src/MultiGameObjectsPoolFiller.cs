/*
 * Builds a pool holding count instances of each configured prefab, placed at shuffled slots so
 * kinds are interleaved rather than grouped. Each item's Name is its prefab's name, which
 * GameObjectPool compares with relatedPoolItem prefab names when finding related items.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MultiGameObjectsPoolFillerItem
{    
    public GameObject prefab;
    public int count;
    public GameObject[] relatedPoolItem;
}

public class MultiGameObjectsPoolFiller : IGameObjectsPoolFiller
{
    public MultiGameObjectsPoolFillerItem[] items;    

    public override void Fill(out GameObjectPool.PoolItem[] pool)
    {        
        // Getting full count of objects into pool
        int sum = 0;
        for(int i = 0; i < items.Length; i++)
        {
            sum += items[i].count;
        }

        pool = new GameObjectPool.PoolItem[sum];
        
        // Creating indexes to shuffling
        int[] indexes = new int[sum];
        for(int i = 0; i < indexes.Length; i++)
        {
            indexes[i] = i;
        }

        // Shuffle it!
        for(int i = 0; i < indexes.Length - 1; i++)
        {
            // Generating random
            int rnd = UnityEngine.Random.Range(i, indexes.Length);
            // Swap
            int temp = indexes[i];
            // Fisher–Yates swap: the int Range excludes its upper bound, so rnd runs from i to the
            // last index.
            indexes[i] = indexes[rnd];
            indexes[rnd] = temp;
        }

        int index = 0;
        for(int i = 0; i < items.Length; i++)
        {
            for(int j = 0; j < items[i].count; j++)
            {
                // index walks 0 to sum - 1 once, so each slot gets one instance; with counts 2 and
                // 1, three slots fill in random order.
                pool[indexes[index++]] = new GameObjectPool.PoolItem() { Obj = Instantiate(items[i].prefab) as GameObject, Name = items[i].prefab.name };
            }
        }
    }

    /// <summary>
    /// Drops prefab references only; the instances are destroyed by GameObjectPool's OnDestroy.
    /// </summary>
    private void OnDestroy()
    {
        for(int i = 0; i < items.Length; i++)
        {
            items[i].prefab = null;    
        }
        items = null;
    }    
}
