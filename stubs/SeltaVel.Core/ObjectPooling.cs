// Replacement for the maker's SeltaVel.Core.ObjectPooling: a reusable item pool, written from its callers.
using System;
using System.Collections.Generic;

namespace SeltaVel.Core.ObjectPooling.Concurrency.ReallySimple
{
    public interface IReallySimpleRecycle
    {
        void Recycle(bool calledProperly = true);
    }

    /// <summary>
    /// Hands out its items in order; lowering Acquired recycles the items past it, to be handed out
    /// again.
    /// </summary>
    public class ReallySimpleConcurrentPool<T> where T : IReallySimpleRecycle
    {
        private readonly List<T> _items;
        private readonly Func<T> _factory;
        private readonly object _lock = new object();
        private int _acquired;

        public ReallySimpleConcurrentPool(int capacity, Func<T> factory)
        {
            _items = new List<T>(capacity);
            _factory = factory;
        }

        public int Acquired
        {
            get
            {
                lock (_lock)
                {
                    return _acquired;
                }
            }
            set
            {
                lock (_lock)
                {
                    for (int i = value; i < _acquired; i++)
                    {
                        _items[i].Recycle();
                    }
                    _acquired = value;
                }
            }
        }

        public T Acquire()
        {
            lock (_lock)
            {
                if (_acquired == _items.Count)
                {
                    _items.Add(_factory());
                }
                return _items[_acquired++];
            }
        }
    }
}
