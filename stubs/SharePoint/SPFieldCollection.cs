// Stand-in for SharePoint's Microsoft.SharePoint.SPFieldCollection: the host can't be had here.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The fields of a list.
    /// </summary>
    public class SPFieldCollection : SPBaseCollection<SPField>
    {
        internal SPFieldCollection(IEnumerable<SPField> fields) : base(fields) { }

        /// <summary>
        /// The field with the identifier.
        /// </summary>
        public SPField this[Guid id]
        {
            get { return Find(field => field.Id == id, id); }
        }
    }
}
