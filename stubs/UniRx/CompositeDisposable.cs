// Stand-in for UniRx (CompositeDisposable), written for this build.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();
        private bool _disposed;

        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null)
            {
                return;
            }
            if (_disposed)
            {
                item.Dispose();
                return;
            }
            _items.Add(item);
        }

        /// <summary>Removes the item and disposes it.</summary>
        public bool Remove(IDisposable item)
        {
            if (!_items.Remove(item))
            {
                return false;
            }
            item.Dispose();
            return true;
        }

        /// <summary>Disposes every item; the collection stays usable.</summary>
        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var d in items)
            {
                d.Dispose();
            }
        }

        public void Dispose()
        {
            _disposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => _items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
