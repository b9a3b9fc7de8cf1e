/*
 * Holds one chart's settings: the list, view, label column and series column as GUIDs, plus
 * whether the label column is grouped and with which aggregate. The column selector tool part
 * turns it to and from the XML string stored in a web part property.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using ValleTro.SharePoint.General.Helpers;

namespace ValleTro.SharePoint.WebParts
{
    /// <summary>
    /// XmlSerializer needs the implicit public parameterless constructor and the public read/write
    /// properties below; it ignores the Serializable attribute.
    /// </summary>
    [Serializable()]
    public class ColumnSelector
    {
        #region Private Members
        private Guid _listId;
        private Guid _viewId;
        private Guid _labelColumnId;
        private Guid _seriesColumnId;
        private bool _labelColumnAsSeries;
        private GroupSeriesTypes _groupbySeriesType;
        #endregion

        #region Public Properties
        
        public Guid ListId
        {
            get { return this._listId; }
            set { this._listId = value; }
        }
        
        public Guid ViewId
        {
            get { return this._viewId; }
            set { this._viewId = value; }
        }

        public Guid LabelColumnId
        {
            get { return this._labelColumnId; }
            set { this._labelColumnId = value; }
        }

        /// <summary>
        /// Guid.Empty when grouping with Count, since no series column is needed then.
        /// </summary>
        public Guid SeriesColumnId
        {
            get { return this._seriesColumnId; }
            set { this._seriesColumnId = value; }
        }

        public bool LabelColumnAsSeries
        {
            get { return this._labelColumnAsSeries; }
            set { this._labelColumnAsSeries = value; }
        }

        public GroupSeriesTypes GroupbySeriesType
        {
            get { return this._groupbySeriesType; }
            set { this._groupbySeriesType = value; }
        }

        /// <summary>
        /// Member names appear in the group-by drop-down and are parsed back with Enum.Parse, so
        /// renaming one changes both the UI and the XML values.
        /// </summary>
        public enum GroupSeriesTypes
        {
            /// <summary>
            /// Count has value 0, so an unset GroupbySeriesType means Count.
            /// </summary>
            Count,
            Sum
        }
        #endregion
    }
}
