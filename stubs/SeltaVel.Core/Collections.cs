// Replacement for the maker's SeltaVel.Core.Collections: a binary heap and sparse 3D storage, written from their callers.
using System.Collections.Generic;

namespace SeltaVel.Core.Collections
{
    /// <summary>
    /// Min-heap: Pop hands out the smallest item by the comparer.
    /// </summary>
    public class BinaryHeap<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IComparer<T> _comparer;

        public BinaryHeap(IComparer<T> comparer)
        {
            _comparer = comparer;
        }

        public int Count => _items.Count;

        public void Clear() => _items.Clear();

        public void Insert(T item)
        {
            _items.Add(item);
            SiftUp(_items.Count - 1);
        }

        public bool Pop(out T item)
        {
            if (_items.Count == 0)
            {
                item = default(T);
                return false;
            }
            item = _items[0];
            RemoveAt(0);
            return true;
        }

        public void Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        private void RemoveAt(int index)
        {
            int last = _items.Count - 1;
            _items[index] = _items[last];
            _items.RemoveAt(last);
            if (index < last)
            {
                SiftUp(index);
                SiftDown(index);
            }
        }

        private void SiftUp(int index)
        {
            while (index > 0)
            {
                int parent = (index - 1) / 2;
                if (_comparer.Compare(_items[index], _items[parent]) >= 0)
                {
                    return;
                }
                Swap(index, parent);
                index = parent;
            }
        }

        private void SiftDown(int index)
        {
            while (true)
            {
                int smallest = index;
                int left = 2 * index + 1;
                int right = left + 1;
                if (left < _items.Count && _comparer.Compare(_items[left], _items[smallest]) < 0)
                {
                    smallest = left;
                }
                if (right < _items.Count && _comparer.Compare(_items[right], _items[smallest]) < 0)
                {
                    smallest = right;
                }
                if (smallest == index)
                {
                    return;
                }
                Swap(index, smallest);
                index = smallest;
            }
        }

        private void Swap(int a, int b) => (_items[a], _items[b]) = (_items[b], _items[a]);
    }
}

namespace SeltaVel.Core.Collections.Arrays
{
    public interface IStorage<T>
    {
        /// <summary>
        /// Gives default(T) where nothing was written.
        /// </summary>
        T Read(int x, int y, int z);

        void Write(int x, int y, int z, T value);
    }

    /// <summary>
    /// Sparse storage over unbounded coordinates.
    /// </summary>
    public class ThreeDDictionary<T> : IStorage<T>
    {
        private readonly Dictionary<(int, int, int), T> _cells;

        public ThreeDDictionary(int initialCapacity)
        {
            _cells = new Dictionary<(int, int, int), T>(initialCapacity);
        }

        public T Read(int x, int y, int z) => _cells.TryGetValue((x, y, z), out T value) ? value : default(T);

        public void Write(int x, int y, int z, T value) => _cells[(x, y, z)] = value;
    }
}
