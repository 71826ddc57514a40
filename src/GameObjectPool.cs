using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///     Pool of some items and flexible methods 
///     to work with them
/// </summary>
public class GameObjectPool : MonoBehaviour
{
    /// <summary>
    /// Name holds the source prefab's name, not the clone's, and all name lookups below match
    /// against it.
    /// </summary>
    public class PoolItem
    {
        public GameObject Obj;
        public string Name;
        /// <summary>
        /// Moves before activating, so the object is already in place when it becomes active.
        /// </summary>
        public void MoveAndActivate(Vector3 position, Quaternion rotation)
        {
            MoveObject(position, rotation);
            ActivateObject();
        }
        public void MoveObject(Vector3 position, Quaternion rotation)
        {
            if (Obj != null)
            {
                Transform t = Obj.transform;
                t.position = position;
                t.rotation = rotation;
            }
        }
        public void ActivateObject()
        {
            Obj.SetActive(true);
        }        
    }

    public bool randomize;

    // Getting items into the pool when some objects are removed (inactive).
    public IGameObjectsPoolFiller filler;
    public bool IsSendOnActivateItemMessage = false;

    public string namePrefix = string.Empty;

	/// <summary>
	/// Mirrors pool.Length after Awake; the loops below bound by it.
	/// </summary>
	private int capacity;
    private PoolItem[] pool;
    public PoolItem[] Pool
    {
        get { return pool; }
    }

