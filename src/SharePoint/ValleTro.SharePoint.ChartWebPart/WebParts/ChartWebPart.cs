using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using ValleTro.SharePoint.General.Cache;
using ValleTro.SharePoint.General.Logging;
using ValleTro.SharePoint.Visifire;
using ValleTro.SharePoint.WebParts.ToolParts;

namespace ValleTro.SharePoint.WebParts
{
    /// <summary>
    /// Shows a Visifire chart of the items of the list view selected with ColumnSelectorToolPart.
    /// </summary>
    public class ChartWebPart : WebPart
    {
        #region Private Member Variables
        private const string SCRIPT_URL = "/_layouts/ValleTro.SharePoint.Visifire/Visifire.js";
        private const string NO_SELECTION_TEXT = "Edit this web part to select a list, a view and the columns of the chart.";

        private string _columnSelectorXml;
        #endregion

        #region Public Properties
        /// <summary>
        /// The ColumnSelector serialized as XML; null until a selection is applied.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared), WebBrowsable(false)]
        public string ColumnSelectorXml
        {
            get { return _columnSelectorXml; }
            set { _columnSelectorXml = value; }
        }

        /// <summary>
        /// Key under which this instance caches its chart data points, one entry per user.
        /// </summary>
        internal string CacheKey
        {
            // Includes the web part ID so each instance on a page gets its own entry. The editor
            // deletes this same key on apply.
            get { return GetType().FullName + "_" + ID; }
        }
        #endregion

        #region private helpers

        /// <summary>
        /// Returns the field i.f.f. the view shows it, else throws NoListViewColumnException.
        /// </summary>
        SPField GetViewField(SPList list, SPView view, Guid fieldId)
        {
            SPField field = list.Fields[fieldId];
            // ViewFields holds internal names, so the field's title cannot be used here.
            if (!view.ViewFields.Exists(field.InternalName))
            {
                throw new NoListViewColumnException();
            }
            return field;
        }

        /// <summary>
        /// Builds the chart data points from the items of the selected view: one per item,
        /// or one per label with the Count of its items or the Sum of its series values.
        /// </summary>
        string GetDataPoints(ColumnSelector columnSelector)
        {
            SPList list = SPContext.Current.Web.Lists[columnSelector.ListId];
            SPView view = list.Views[columnSelector.ViewId];
            SPField labelField = GetViewField(list, view, columnSelector.LabelColumnId);
            // With Count, seriesField stays null. It is dereferenced only when count is false.
            bool count = columnSelector.LabelColumnAsSeries &&
                columnSelector.GroupbySeriesType == ColumnSelector.GroupSeriesTypes.Count;
            SPField seriesField = count ? null : GetViewField(list, view, columnSelector.SeriesColumnId);

            Chart chart = new Chart();
            StringBuilder dataPoints = new StringBuilder();
            List<string> labels = new List<string>();
            Dictionary<string, double> values = new Dictionary<string, double>();
            foreach (SPListItem item in list.GetItems(view))
            {
                // A null value gives an empty label. Invariant culture keeps the text the same for
                // every user's locale.
                string label = Convert.ToString(item[labelField.Id], CultureInfo.InvariantCulture);
                if (!columnSelector.LabelColumnAsSeries)
                {
                    dataPoints.Append(chart.GetChartRowAsString(label,
                        Convert.ToString(item[seriesField.Id], CultureInfo.InvariantCulture)));
                    continue;
                }
                // labels keeps first-seen order, since Dictionary enumeration order is not
                // guaranteed.
                if (!values.ContainsKey(label))
                {
                    labels.Add(label);
                    values[label] = 0;
                }
                // Example: items labelled A, B, A give Count A=2, B=1. With series values 3, 5, 4,
                // Sum gives A=7, B=5. Empty values add 0.
                values[label] += count ? 1 : Convert.ToDouble(item[seriesField.Id], CultureInfo.InvariantCulture);
            }
            foreach (string label in labels)
            {
                dataPoints.Append(chart.GetChartRowAsString(label, values[label].ToString(CultureInfo.InvariantCulture)));
            }
            return dataPoints.ToString();
        }

        /// <summary>
        /// Returns the chart HTML for the selection, its data points cached under CacheKey for the current user,
        /// as the items that a user reads are trimmed to that user's rights.
        /// </summary>
        string GetChartHtml()
        {
            if (_columnSelectorXml == null)
            {
                return NO_SELECTION_TEXT;
            }
            ConcurrentDictionary<string, string> dataPointsByUser =
                CacheManager.Instance.Get(CacheKey) as ConcurrentDictionary<string, string>;
            if (dataPointsByUser == null)
            {
                dataPointsByUser = new ConcurrentDictionary<string, string>();
                CacheManager.Instance.Add(CacheKey, dataPointsByUser);
            }
            string dataPoints;
            // A miss rebuilds only this user's points. ApplyChanges deletes the whole key, which
            // clears every user's entry.
            if (!dataPointsByUser.TryGetValue(Context.User.Identity.Name, out dataPoints))
            {
                using (StringReader stringReader = new StringReader(_columnSelectorXml))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ColumnSelector));
                    dataPoints = GetDataPoints((ColumnSelector)serializer.Deserialize(stringReader));
                }
                dataPointsByUser[Context.User.Identity.Name] = dataPoints;
            }
            return new Chart().GetVisifireHTML(Chart.ChartTypes.Column, new Chart.ChartParameters(ClientID), dataPoints);
        }
        #endregion

        #region WebPart overrides

        /// <summary>
        /// Returns the ColumnSelectorToolPart editing ColumnSelectorXml.
        /// </summary>
        public override EditorPartCollection CreateEditorParts()
        {
            // The name must match ColumnSelectorXml, which the editor reads and writes by
            // reflection.
            ColumnSelectorToolPart toolPart = new ColumnSelectorToolPart("ColumnSelectorXml");
            toolPart.ID = ID + "_ColumnSelectorToolPart";
            // Shares the key so that applying changes clears this part's cached data points.
            toolPart.CacheKey = CacheKey;
            return new EditorPartCollection(new EditorPart[] { toolPart });
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "Visifire", SCRIPT_URL);
            try
            {
                // Built in PreRender and added as a child, so Render only needs RenderChildren. On
                // failure the error is logged and no chart is added.
                Controls.Add(new LiteralControl(GetChartHtml()));
            }
            catch (Exception ex)
            {
                UILogging.WriteError(this,
                    string.Format("Exception in OnPreRender for {0}. Error was: \"{1}\"",
                        this.GetType().Namespace, ex.Message),
                       ex.Message,
                       EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
            }
        }

        /// <summary>
        /// Renders the chart or the error only; the hosting page renders the chrome.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
        #endregion
    }
}
