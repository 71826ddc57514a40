/*
 * Builds GameObjectPool instances by hand and checks how they are filled, how items are handed out
 * by name, by relation and at random, and how items are taken back. It then checks the Singleton
 * base class through TestSingleton, and checks a restart during the level-1 intro. Each pool's
 * object stays inactive while its components are added and is activated only after pool.filler is
 * set, so the pool has its filler when it wakes and fills.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Empty subclass, used below only to exercise Singleton's creation on first use and its handling
/// of a duplicate.
/// </summary>
public class TestSingleton : Singleton<TestSingleton> { }

public class PoolAndSingletonTests
{
    /// <summary>
    /// Made inactive, so the prefab never runs as a live object; the clones made from it start
    /// inactive as well.
    /// </summary>
    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Two marines that list the bazooka prefab as related, plus three bazookas with no related
    /// prefab, make five clones in all.
    /// </summary>
    static GameObjectPool MultiPool(out GameObject marine, out GameObject bazooka)
    {
        Engine.Reset();
        marine = Prefab("Marine");
        bazooka = Prefab("Bazooka");
        var go = new GameObject("Pool");
        go.SetActive(false);
        var filler = go.AddComponent<MultiGameObjectsPoolFiller>();
        filler.items = new[]
        {
            new MultiGameObjectsPoolFillerItem { prefab = marine, count = 2, relatedPoolItem = new[] { bazooka } },
            new MultiGameObjectsPoolFillerItem { prefab = bazooka, count = 3, relatedPoolItem = new GameObject[0] },
        };
        var pool = go.AddComponent<GameObjectPool>();
        pool.filler = filler;
        go.SetActive(true);
        return pool;
    }

    [Fact]
    public void MultiFillerHandsOutDistinctClonesByNameAndTakesThemBack()
    {
        var pool = MultiPool(out _, out _);
        // Five distinct clones, all inactive and parented under the pool. A clone is named
        // "Marine(Clone)" while its pool item keeps the prefab's name.
        Assert.Equal(5, pool.Pool.Select(p => p.Obj).Distinct().Count());
        Assert.All(pool.Pool, p => Assert.False(p.Obj.activeSelf));
        Assert.All(pool.Pool, p => Assert.Same(pool.transform, p.Obj.transform.parent));
        Assert.Equal(2, pool.Pool.Count(p => p.Name == "Marine" && p.Obj.name == "Marine(Clone)"));

        // "BAZ" matches "Bazooka" regardless of case. The item is activated and placed at the
        // given position, which leaves two bazookas free.
        var bazooka = pool.GetPoolItemByName(Vector3.one, Quaternion.identity, "BAZ");
        Assert.Equal("Bazooka", bazooka.Name);
        Assert.True(bazooka.Obj.activeSelf);
        Assert.Equal(Vector3.one, bazooka.Obj.transform.position);
        Assert.Equal(2, pool.FindFreePoolItems("bazooka").Count);

        // Two bazookas are still free; only marines would be left after them.
        for (int i = 0; i < 2; i++)
            Assert.Equal("Bazooka", pool.GetRandomPoolItemNotContainingNames(Vector3.zero, Quaternion.identity, new List<string> { "marine" }).Name);
        // Only marines are free now.
        Assert.Null(pool.GetRandomPoolItemNotContainingNames(Vector3.zero, Quaternion.identity, new List<string> { "marine" }));
        // Once every bazooka is out, a name lookup returns null rather than an item of another
        // name.
        Assert.Null(pool.GetPoolItemByName(Vector3.zero, Quaternion.identity, "baz"));
        // Put deactivates an object the pool owns and returns true; for an object the pool never
        // made it returns false.
        Assert.True(pool.Put(bazooka));
        Assert.False(bazooka.Obj.activeSelf);
        Assert.False(pool.Put(new GameObject("stranger")));

        pool.ReturnAllObjectsToThisPool();
        // Every item is free again, checked by its index through IsFree.
        Assert.All(pool.Pool, p => Assert.True(pool.IsFree(System.Array.IndexOf(pool.Pool, p))));
    }

    [Fact]
    public void RelatedItemsAreTheFreeInstancesOfTheRelatedPrefabs()
    {
        var pool = MultiPool(out _, out _);
        var marine = pool.Pool.First(p => p.Name == "Marine");
        // With false the related bazooka found stays inactive. The next two calls each activate
        // one, which is why only one bazooka is left free.
        var first = pool.GetFirstTightItem(marine, false);
        Assert.Equal("Bazooka", first.Name);
        Assert.False(first.Obj.activeSelf);
        Assert.Equal("Bazooka", pool.GetNotFirstTightItem(marine).Name);
        Assert.Equal("Bazooka", pool.GetRandomTightItem(marine, true, "baz").Name);
        // Two of the three were activated by the calls above.
        Assert.Single(pool.FindFreePoolItems("bazooka"));
        // None past the first, and none that the filter leaves.
        Assert.Null(pool.GetNotFirstTightItem(marine));
        // A filter that no related item matches gives null from both the first and the random
        // lookups.
        Assert.Null(pool.GetFirstTightItem(marine, true, "tank"));
        Assert.Null(pool.GetRandomTightItem(marine, true, "tank"));
        // A prefab with no related items falls back to any free item, and to none when none is free.
        var bazooka = pool.Pool.First(p => p.Name == "Bazooka");
        Assert.NotNull(pool.GetFirstTightItem(bazooka, false));
        // Activating every item directly, without the pool, leaves nothing free, so the fallback
        // finds nothing.
        foreach (var item in pool.Pool) item.Obj.SetActive(true);
        Assert.Null(pool.GetFirstTightItem(bazooka));
    }

    [Fact]
    public void SimpleFillerFirstFreeAndRandomPicks()
    {
        Engine.Reset();
        var go = new GameObject("Pool");
        go.SetActive(false);
        var filler = go.AddComponent<SimpleGameObjectsPoolFiller>();
        filler.prefab = Prefab("Shell");
        filler.count = 3;
        var pool = go.AddComponent<GameObjectPool>();
        pool.filler = filler;
        go.SetActive(true);

        // Without randomize the first free item in index order is taken, so the call returns
        // Pool[0].
        var a = pool.GetRandomObject(Vector3.zero, Quaternion.identity);
        Assert.Same(pool.Pool[0].Obj, a);
        pool.randomize = true;
        // Each call takes a free item, so the two random picks differ from a and from each other.
        // After three calls the pool of three is spent and every getter below returns null.
        var b = pool.GetRandomObject(Vector3.zero, Quaternion.identity);
        var c = pool.GetRandomObject(Vector3.zero, Quaternion.identity);
        Assert.Equal(3, new[] { a, b, c }.Distinct().Count());
        Assert.Null(pool.GetRandomFreeItem());
        Assert.Null(pool.GetRandomPoolItem(Vector3.zero, Quaternion.identity));
        Assert.Null(pool.GetRandomObject(Vector3.zero, Quaternion.identity));

        // An empty pool is made when no filler is set.
        var empty = new GameObject("Empty").AddComponent<GameObjectPool>();
        Assert.Empty(empty.Pool);
    }

    [Fact]
    public void SingletonIsCreatedOnFirstUseAndADuplicateDestroysItself()
    {
        Engine.Reset();
        // IsInstance is false until Instance is first read; that read creates the object under a
        // parent named "Singletons".
        Assert.False(TestSingleton.IsInstance);
        var first = TestSingleton.Instance;
        Assert.Equal("Singletons", first.transform.parent.name);
        Assert.Same(first, TestSingleton.Instance);

        // A second TestSingleton added directly is destroyed within one engine step. Unity's
        // overloaded == then reports it as null, and Instance stays the first object.
        var duplicate = new GameObject("Duplicate", typeof(TestSingleton));
        Engine.Step();
        Assert.True(duplicate == null);
        Assert.Same(first, TestSingleton.Instance);
        // Engine.Reset takes the instance away, so IsInstance is false again.
        Engine.Reset();
        Assert.False(TestSingleton.IsInstance);
    }

    [Fact]
    public void RestartStopsTheIntroStartedByName()
    {
        TestScene.Start();
        TestScene.Run("click Play", "click 1", "wait 2");
        var camera = GameManager.Instance.MainCameraAnimator;
        // Two seconds into level 1 the intro holds the camera animator at speed 0.
        Assert.Equal(0, camera.speed);
        // The Restart button's message; the first intro would set the speed back to 1 at 4.5 s.
        GameManager.Instance.gameObject.SendMessage("Restart");
        // 2.7 s after the restart is 4.7 s after the first start. A speed still at 0 shows that
        // the first intro's step at 4.5 s never ran, and 2 s later the restarted intro has set the
        // speed to 1.
        TestScene.Run("wait 2.7");
        Assert.Equal(0, camera.speed);
        TestScene.Run("wait 2");
        Assert.Equal(1, camera.speed);
        Assert.Empty(Engine.Exceptions);
    }
}
