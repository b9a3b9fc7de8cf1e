// Stand-in for SharePoint's Microsoft.SharePoint.SPList: read from a <list> element of site.xml.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A list with its fields, views and items.
    /// </summary>
    public class SPList
    {
        #region Private Members
        private readonly XElement _element;
        private readonly SPFieldCollection _fields;
        private readonly SPViewCollection _views;
        #endregion

        internal SPList(XElement element)
        {
            _element = element;
            _fields = new SPFieldCollection(element.Elements("field").Select(e => new SPField(e)));
            _views = new SPViewCollection(element.Elements("view").Select(e => new SPView(e)));
        }

        #region Public Properties
        public Guid ID
        {
            get { return (Guid)_element.Attribute("id"); }
        }

        public string Title
        {
            get { return (string)_element.Attribute("title"); }
        }

        public bool Hidden
        {
            get { return (bool?)_element.Attribute("hidden") ?? false; }
        }

        public SPFieldCollection Fields
        {
            get { return _fields; }
        }

        public SPViewCollection Views
        {
            get { return _views; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the items of the view: all items of the list.
        /// </summary>
        public SPListItemCollection GetItems(SPView view)
        {
            return new SPListItemCollection(_element.Elements("item").Select(e => new SPListItem(e, _fields)));
        }
        #endregion
    }
}
