// Stand-in for SharePoint's Microsoft.SharePoint.SPView: read from a <view> element of site.xml.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A view of a list.
    /// </summary>
    public class SPView
    {
        #region Private Members
        private readonly XElement _element;
        private readonly SPViewFieldCollection _viewFields;
        #endregion

        internal SPView(XElement element)
        {
            _element = element;
            _viewFields = new SPViewFieldCollection(((string)element.Attribute("fields") ?? string.Empty)
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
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

        public bool DefaultView
        {
            get { return (bool?)_element.Attribute("default") ?? false; }
        }

        /// <summary>
        /// The internal names of the fields that the view shows.
        /// </summary>
        public SPViewFieldCollection ViewFields
        {
            get { return _viewFields; }
        }
        #endregion
    }
}
