// Stand-in for SharePoint's Microsoft.SharePoint.SPWeb: the site is read from an XML file.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A site, read from a site.xml file.
    /// </summary>
    public class SPWeb
    {
        #region Private Members
        private readonly SPListCollection _lists;
        #endregion

        /// <summary>
        /// Reads the site from the file at path.
        /// </summary>
        internal SPWeb(string path)
        {
            _lists = new SPListCollection(XDocument.Load(path).Root.Elements("list").Select(e => new SPList(e)));
        }

        #region Public Properties
        /// <summary>
        /// The lists of the site.
        /// </summary>
        public SPListCollection Lists
        {
            get { return _lists; }
        }
        #endregion
    }
}
