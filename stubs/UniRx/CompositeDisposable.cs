// Stand-in for UniRx (CompositeDisposable), written for this build.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class CompositeDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public void Add(IDisposable item)
        {
            if (item == null)
            {
                return;
            }
            _items.Add(item);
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
    }
}
