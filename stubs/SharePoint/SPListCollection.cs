// Stand-in for SharePoint's Microsoft.SharePoint.SPListCollection: the host can't be had here.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The lists of a site.
    /// </summary>
    public class SPListCollection : SPBaseCollection<SPList>
    {
        #region Private Members
        private bool _listsForCurrentUser;
        #endregion

        internal SPListCollection(IEnumerable<SPList> lists) : base(lists) { }

        #region Public Properties
        /// <summary>
        /// Whether only the lists that the current user may see are returned (this stand-in has one user).
        /// </summary>
        public bool ListsForCurrentUser
        {
            get { return _listsForCurrentUser; }
            set { _listsForCurrentUser = value; }
        }

        /// <summary>
        /// The list with the identifier.
        /// </summary>
        public SPList this[Guid uniqueID]
        {
            get { return Find(list => list.ID == uniqueID, uniqueID); }
        }
        #endregion
    }
}