    private void Awake()
    {
        // Filling pool by objects to set capacity property
        if(filler == null)
        {
            Debug.LogWarning("No filler was specified for the pool: creating empty object");            
            capacity = 0;
            pool = new PoolItem[0];
        }
        else
        {
            // The filler's array becomes the pool as is; entries need a non-null Obj, as the loop
            // below touches each one.
            filler.Fill(out pool);
        }

        capacity = pool.Length;

        // Disabling objects in pool
        if(capacity > 0)
        {
            Transform trans = this.transform;
            for(int i = 0; i < capacity; i++)
            {
                // Every item starts free, since free means the object itself is inactive.
                pool[i].Obj.SetActive(false);                    
                pool[i].Obj.transform.parent = trans;
            }
        }
        else
        {
            Debug.LogWarning("Empty pool detected!!! " + this.name);
        }
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {        
        for (int i = 0; i < pool.Length; i++)
        {
            // Destroys every pooled object, including those currently handed out.
            Destroy(pool[i].Obj);
            pool[i] = null;            
        }
        pool = null;
        capacity = 0;
    }

    // Addition public methods
    public bool IsFree(int index)
    {
        // Uses activeSelf, so an object deactivated anywhere counts as back in the pool.
        return !pool[index].Obj.activeSelf;
    }

    private PoolItem FindFirstFree()
    {
        for(int i = 0; i < capacity; i++)
        {
            if(IsFree(i))
            {
                return pool[i];
            }            
        }
        return null;
    }

    /// <summary>
    /// Picks uniformly among free items in two passes. For example, with free slots 1, 4 and 6,
    /// freeCount is 3; a sample of 2 is decremented at 1 and 4, then drops below zero at 6.
    /// </summary>
    private PoolItem FindRandomFree()
    {
        int freeCount = 0;
        for(int i = 0; i < capacity; i++)
        {
            if(IsFree(i))
            {
                freeCount++;
            }
        }

        if(freeCount == 0)
        {
            return null;
        }

        // The int overload excludes the upper bound, so sample runs from 0 to freeCount - 1.
        int sample = UnityEngine.Random.Range(0, freeCount);
        for(int i = 0; i < capacity; i++)
        {
            if(IsFree(i))
            {
                if((--sample) < 0)
                {
                    return pool[i];
                }
            }
        }

        return null;
    }
    
    private PoolItem FindRandomPoolItem()
    {
        // Without randomize, the lowest-index free item is always handed out first.
        return randomize ? FindRandomFree() : FindFirstFree();
    }

    public GameObject GetRandomObject(Vector3 position, Quaternion rotation)
    {
        // Obtaining item from the pool; null when none is free
        PoolItem poolItem = GetRandomPoolItem(position, rotation);
        GameObject nextObject = poolItem != null ? poolItem.Obj : null;

        return nextObject;
    }

    public GameObject GetRandomObject(Vector3 position, Quaternion rotation, string wpName)
    {
        // Obtaining item from the pool; null when none is free
        PoolItem poolItem = GetRandomPoolItem(position, rotation,wpName);
        GameObject nextObject = poolItem != null ? poolItem.Obj : null;

        return nextObject;
    }

    public GameObject GetObjectByName(Vector3 position, Quaternion rotation, string name)
    {
        PoolItem poolItem = GetPoolItemByName(position, rotation, name);
        return poolItem != null ? poolItem.Obj : null;
    }

    /// <summary>
    ///     Obtaining random item from the pool:
    /// </summary>
    public GameObjectPool.PoolItem GetRandomPoolItem(Vector3 position, Quaternion rotation)
    {
        // Obtaining item from the pool
        PoolItem poolItem = FindRandomPoolItem();

        if(poolItem == null)
        {            
            Debug.LogWarning("Couldn't find item in " + transform.name);
        }
        else
        {
            // Removing from the pool (for deactivate) and activate
            poolItem.MoveObject(position, rotation);
            poolItem.ActivateObject();
        }

        return poolItem;
    }

    public GameObjectPool.PoolItem GetRandomPoolItem(Vector3 position, Quaternion rotation, string wpName)
    {
        // Obtaining item from the pool
        PoolItem poolItem = FindRandomPoolItem();
        
        if(poolItem == null)
        {              
            Debug.LogWarning("Couldn't find item in " + transform.name);
        }
        else
        {
            // Removing from the pool (for deactivate) and activate
            poolItem.MoveObject(position, rotation);
            poolItem.ActivateObject();
        }

        return poolItem;
    }

    public PoolItem GetPoolItemByName(Vector3 position, Quaternion rotation, string name)
    {
        // A drawn item that does not match stays free and may be drawn again. The call returns
        // once a free item whose name contains name, ignoring case, comes up, and null when no
        // free item matches.
        PoolItem poolItem = FindFreePoolItems(name).Count > 0 ? FindRandomFree() : null;

        if(poolItem == null)
        {
            Debug.LogWarning("Couldn't find item in " + transform.name);
        }
        else if(poolItem.Name.ToLower().Contains(name.ToLower()))
        {
            // Removing from the pool (for deactivate) and activate
            poolItem.MoveObject(position, rotation);
            poolItem.ActivateObject();                        
        }
        else
        {
            return GetPoolItemByName(position, rotation, name);
        }

        return poolItem;
    }

    /// <summary>
    ///     Searching random free item in the list.
    ///     If list is empty or there is no free items : returns NULL
    /// </summary>
    public GameObjectPool.PoolItem GetRandomPoolItemNotContainingNames(Vector3 position, Quaternion rotation, List<string> names)
    {
        // Obtaining item from the pool
        PoolItem poolItem = FindRandomFree();

        if(poolItem == null)
        {
            Debug.LogWarning("Couldn't find item in " + transform.name);            
        }
        else
        {
            bool containsName = false;
            for(int i = 0; i < names.Count; i++)
            {
                if(poolItem.Name.ToLower().Contains(names[i].ToLower()))
                {
                    // Setting i past the end stops the loop after the first matching name.
                    i = names.Count;
                    containsName = true;
                }
            }

            if(containsName)
            {
                // The rejected item stays inactive, so it can be drawn again. Repeats while a free
                // item matches none of names; returns null when every free item matches one.
                for(int i = 0; i < capacity; i++)
                {
                    if(IsFree(i) && !names.Exists(n => pool[i].Name.ToLower().Contains(n.ToLower())))
                    {
                        return GetRandomPoolItemNotContainingNames(position, rotation, names);
                    }
                }
                Debug.LogWarning("Couldn't find item in " + transform.name);
                return null;
            }

            // Removing from the pool (for deactivate) and activate
            poolItem.MoveObject(position, rotation);
            poolItem.ActivateObject();
        }

        return poolItem;
    }
    
    /// <summary>
    ///     Obtain any free random pool item
    /// </summary>
    public GameObjectPool.PoolItem GetRandomFreeItem()
    {
        return FindRandomFree();
    }

    /// <summary>
    /// Returns the first related item without moving it, or null when there is none. Related items
    /// follow relatedPoolItem order, then pool order.
    /// </summary>
    public GameObjectPool.PoolItem GetFirstTightItem(PoolItem item, bool isActivate = true, string filterByNameContent = "")
    {
        MultiGameObjectsPoolFiller multifiller = filler as MultiGameObjectsPoolFiller;

        if(multifiller != null)
        {
            List<PoolItem> relatedItems = FindRelatedPoolItems(multifiller, item);            
            relatedItems = FilterRelatedPoolItemsByNameContent(relatedItems, filterByNameContent);

            // Getting first element
            PoolItem returnItem = relatedItems.Count > 0 ? relatedItems[0] : null;

            if(isActivate && returnItem != null)
            {
                returnItem.ActivateObject();
            }
            
            return returnItem;            
        }

        Debug.LogWarning(transform.name + ": Set filler field in GameObjectPool script!");

        return null;
    }

    public GameObjectPool.PoolItem GetNotFirstTightItem(PoolItem item, bool isActivate = true, string filterByNameContent = "")
    {
        MultiGameObjectsPoolFiller multifiller = filler as MultiGameObjectsPoolFiller;

        if(multifiller != null)
        {
            List<PoolItem> relatedItems = FindRelatedPoolItems(multifiller, item);
            relatedItems = FilterRelatedPoolItemsByNameContent(relatedItems, filterByNameContent);

            // Range(1, Count) skips index 0; with fewer than two related items there is none.
            PoolItem returnItem = relatedItems.Count > 1 ? relatedItems[UnityEngine.Random.Range(1, relatedItems.Count)] : null;

            if(isActivate && returnItem != null)
            {
                returnItem.ActivateObject();
            }

            return returnItem;
        }

        Debug.LogWarning(transform.name + ": Set filler field in GameObjectPool script!");

        return null;
    }

    public GameObjectPool.PoolItem GetRandomTightItem(PoolItem item, bool isActivate = true, string filterByNameContent = "")
    {
        MultiGameObjectsPoolFiller multifiller = filler as MultiGameObjectsPoolFiller;

        if(multifiller != null)
        {
            List<PoolItem> relatedItems = FindRelatedPoolItems(multifiller, item);
            relatedItems = FilterRelatedPoolItemsByNameContent(relatedItems, filterByNameContent);
            
            // The upper bound is exclusive, so rnd always indexes inside a non-empty list.
            int rnd = UnityEngine.Random.Range(0,relatedItems.Count);

            PoolItem returnItem = relatedItems.Count > 0 ? relatedItems[rnd] : null;

            if(isActivate && returnItem != null)
            {
                returnItem.ActivateObject();
            }

            return returnItem;
        }

        Debug.LogWarning(transform.name + ": Set filler field in GameObjectPool script!");

        return null;
    }


    private List<PoolItem> FilterRelatedPoolItemsByNameContent(List<PoolItem> poolItems, string filterByNameContent)
    {
        // A null or empty filter returns the same list instance unfiltered.
        if(string.IsNullOrEmpty(filterByNameContent))
        {
            return poolItems;
        }

        List<PoolItem> result = new List<PoolItem>();
        foreach (PoolItem item in poolItems)
        {
            if(item.Name.ToLower().IndexOf(filterByNameContent.ToLower()) >= 0)
            {
                result.Add(item);
            }
        }
        return result;
    }

    // Find related pool items for target (by item name) and return it
    private List<PoolItem> FindRelatedPoolItems(MultiGameObjectsPoolFiller filler, PoolItem item)
    {
        List<PoolItem> items = new List<PoolItem>();

        // Find relatedPoolItems name's for specified name (item)
        GameObject[] relatedPrefabs = null;
        for(int i = 0; i < filler.items.Length; i++)
        {
            MultiGameObjectsPoolFillerItem fillerItem = filler.items[i];
            // Exact, case-sensitive match on the prefab name; only the first filler entry with
            // that name is used.
            if(fillerItem.prefab.name == item.Name)
            {
                relatedPrefabs = fillerItem.relatedPoolItem;
                break;
            }
        }

        // No related items - just get random pool item
        if(relatedPrefabs == null || relatedPrefabs.Length == 0)
        {
            // The fallback follows randomize and adds nothing when nothing is free.
            PoolItem freeItem = FindRandomPoolItem();
            if(freeItem != null)
            {
                items.Add(freeItem);
            }
            return items;
        }

        // Find related pool items
        foreach(GameObject relatedPrefab in relatedPrefabs)
        {
            
            for(int i = 0; i < capacity; i++)
            {
                // Skips pool items already collected, so a prefab listed twice in relatedPoolItem
                // adds its instances only once.
                if(!items.Contains(pool[i]))
				{
					if(relatedPrefab.name == pool[i].Name)
					{
						if(IsFree(i))
						{
							// Only free instances are collected, and nothing here activates them.
							items.Add(pool[i]);
						}
					}
                }
            }            
        }

        return items;
    }
    
    public List<PoolItem> FindFreePoolItems(string name)
    {
        List<PoolItem> items = new List<PoolItem>();

        for(int i = 0; i < capacity; i++)
        {
            if(!items.Contains(pool[i]))
			{
                // Case-insensitive substring match, unlike the exact match in
                // FindRelatedPoolItems.
                if(pool[i].Name.ToLower().IndexOf(name.ToLower()) >= 0)
				{
                    if(IsFree(i))
					{
						items.Add(pool[i]);
					}
				}
            }
        }
        
        return items;
    }

    /// <summary>
    ///     Putting object into the pool (object deactivate)
    /// </summary>
    public bool Put(GameObject obj)
    {
        for(int i = 0; i < capacity; i++)
        {
            // Matches by reference, so only objects created for this pool return true. The object
            // keeps whatever parent and position it has.
            if(obj == pool[i].Obj)
            {
                pool[i].Obj.SetActive(false);
                return true;
            }
        }
        return false;
    }

    public bool Put(PoolItem item)
    {
        return Put(item.Obj);
    }

    public void ReturnAllObjectsToThisPool()
    {
        for(int i = 0; i < capacity; i++)
        {
            if(!IsFree(i))
            {
                // Put scans the pool again for each active item.
                Put(pool[i]);
            }
        }
    }

    

    private void DumpItems(List<PoolItem> items)
    {
        string s = string.Empty;
        foreach (PoolItem item in items)
        {
            s += item.Name + " ";            
        }
        Debug.Log(s);
    }
}
