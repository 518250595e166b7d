// Part of the Telerik.Web.UI stand-in: the list behind RadComboBoxItemCollection, RadMenuItemCollection and
// UploadedFileCollection (only the members their callers use).
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Web.UI
{
    public abstract class StandInCollection<T> : IEnumerable<T>
    {
        protected readonly List<T> _items = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(T item)
        {
            _items.Add(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
