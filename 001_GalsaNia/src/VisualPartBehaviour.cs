/*
 * A sub-part of a visual object with its own grid footprint and draw order. Bounds place a Width
 * by Height rectangle at the rounded grid cell under the part's world position, recomputed at most
 * once per frame. SetGlobalRenderOrder numbers the child sprite renderers consecutively, and a
 * Dirty pulse makes their SetAnimators refresh their raycast bounds.
 */
using System;
using UnityEngine;
using GalsaNia.Core.Game;

public class VisualPartBehaviour : MonoBehaviour, IVisualPart
{
    private UnityEngine.SpriteRenderer[] _renderers;

    private Rectangle2D _bounds;

    public int Width;
    public int Height;
    public int _ZBias;

    private int _sortValue = -1;

    public int SortValue
    {
        get { return _sortValue; }
        set { _sortValue = value; }
    }

    public int ZBias
    {
        get
        {
            return _ZBias;
        }
        set
        {
            _ZBias = value;
        }
    }

    private bool _dirty;

    private int _lastBoundsUpdate;

    public bool Dirty
    {
        get
        {
            return _dirty;
        }
        set
        {
            // Setting true resets the flag to false and clears the sort value to -1.
            _dirty = value;
            if (_dirty)
            {
                foreach (var rend in _renderers)
                {
                    var animator = rend.gameObject.GetComponent<SetAnimator>();
                    if (animator != null)
                    {
                        animator.ForceBoundsUpdate = true;
                    }
                }

                _dirty = false;
                _sortValue = -1;
            }
        }
    }

    public void Awake()
    {
        _renderers = GetComponentsInChildren<SpriteRenderer>();
        _bounds = new Rectangle2D(0, 0, 0, 0);
    }

    public Rectangle2D Bounds
    {
        get
        {
            // After the object is destroyed, Unity's bool check fails and the last cached
            // rectangle is returned.
            if (this && _lastBoundsUpdate != Time.frameCount)
            {
                var Position = transform.position;
                _bounds.X = (int) Math.Round(Position.x);
                // World x and negative world z are rounded to the cell, so (2.6, 0, -4.4) gives
                // (3, 4).
                _bounds.Y = (int) Math.Round(-Position.z);
                _bounds.Width = Width;
                _bounds.Height = Height;
                _lastBoundsUpdate = Time.frameCount;
            }
            return _bounds;
        }
    }

    public void SetGlobalRenderOrder(int order)
    {
        var index = 0;
        foreach (var VisualPart in _renderers)
        {
            if (VisualPart == null)
            {
                // Null renderers are skipped without using up an order number.
                continue;
            }
            VisualPart.sortingOrder = order + index;
            index++;
        }
    }
}
