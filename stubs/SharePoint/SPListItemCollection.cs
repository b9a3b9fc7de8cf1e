// Stand-in for SharePoint's Microsoft.SharePoint.SPListItemCollection: the host can't be had here.
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The items returned for a view.
    /// </summary>
    public class SPListItemCollection : SPBaseCollection<SPListItem>
    {
        internal SPListItemCollection(IEnumerable<SPListItem> items) : base(items) { }
    }
}
