// Stand-in for SharePoint's Microsoft.SharePoint.SPBaseCollection: the host can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Base of the object model's collections.
    /// </summary>
    public abstract class SPBaseCollection<T> : IEnumerable
    {
        #region Private Members
        private readonly List<T> _items;
        #endregion

        internal SPBaseCollection(IEnumerable<T> items)
        {
            // Items are copied once here; SharePoint's own collections load from the content
            // database instead.
            _items = new List<T>(items);
        }

        /// <summary>
        /// Returns the item that matches; throws ArgumentException when none does.
        /// </summary>
        protected T Find(Predicate<T> match, object key)
        {
            int index = _items.FindIndex(match);
            if (index < 0)
            {
                throw new ArgumentException(string.Format("No item \"{0}\" in the collection.", key));
            }
            return _items[index];
        }

        /// <summary>
        /// Returns true i.f.f. an item matches.
        /// </summary>
        protected bool Any(Predicate<T> match)
        {
            return _items.Exists(match);
        }

        /// <summary>
        /// Enumerates the items.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
