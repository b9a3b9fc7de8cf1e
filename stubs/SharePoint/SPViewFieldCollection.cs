// Stand-in for SharePoint's Microsoft.SharePoint.SPViewFieldCollection: the host can't be had here.
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The internal names of the fields of a view.
    /// </summary>
    public class SPViewFieldCollection : SPBaseCollection<string>
    {
        internal SPViewFieldCollection(IEnumerable<string> names) : base(names) { }

        /// <summary>
        /// Returns true i.f.f. the view shows the field with the internal name.
        /// </summary>
        public bool Exists(string strField)
        {
            return Any(name => name == strField);
        }
    }
}
