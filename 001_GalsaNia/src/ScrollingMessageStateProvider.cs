/*
 * Exposes a fixed text key and a grid cell to a scrolling message. The world position puts the
 * cell's X on world x and its Y on negative world z at height zero, so cell (3, 5) becomes (3, 0,
 * -5).
 */
using GalsaNia.Core.Game;
using UnityEngine;

public class ScrollingMessageStateProvider : IScrollingMessageStateProvider
{
    readonly string _locakey;
    readonly Cell _cell;

    public ScrollingMessageStateProvider(string locakey, Cell cell)
    {
        _locakey = locakey;
        _cell = cell;
    }

    #region IScrollingMessageStateProvider implementation
    public event System.EventHandler Kill
    {
        add
        {
        }

        remove
        {
        }
    }

    public string Text
    {
        get
        {
            return _locakey;
        }
    }

    public Cell Cell
    {
        get
        {
            return _cell;
        }
    }

    public Vector3 WorldPosition
    {
        get
        {
            return new Vector3(_cell.X, 0, - _cell.Y);
        }
    }
    #endregion
}
