/*
 * Stores cells in a fixed jagged array of rows whose row index wraps, so any integer y, negative
 * or past the end, lands on one of m_height rows, while x must stay within m_width. ConfigSize
 * must run first, and every cell method passes y through WrapHeight.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Infinity grid for bubble wrapping game
/// </summary>
public class GridList2<TCell>
{
    #region Variable
    public int m_height { get; private set; }
    public int m_width { get; private set; }
    #endregion

    #region MeatData
    public TCell[][] m_cellArray;
    LinkedList<TCell[]> m_cellLinkedList;
    LinkedList<TCell[]> m_cellPoolLinkedList;
    #endregion

    #region Action
    /// <summary>
    /// Must run before any other member: until then the array is null and m_height is zero, so
    /// WrapHeight would divide by zero.
    /// </summary>
    public void ConfigSize(int width, int height)
    {
        m_cellArray = new TCell[height][];
        for (int i = 0; i < height; ++i)
        {
            m_cellArray[i] = new TCell[width];
        }
        m_width = width;
        m_height = height;
    }

    /// <summary>
    /// Maps any y into 0..m_height-1, and the second modulo lifts negatives; with height 10, y = -3
    /// gives (-3 + 10) % 10 = 7 and y = 23 gives 3.
    /// </summary>
    public int WrapHeight(int y)
    {
        if (y >= 0)
            y = y % m_height;
        else
            y = (y % m_height + m_height) % m_height;

        return y;
    }

    public bool SetCell(int x, int y, TCell cell)
    {
        if (x < 0 || x >= m_width) return false;
        y = WrapHeight(y);
        TCell oldCell = m_cellArray[y][x];
        // An occupied slot is not overwritten, so a caller must RemoveCell first.
        if (oldCell != null) return false;
        m_cellArray[y][x] = cell;
        return true;
    }

    public bool RemoveCell(int x, int y)
    {
        if (x < 0 || x >= m_width) return false;
        y = WrapHeight(y);
        m_cellArray[y][x] = default(TCell);
        return true;
    }

    public TCell GetCell(int x, int y)
    {
        if (x < 0 || x >= m_width) return default(TCell);
        y = WrapHeight(y);
        TCell ret = m_cellArray[y][x];
        return ret;
    }

    public TCell[] GetCellRow(int y)
    {
        y = WrapHeight(y);
        TCell[] ret = m_cellArray[y];
        return ret;
    }

    private LinkedListNode<TCell[]> AppendLast(int y)
    {
        // Takes the first pooled node, points it at the wrapped row's array and links it at the
        // tail; AppendFirst does the same at the head.
        LinkedListNode<TCell[]> node = m_cellPoolLinkedList.First;
        m_cellPoolLinkedList.RemoveFirst();
        if (node.List != null)
        {
            Debug.LogError("error");
            return null;
        }
        node.Value = m_cellArray[WrapHeight(y)];
        m_cellLinkedList.AddLast(node);
        return node;
    }

    private LinkedListNode<TCell[]> AppendFirst(int y)
    {
        LinkedListNode<TCell[]> node = m_cellPoolLinkedList.First;
        m_cellPoolLinkedList.RemoveFirst();
        if (node.List != null)
        {
            Debug.LogError("error");
            return null;
        }
        node.Value = m_cellArray[WrapHeight(y)];
        m_cellLinkedList.AddFirst(node);
        return node;
    }
    #endregion
}
