/*
 * Hands out stored items in random order with no repeats until every slot has been drawn once,
 * then starts a new round. Items drawn so far sit at the tail of the list above the private
 * cursor. Add, Reset, Clear and RemoveItem each move that cursor, and enumerating calls NextItem
 * Count times, so a foreach loop also advances the shuffle.
 */
using SolneDex.Bubble.Play.Event;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BubbleShuffleBag<T> : IEnumerable<T>
{
    private int _index = 0;

    /// <summary>
    /// 當前列表
    /// </summary>
    public List<T> m_items { get; private set; }

    public int Count
    {
        get { return m_items.Count; }
    }


    public BubbleShuffleBag()
    {
        m_items = new List<T>();
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="item"></param>
    /// <param name="count"></param>
    public void Add(T item, uint count = 1)
    {
        for (uint i = 0; i < count; i++)
        {
            m_items.Add(item);
        }
        // Every Add restarts the round, so items already drawn can be drawn again.
        _index = this.m_items.Count - 1;
    }

    /// <summary>
    /// 取下一个
    /// </summary>
    /// <returns></returns>
    public T NextItem()
    {
        // With the cursor at 0 only slot 0 is left undrawn; returning it also rewinds the cursor
        // so the next round begins.
        if (_index < 1)
        {
            _index = this.m_items.Count - 1;
            return m_items[0];
        }

        // Unity's int Range excludes its upper bound, so the pick covers 0.._index; the pick is
        // swapped up to _index and the cursor drops. With 3 items a round draws from 0..2, then
        // from 0..1, then the branch above returns slot 0.
        var nextItemIndex = UnityEngine.Random.Range(0, _index + 1);
        var nextItem = this.m_items[nextItemIndex];
        this.m_items[nextItemIndex] = this.m_items[_index];
        this.m_items[_index] = nextItem;
        this._index = (this._index - 1);

        return nextItem;
    }


    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        _index = this.m_items.Count - 1; // 重置
    }


    public void Clear()
    {
        m_items.Clear();
        _index = 0;
    }

    public IEnumerator<T> GetEnumerator()
    {
        int i = 0;
        int len = Count;
        //从头遍历
        while (i < len)
        {
            yield return NextItem();
            i++;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public bool HasItem(T item)
    {
        foreach (var e in m_items)
        {
            if (e.Equals(item))
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveItem(T item)
    {
        m_items.RemoveAll(e => (e.Equals(item)));
        _index = Mathf.Min(m_items.Count - 1, _index);
    }

    public void Update()
    {
    }

}
