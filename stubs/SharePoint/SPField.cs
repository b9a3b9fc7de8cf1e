// Stand-in for SharePoint's Microsoft.SharePoint.SPField: read from a <field> element of site.xml.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A field (column) of a list.
    /// </summary>
    public class SPField
    {
        #region Private Members
        private readonly XElement _element;
        #endregion

        internal SPField(XElement element)
        {
            _element = element;
        }

        #region Public Properties
        public Guid Id
        {
            get { return (Guid)_element.Attribute("id"); }
        }

        public string InternalName
        {
            get { return (string)_element.Attribute("name"); }
        }

        public string Title
        {
            get { return (string)_element.Attribute("title"); }
        }

        public string AuthoringInfo
        {
            get { return (string)_element.Attribute("authoringInfo") ?? string.Empty; }
        }

        public SPFieldType Type
        {
            // This SPFieldType has seven members, so Enum.Parse throws for names such as DateTime
            // or Boolean, which SharePoint's SPFieldType defines.
            get { return (SPFieldType)Enum.Parse(typeof(SPFieldType), (string)_element.Attribute("type")); }
        }

        public bool Hidden
        {
            get { return (bool?)_element.Attribute("hidden") ?? false; }
        }

        public bool Filterable
        {
            get { return (bool?)_element.Attribute("filterable") ?? true; }
        }
        #endregion
    }
}
