// Stand-in for SharePoint's Microsoft.SharePoint.SPViewCollection: the host can't be had here.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The views of a list.
    /// </summary>
    public class SPViewCollection : SPBaseCollection<SPView>
    {
        internal SPViewCollection(IEnumerable<SPView> views) : base(views) { }

        /// <summary>
        /// The view with the identifier.
        /// </summary>
        public SPView this[Guid guid]
        {
            get { return Find(view => view.ID == guid, guid); }
        }
    }
}
