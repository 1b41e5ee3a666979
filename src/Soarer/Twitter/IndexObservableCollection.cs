/*
 * Observable collection that also tracks a current position. Every set of Index raises
 * IndexChanged, even when the value is unchanged or out of range, so listeners can re-read
 * CurrentItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Soarer.Twitter
{
	public class IndexObservableCollection<T> : ObservableCollection<T> where T : class
	{
        public event EventHandler IndexChanged;

		public IndexObservableCollection()
			: base() { }
		public IndexObservableCollection(IEnumerable<T> collection)
			: base(collection) { }
		public IndexObservableCollection(List<T> list)
			: base(list) { }


        private int index;
        public int Index
        {
            get { return this.index; }
            set
            {
                this.index = value;
                if (this.IndexChanged != null)
                    this.IndexChanged(this, EventArgs.Empty);
            }
        }
        public T CurrentItem
        {
            get
            {
                // Out-of-range Index gives null here instead of an exception, for example Index 3
                // on a three-item collection.
                return Index < 0 || Count <= Index ? default(T) : this[Index];
            }
        }
	}
}
