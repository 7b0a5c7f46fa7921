/*
 * Tests the clone pools that lists and grids use. ObjInstantian places clones at computed grid
 * positions and reuses them, ListItemPool clones templates by name, LYItemPool hands back returned
 * items before it clones, and ObjectPool evicts its least recently used removable entry when it is
 * full. List builds a parent with named children, and the player loop is reset before and after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The clone pools of lists and grids: ObjInstantian, ListItemPool, LYItemPool, and the keyed LRU ObjectPool
public class ClonePoolTests : IDisposable
{
    public ClonePoolTests()
    {
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    static Transform List(string name, params string[] children)
    {
        Transform list = new GameObject(name).transform;
        foreach (string child in children)
        {
            new GameObject(child).transform.parent = list;
        }
        return list;
    }

    [Fact]
    public void ObjInstantian_lays_its_clones_on_a_grid_and_reuses_them()
    {
        Transform list = List("list", "item");
        ObjInstantian pool = new ObjInstantian();
        pool.Init(list, 100, 200, 1, true);
        List<Transform> items = pool.Instantiate(3);
        // Rows step by 100 and each item is centred in its row, so row r sits at y = -(100 * r +
        // 50). Row 2 gives -250.
        Assert.Equal(new[] { -50f, -150f, -250f }, items.Select(t => t.localPosition.y));
        Assert.Equal(3, list.childCount);

        List<Transform> fewer = pool.Instantiate(2);
        Assert.Equal(items.Take(2), fewer);
        // Asking for fewer clones keeps the first two and hides the third. AddItem then hands back
        // that hidden third instead of cloning.
        Assert.False(items[2].gameObject.activeSelf);
        Assert.Same(items[2], pool.AddItem());

        ObjInstantian grid = new ObjInstantian();
        grid.Init(List("grid", "cell"), 100, 200, 2, true);
        // The second column sits at x = 200. With two columns, index 2 wraps to row 1, column 0,
        // so it lands at (0, -150).
        Assert.Equal(new[] { new Vector3(0, -50, 0), new Vector3(200, -50, 0), new Vector3(0, -150, 0) },
            grid.Instantiate(3).Select(t => t.localPosition));
    }

    [Fact]
    public void ListItemPool_clones_its_templates_by_name()
    {
        Transform list = List("rows", "title", "row");
        list.parent = new GameObject("panel").transform;
        ListItemPool pool = new ListItemPool();
        pool.Init(list);
        // Init takes every child out of the list as a template, so the list starts empty. The
        // templates are kept under an inactive sibling named rows_list_item_pool.
        Assert.Equal(0, list.childCount);
        Assert.False(list.parent.Find("rows_list_item_pool").gameObject.activeSelf);

        Transform row = pool.AddItem("row");
        Assert.Equal(list, row.parent);
        Assert.Equal(1, list.childCount);
        // An unknown template name gives null. ReturnItems empties the list again.
        Assert.Null(pool.AddItem("none"));
        pool.ReturnItems();
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void LYItemPool_gives_back_returned_items_before_cloning()
    {
        Transform list = List("list", "item[1]");
        LYItemPool pool = new LYItemPool();
        pool.Init(list);
        // The child created as item[1] is found as item after Init, so its bracketed suffix is
        // gone.
        Transform template = list.Find("item");

        Transform first = pool.GetItem("item");
        Assert.NotSame(template, first);
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal(list, first.parent);
        pool.AddItem(first);
        // A returned item comes back first. Once it has been taken, the next GetItem makes a new
        // clone.
        Assert.Same(first, pool.GetItem("item"));
        Assert.NotSame(first, pool.GetItem("item"));
    }

    [Fact]
    public void ObjectPool_drops_the_least_recently_used_removable_object()
    {
        List<string> removed = new List<string>();
        ObjectPool<string, string> pool = new ObjectPool<string, string>(2);
        pool.HandleRemove = (k, v) => removed.Add(k);
        pool.CanRemove = (k, v) => k != "pinned";
        // With capacity 2, reading pinned refreshes it, so adding b evicts a as the least recently
        // used entry. CanRemove would refuse pinned in any case.
        pool.AddObject("pinned", "p");
        pool.AddObject("a", "a");
        string got = null;
        Assert.True(pool.GetObject("pinned", ref got));
        pool.AddObject("b", "b");
        Assert.Equal(new[] { "a" }, removed);
        Assert.True(pool.ContainsKey("pinned"));
        Assert.True(pool.ContainsKey("b"));

        // DeleteObject also runs HandleRemove, which leaves one entry.
        pool.DeleteObject("b");
        Assert.Equal(new[] { "a", "b" }, removed);
        Assert.Equal(1, pool.GetObjectSize());
    }
}
