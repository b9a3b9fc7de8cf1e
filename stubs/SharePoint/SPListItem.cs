// Stand-in for SharePoint's Microsoft.SharePoint.SPListItem: read from an <item> element of site.xml,
// whose attributes are the values by field internal name.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// An item of a list.
    /// </summary>
    public class SPListItem
    {
        #region Private Members
        private readonly XElement _element;
        private readonly SPFieldCollection _fields;
        #endregion

        internal SPListItem(XElement element, SPFieldCollection fields)
        {
            _element = element;
            _fields = fields;
        }

        #region Public Properties
        /// <summary>
        /// The value of the field with the identifier, or null.
        /// </summary>
        public object this[Guid fieldId]
        {
            get { return (string)_element.Attribute(_fields[fieldId].InternalName); }
        }
        #endregion
    }
}
