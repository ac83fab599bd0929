/*
 * Stores a rectangular grid of T in one flat row-major array, addressed by world coordinates whose
 * origin can be any left/top. The constructor stores the origin as negated offsets. get, set and
 * clipped add those offsets to turn a world coordinate into a local one, while localGet and
 * directGet take local coordinates directly. IntArray2D adds int readers that return 0 outside the
 * grid and skip the default-value substitution.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game
{
    public class Array2D<T>
    {
        protected int _offsetX = 0; 
        protected int _offsetY = 0; 

        protected int _sizeX = 0; 
        protected int _sizeY = 0; 

        protected T[] _array = null; 

        /// <summary>
        /// The offsets hold the negated origin, so world x maps to local x - left. Example: with
        /// left -2, top 1 and width 4, world (0,3) becomes local (2,2) and flat index 2 + 4*2 = 10.
        /// </summary>
        public Array2D(int width = 0, int height = 0, int left = 0, int top = 0) { 
            _sizeX = width; 
            _sizeY = height; 
            _array = new T[width * height]; 

            _offsetX = -left; 
            _offsetY = -top; 
        } 

        public int top { 
            get { return -_offsetY; } 
        } 
        
        public int left { 
            get { return -_offsetX; } 
        } 

        /// <summary>
        /// Inclusive last column, left + width - 1; for example, left -2 with width 4 gives 1.
        /// </summary>
        public int right { 
        get { return _sizeX - _offsetX - 1; } 
        } 

        public int bottom { 
            get { return _sizeY - _offsetY - 1; } 
        } 

        public int width { 
            get { return _sizeX; } 
        } 

        public int height { 
            get { return _sizeY; } 
        } 

        public void fill(T content) { 
            for (int i = 0; i < _sizeX; ++i) { 
                for (int j = 0; j < _sizeY; ++j) 
                    _array[i + _sizeX * j] = content; 
            } 
        } 

        public void replace(T before, T after) { 
            for (int i = 0; i < _sizeX; ++i) { 
                for (int j = 0; j < _sizeY; ++j) 
                    if (EqualityComparer<T>.Default.Equals(_array[i + _sizeX * j], before)) _array[i + _sizeX * j] = after; 
            } 
        } 

        /// <summary>
        /// Replaces the storage with a new array of the same size, so every cell reads as
        /// default(T).
        /// </summary>
        public void clear() { 
            _array = new T[width * height]; 
        } 

        public Array2D<T> clone() { 
            Array2D<T> arr = new Array2D<T>(width, height, -_offsetX, -_offsetY); 
            arr._array = (T[])_array.Clone(); 
            return arr; 
        } 

        /// <summary>
        /// Returns a new grid with origin (x, y) and size width by height. Only the overlap with
        /// this grid is copied, clamped in local coordinates; cells outside the overlap stay
        /// default. Example: a 4x4 grid at (0,0) clipped to (-1,2,3,3) copies world x 0..1 and y
        /// 2..3.
        /// </summary>
        public Array2D<T> clipped(int x, int y, int width, int height) { 
            Array2D<T> arr = new Array2D<T>(width, height, x, y); 

            int maxX = x + width; 
            int maxY = y + height; 

            x = Math.Max(x + _offsetX, 0) - _offsetX; 
            y = Math.Max(y + _offsetY, 0) - _offsetY; 

            maxX = Math.Min(maxX + _offsetX, _sizeX) - _offsetX; 
            maxY = Math.Min(maxY + _offsetY, _sizeY) - _offsetY; 

            for (int j = y; j < maxY; ++j) { 
                var arrOffset = arr._sizeX * (j + arr._offsetY); 
                var offset = _sizeX * (j + _offsetY); 
                for (int i = x; i < maxX; ++i) { 
                    var copy = i + _offsetX; 
                    var paste = i + arr._offsetX; 
                    arr._array[paste + arrOffset] = _array[copy + offset]; 
                } 
            } 
            return arr; 
        } 

        /// <summary>
        /// There is no range check, so callers must pass world coordinates within left..right and
        /// top..bottom.
        /// </summary>
        public void set(int x, int y, T content) { 
            int ox = x + _offsetX; 
            int oy = y + _offsetY; 

            _array[ox + _sizeX * oy] = content; 
        } 

        /// <summary>
        /// Returns def both outside the grid and where the stored value equals default(T).
        /// </summary>
        public T get(int x, int y, T def = default(T)) { 
            T tmp = default(T); 

            int ox = x + _offsetX; 
            int oy = y + _offsetY; 

            if (ox >= 0 && ox < _sizeX && oy >= 0 && oy < _sizeY) tmp = _array[ox + _sizeX * oy]; 

            var value = EqualityComparer<T>.Default.Equals(tmp, default(T)) ? def : tmp; 
            return value; 
        } 

        public T localGet(int x, int y, T def = default(T)) { 
            T tmp = default(T); 

            if (x >= 0 && x < _sizeX && y >= 0 && y < _sizeY) tmp = _array[x + _sizeX * y]; 

            var value = EqualityComparer<T>.Default.Equals(tmp, default(T)) ? def : tmp; 
            return value; 
        } 

        public T directGet(int x, int y) { 
            return _array[x + _sizeX * y]; 
        } 
    }

    class IntArray2D : Array2D<int>
    {
        public int getInt(int x, int y)
        {
            int ox = x + _offsetX;
            int oy = y + _offsetY;

            if (ox >= 0 && ox < _sizeX && oy >= 0 && oy < _sizeY) return _array[ox + _sizeX * oy];
            return 0;
        }

        public int localGetInt(int x, int y)
        {
            if (x >= 0 && x < _sizeX && y >= 0 && y < _sizeY) return _array[x + _sizeX * y];
            return 0;
        }

        public int directGetInt(int x, int y)
        {
            return _array[x + _sizeX * y];
        }
    }
}
