/*
 * Lets a user pick a SharePoint list, one of its views, a label column and either a numeric series
 * column or a group-by aggregate, and stores those choices as an XML-serialized ColumnSelector
 * string in a named property of the edited web part. CreateChildControls builds a table of
 * controls, inside an UpdatePanel when partial rendering is on, and OnInit then fills the
 * drop-downs from the current web. Changing the list reloads its views and columns. SyncChanges
 * reads the stored XML back into the controls, while ApplyChanges reads the selected GUIDs, writes
 * the XML through reflection and deletes the cache entry named by CacheKey. Failures are logged
 * through UILogging against _container instead of being thrown, so _container must exist before
 * any loader runs.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using ValleTro.SharePoint.General.Cache;
using ValleTro.SharePoint.General.Logging;
using ValleTro.SharePoint.General.Helpers;

namespace ValleTro.SharePoint.WebParts.ToolParts
{
    /// <summary>
    /// Implements INamingContainer so the fixed child IDs such as "ddlLists" are made unique for
    /// each tool part instance on the page.
    /// </summary>
    public class ColumnSelectorToolPart : EditorPart, INamingContainer
    {
        #region Private Member Variables
        private const int EVENT_ID = 199;

        /// <summary>
        /// Name of the web part property that holds the serialized ColumnSelector; SyncChanges
        /// reads it and ApplyChanges writes it, both by reflection.
        /// </summary>
        string _propertyName;
        /// <summary>
        /// Receives the control table and is passed to every UILogging call; it is either the
        /// UpdatePanel's ContentTemplateContainer or the same plain Control as _parent.
        /// </summary>
        Control _container;
        /// <summary>
        /// Outermost control, added to Controls in CreateChildControls and rendered by
        /// RenderContents.
        /// </summary>
        Control _parent;
        #endregion

        #region Protected Controls

        /// <summary>
        /// Item values are list ID GUID strings, which LoadViewData and LoadColumnData parse back
        /// with new Guid.
        /// </summary>
        protected DropDownList ddlLists;

        /// <summary>
        /// Item values are view ID GUID strings, and the list's default view is preselected.
        /// </summary>
        protected DropDownList ddlViews;

        /// <summary>
        /// Holds non-hidden, filterable fields of the selected list, valued by field ID.
        /// </summary>
        protected DropDownList ddlLabelColumns;

        /// <summary>
        /// When checked, the label column is grouped and the group-by cell is shown, and
        /// ApplyChanges stores a GroupbySeriesType.
        /// </summary>
        protected CheckBox chkUseLabelAsSeries;

        /// <summary>
        /// Holds only non-hidden Integer, Number and Currency fields of the selected list.
        /// </summary>
        protected DropDownList ddlSeriesColumns;

        /// <summary>
        /// DropDownList to assign an aggregate type to the Series column.
        /// </summary>
        protected DropDownList ddlGroupByType;

        /// <summary>
        /// HtmlTableCell instance containing ddlSeriesColumns and ddlGroupByType 
        /// </summary>
        protected HtmlTableCell cellSeries;

        /// <summary>
        /// HtmlTableCell container for the ddlGroupByType list.
        /// </summary>
        protected HtmlTableCell cellGroupBy;
        #endregion

        /// <summary>
        /// Predicate passed to LoadColumnData; FilterLabelColumns and FilterSeriesColumns both
        /// match this signature.
        /// </summary>
        delegate bool ColumnFilter(SPField field);

        #region public properties
        /// <summary>
        /// Initializes a new instance of the class specifying the serialized property name.
        /// </summary>
        /// <param name="propertyName">Name of serialized property storing state.</param>
        public ColumnSelectorToolPart(string propertyName)
        {
            _propertyName = propertyName;
        }

        /// <summary>
        /// Storage location for cached item;
        /// </summary>
        internal string CacheKey { get; set; }
        #endregion

        #region private helpers

        /// <summary>
        /// Wrapper to get a property value of this instance.
        /// </summary>
        /// <param name="target">Instance of object having a property.</param>
        /// <param name="name">Name of the property for which the value is returned.</param>
        /// <returns>Object value for the specified property.</returns>
        object GetPropertyValue(object target, string name)
        {
            // Stays null when the property exists but holds no value, and SyncChanges then does
            // nothing.
            object value = null;
            try
            {
                // GetProperty returns null when there is no public property with this name, so the
                // next line throws and the catch below runs.
                PropertyInfo propertyInfo = target.GetType().GetProperty(name);
                value = propertyInfo.GetValue(target, null);
            }
            catch (Exception ex)
            {
                UILogging.WriteError(_container,
                     string.Format("Exception in GetPropertyValue for {0}. Error was: \"{1}\"",
                          this.GetType().Namespace, ex.Message),
                          string.Format("Error retrieving property value for \"{0}\".", name),
                          EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
                
                // This sentinel is not null, so SyncChanges still tries to deserialize it; the
                // XmlSerializer then throws, and that error is logged in SyncChanges' own catch.
                return "##error##";
            }
            
            return value;
        }
        
        /// <summary>
        /// Sets value for the specified property name.
        /// </summary>
        /// <param name="target">Instance of object having a property.</param>
        /// <param name="name">Name of the property for which the value is set.</param>
        /// <param name="value">Value to assign to the specified property.</param>
        void SetPropertyValue(object target, string name, object value)
        {
            try
            {
                // A missing property, a read-only one or one whose type does not accept the given
                // value ends in the catch below. The error is only logged, so ApplyChanges still
                // deletes the cache entry and returns true.
                PropertyInfo propertyInfo = target.GetType().GetProperty(name);
                propertyInfo.SetValue(target, value, null);
            }
            catch (Exception ex)
            {
                UILogging.WriteError(_container,
                     string.Format("Exception in SetPropertyValue for {0}. Error was: \"{1}\"",
                          this.GetType().Namespace, ex.Message),
                          string.Format("Error saving property value for \"{0}\".", name),
                          EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
            }
        }

        /// <summary>
        /// Loads Lists data for current SPWeb context.
        /// </summary>
        void LoadListData()
        {
            ddlLabelColumns.Items.Clear();
            try
            {
                SPListCollection lists = SPContext.Current.Web.Lists;
                // Limits enumeration to lists the current user has permission to see.
                lists.ListsForCurrentUser = true;
                List<ListItem> data = new List<ListItem>();
                foreach (SPList list in lists)
                {
                    // Hidden lists are never offered.
                    if (!list.Hidden)
                    {
                        data.Add(new ListItem(list.Title, list.ID.ToString()));
                    }
                }
                // When no visible list exists, SortAndBind binds nothing and the drop-down keeps
                // its existing items.
                SortAndBind(data, ddlLists);   
            }
            catch (Exception ex)
            {
                UILogging.WriteError(_container,
                    string.Format("Exception in LoadListData for {0}. Error was: \"{1}\"",
                        this.GetType().Namespace, ex.Message),
                       "Error loading List items",
                       EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
                return;
            }
        }

        /// <summary>
        /// Loads Views data for current SPWeb context.
        /// </summary>
        void LoadViewData()
        {
            // Cleared first, so a list without visible views leaves this drop-down empty, because
            // SortAndBind skips empty data.
            ddlViews.Items.Clear();
            try
            {
                // With no list selected the views stay empty.
                if (ddlLists.SelectedItem != null)
                {
                    // A lookup or GUID parse failure here is caught below and only logged.
                    SPList list = SPContext.Current.Web.Lists[new Guid(ddlLists.SelectedValue)];
                    if (list != null)
                    {
                        List<ListItem> data = new List<ListItem>();
                        foreach (SPView view in list.Views)
                        {
                            ListItem item;
                            if (!view.Hidden)
                            {
                                item = new ListItem(view.Title, view.ID.ToString());
                                // The Selected flag is not carried over by data binding;
                                // SortAndBind reads it from this ListItem to set the selected
                                // index.
                                item.Selected = view.DefaultView;
                                data.Add(item);
                            }
                        }
                        SortAndBind(data, ddlViews);
                    }
                }
            }
            catch (Exception ex)
            {
                UILogging.WriteError(_container,
                    string.Format("Exception in LoadViewData for {0}. Error was: \"{1}\"",
                        this.GetType().Namespace, ex.Message),
                       "Error loading View items",
                       EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
                return;
            }
        }

        /// <summary>
        /// Filter method LoadColumnData to return appropriate columns. 
        /// All not-hidden fields are returned.  Additionally, all Filterable 
        /// columns (not text fields) are returned.
        /// </summary>
        /// <param name="field">The SPField to evaluate</param>
        /// <returns>True i.f.f. field is appropriate for the unique values column.</returns>
        bool FilterLabelColumns(SPField field)
        {
            return !field.Hidden && field.Filterable;
        }

        /// <summary>
        /// Filter method LoadColumnData to return appropriate columns. 
        /// </summary>
        /// <param name="field">The SPField to evaluate</param>
        /// <returns>True i.f.f. field is appropriate for chart series.</returns>
        bool FilterSeriesColumns(SPField field)
        {
            bool useColumn = false;
            // Only Integer, Number and Currency fields qualify as a series; every other type falls
            // to default and is rejected.
            switch (field.Type)
            {
                case SPFieldType.Integer:
                case SPFieldType.Number:
                case SPFieldType.Currency:
                    useColumn = true;
                    break;
                default:
                    break;
            }
            return !field.Hidden && useColumn;
        }

        /// <summary>
        /// Loads column data into the specified list based on specified filter.
        /// </summary>
        /// <param name="columnList"></param>
        /// <param name="filter"></param>
        void LoadColumnData(DropDownList columnList, ColumnFilter filter)
        {
            // Cleared even when the lookup below fails, so a failed load leaves an empty drop-down
            // rather than the columns of another list.
            columnList.Items.Clear();
            try
            {
                if (ddlLists.SelectedItem != null)
                {
                    SPList list = SPContext.Current.Web.Lists[new Guid(ddlLists.SelectedValue)];
                    if (list != null)
                    {
                        List<ListItem> data = new List<ListItem>();
                        string text;
                        foreach (SPField field in list.Fields)
                        {
                            if (!filter(field))
                            {
                                continue;
                            }

                            text = field.Title;
                            // AuthoringInfo is appended after a space to tell apart fields that
                            // share a title: title "Amount" with AuthoringInfo "(x)" shows as
                            // "Amount (x)".
                            if (!string.IsNullOrEmpty(field.AuthoringInfo))
                            {
                                text += " " + field.AuthoringInfo;
                            }
                            // The value is the field ID that ApplyChanges stores as LabelColumnId
                            // or SeriesColumnId.
                            data.Add(new ListItem(text, field.Id.ToString()));
                        }
                        SortAndBind(data, columnList);
                    }
                }
            }
            catch (Exception ex)
            {
                UILogging.WriteError(_container,
                    string.Format("Exception in LoadColumnData for {0}. Error was: \"{1}\"",
                        this.GetType().Namespace, ex.Message),
                       "Error loading Column items",
                       EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
                return;
            }
        }
        
        /// <summary>
        /// Binds array of valid types to the GroupByType DropDown.
        /// </summary>
        void LoadGroupByData()
        {
            ddlGroupByType.Items.Clear();
            // The enum names ("Count", "Sum") serve as both text and value, so SelectedValue can
            // be given straight to Enum.Parse and matches GroupbySeriesType.ToString() in
            // SyncChanges.
            ddlGroupByType.DataSource = Enum.GetNames(typeof(ColumnSelector.GroupSeriesTypes));
            ddlGroupByType.DataBind();
        }

        /// <summary>
        /// Sorts items by Text, binds them and selects the first item flagged Selected. Binding
        /// through DataTextField and DataValueField creates fresh items, so the flag has to be
        /// turned into an index afterwards. When no item is flagged, FindIndex returns -1, which
        /// clears the selection.
        /// </summary>
        void SortAndBind(List<ListItem> data, DropDownList dropdownList)
        {
            // Empty data is left unbound, keeping whatever the caller cleared or left in the
            // drop-down.
            if (data.Count > 0)
            {
                data.Sort(
                    delegate(ListItem item, ListItem compareToItem)
                    {
                        // Uses the culture-sensitive string.CompareTo, so the order follows the
                        // current culture.
                        return item.Text.CompareTo(compareToItem.Text);
                    }
                );
                dropdownList.DataSource = data;
                dropdownList.DataTextField = "Text";
                dropdownList.DataValueField = "Value";
                dropdownList.DataBind();
                dropdownList.SelectedIndex = data.FindIndex(delegate(ListItem item) { return item.Selected; });
            }
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Views and both column lists all depend on ddlLists.SelectedValue, so all three are
        /// reloaded when the list changes.
        /// </summary>
        protected void ddlLists_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadViewData();
            LoadColumnData(ddlLabelColumns, FilterLabelColumns);
            LoadColumnData(ddlSeriesColumns, FilterSeriesColumns);
        }

        protected void chkUseLabelAsSeries_CheckedChanged(object sender, EventArgs e)
        {
            ToggleControlVisibility();
        }

        protected void ddlGroupByType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ColumnSelector.GroupSeriesTypes selectedValue =
                (ColumnSelector.GroupSeriesTypes)Enum.Parse(typeof(ColumnSelector.GroupSeriesTypes),
                 ddlGroupByType.SelectedValue);
            // A Count needs no numeric column, so the series cell is shown only for other
            // aggregates such as Sum. ApplyChanges likewise skips the series column for Count.
            bool useSeriesControl = selectedValue != ColumnSelector.GroupSeriesTypes.Count ? true : false;
            cellSeries.Visible = useSeriesControl;
        }

        /// <summary>
        /// Assigns to container the markup for user-interacting UI controls.
        /// </summary>
        void CreateContainer()
        {
            // GetCurrent returns null when the page has no ScriptManager; the code then falls back
            // to a plain container.
            ScriptManager sm = ScriptManager.GetCurrent(this.Page);
            if (sm != null && sm.EnablePartialRendering)
            {
                // Controls go into the panel's ContentTemplateContainer, so the AutoPostBack
                // drop-downs and checkbox refresh only the panel, while the panel itself becomes
                // the rendered parent.
                UpdatePanel panel = new UpdatePanel();
                _container = panel.ContentTemplateContainer;
                _parent = panel;
                return;
            }
            // Without partial rendering, one plain Control acts as both container and parent.
            _container = new Control();
            _parent = _container;
        }

        /// <summary>
        /// Must run after CreateContainer, because it adds the finished table to _container.
        /// </summary>
        void CreateControls()
        {
            //list
            ddlLists = new DropDownList();
            // Fixed IDs let view state and posted values map back to the same controls on each
            // request, which the change events depend on.
            ddlLists.ID = "ddlLists";
            // AutoPostBack makes a new list choice post back at once, so the handler can reload
            // views and columns.
            ddlLists.AutoPostBack = true;
            ddlLists.SelectedIndexChanged += new EventHandler(ddlLists_SelectedIndexChanged);

            //view
            ddlViews = new DropDownList();
            ddlViews.ID = "ddlViews";

            //label column
            ddlLabelColumns = new DropDownList();
            ddlLabelColumns.ID = "ddlLabelColumns";

            //series column
            ddlSeriesColumns = new DropDownList();
            ddlSeriesColumns.ID = "ddlSeriesColumns";
            cellSeries = new HtmlTableCell();
            cellSeries.ID = "cellSeries";

            //checkbox
            chkUseLabelAsSeries = new CheckBox();
            chkUseLabelAsSeries.ID = "chkUseLabelAsSeries";
            chkUseLabelAsSeries.Text = "Use label column for series (Enable Grouping)";
            chkUseLabelAsSeries.Checked = false;
            chkUseLabelAsSeries.AutoPostBack = true;
            chkUseLabelAsSeries.CheckedChanged += new EventHandler(chkUseLabelAsSeries_CheckedChanged);

            //group by column
            ddlGroupByType = new DropDownList();
            ddlGroupByType.ID = "ddlGroupByType";
            ddlGroupByType.AutoPostBack = true;
            ddlGroupByType.SelectedIndexChanged += new EventHandler(ddlGroupByType_SelectedIndexChanged);
            cellGroupBy = new HtmlTableCell();
            cellGroupBy.ID = "cellGroupBy";
            // Hidden until ToggleControlVisibility sees the checkbox checked.
            cellGroupBy.Visible = false;

            //table
            HtmlTable table = new HtmlTable();
            table.Attributes.Add("cellspacing", "0");
            table.Attributes.Add("border", "0");
            table.Attributes.Add("style", "border-width:0px;width:100%;border-collapse:collapse;");

            //row 1
            HtmlTableRow row = new HtmlTableRow();
            HtmlTableCell cell = new HtmlTableCell();
            row.Controls.Add(cell);

            // Row 1 holds all four always-visible sections in one cell.
            CreatePropertySection("List", cell, ddlLists);
            CreatePropertySection("View", cell, ddlViews);
            CreatePropertySection("Column for chart label", cell, ddlLabelColumns);
            CreatePropertySection(string.Empty, cell, chkUseLabelAsSeries);
            table.Controls.Add(row);


            //row 2
            row = new HtmlTableRow();
            // Group-by and series each sit in their own cell and row, so either can be hidden as a
            // whole.
            row.Controls.Add(cellGroupBy);
            CreatePropertySection("Group by calculation type", cellGroupBy, ddlGroupByType);
            table.Controls.Add(row);

            //row 3
            row = new HtmlTableRow();
            row.Controls.Add(cellSeries);
            CreatePropertySection("Column for chart series", cellSeries, ddlSeriesColumns);
            table.Controls.Add(row);

            _container.Controls.Add(table);
        }

        /// <summary>
        /// Creates a CSS division containing section title and EditorPart interactive control.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="list"></param>
        void CreatePropertySection(string title, Control container, Control list)
        {
            // With an empty title only the control's group div is added; the checkbox uses this,
            // since it carries its own text.
            HtmlGenericControl div = null;
            if (!string.IsNullOrEmpty(title))
            {
                div = new HtmlGenericControl("div");
                div.Attributes.Add("class", "UserSectionHead");
                div.InnerText = title;
                container.Controls.Add(div);
            }
            div = new HtmlGenericControl("div");
            div.Attributes.Add("class", "UserControlGroup");
            div.Controls.Add(list);
            container.Controls.Add(div);
        }

        /// <summary>
        /// Converts string list item value to GUID identifier.  If invalid, throws InvalidIdentifierException.
        /// </summary>
        /// <param name="list">DropDownList instance to parse selected value.</param>
        /// <returns>GUID identifier matching selected value.</returns>
        Guid GetListIdentifier(DropDownList list)
        {
            // Used for views and columns as well as lists. A non-GUID value, such as an empty
            // selection, throws InvalidIdentifierException, which ApplyChanges catches and logs
            // before returning false.
            if (Common.IsGuid(list.SelectedValue))
            {
                return new Guid(list.SelectedValue);
            }
            else
            {
                throw new InvalidIdentifierException(list.SelectedValue,
                    string.Format("Checking \"{0}\" identifer.", list.ID));
            }
        }

        /// <summary>
        /// Visibility rules: unchecked shows the series cell and hides group-by; checked with Count
        /// hides the series cell; checked with any other aggregate shows it.
        /// </summary>
        void ToggleControlVisibility()
        {
            cellGroupBy.Visible = chkUseLabelAsSeries.Checked;
            if (cellGroupBy.Visible && ddlGroupByType.SelectedValue != null &&
                (ColumnSelector.GroupSeriesTypes)Enum.Parse(typeof(ColumnSelector.GroupSeriesTypes),
                ddlGroupByType.SelectedValue) != ColumnSelector.GroupSeriesTypes.Count)
            {
                cellSeries.Visible = true;
            }
            else
            {
                cellSeries.Visible = false;
            }
            // Needed because the else branch above also hides the series cell when the checkbox is
            // unchecked; this puts it back.
            if (!chkUseLabelAsSeries.Checked)
            {
                cellSeries.Visible = true;
            }
        }
        #endregion

        #region EditorPart overrides

        /// <summary>
        /// Builds the container first, because CreateControls adds to _container, and then adds
        /// _parent as the only direct child.
        /// </summary>
        protected override void CreateChildControls()
        {
            CreateContainer();
            CreateControls();

            Controls.Add(_parent);
            ChildControlsCreated = true;
        }

        /// <summary>
        /// EnsureChildControls must run before loading, since the loaders write into the
        /// drop-downs. No posted selection has been applied yet, so views and columns load for the
        /// list selected by default, and the change handler or SyncChanges reloads them later.
        /// Lists must load before views and columns, because those read ddlLists.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();

            LoadListData();
            LoadViewData();
            LoadColumnData(ddlLabelColumns, FilterLabelColumns);
            LoadColumnData(ddlSeriesColumns, FilterSeriesColumns);
            LoadGroupByData();
        }

        /// <summary>
        /// Overloads SyncChanges to serialize object 
        /// and assign selections to this instance's properties.
        /// </summary>
        public override void SyncChanges()
        {
            EnsureChildControls();
            WebPart webPart = WebPartToEdit;
            if (webPart != null)
            {
                // The property holds the XML string written by ApplyChanges; a null value leaves
                // the controls as OnInit loaded them.
                object prop = GetPropertyValue(webPart, _propertyName);
                if (prop != null)
                {
                    try
                    {
                        ColumnSelector columnSelector = new ColumnSelector();
                        using (StringReader stringReader = new StringReader(prop.ToString()))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(ColumnSelector));
                            columnSelector = serializer.Deserialize(stringReader) as ColumnSelector;
                        }
                        if (columnSelector != null)
                        {
                            // Guid.ToString() yields the same format as the list.ID.ToString()
                            // values bound in LoadListData, so the stored ID matches an item
                            // value.
                            ListItem li = ddlLists.Items.FindByValue(columnSelector.ListId.ToString());
                            int idx;
                            if (li != null)
                            {
                                idx = ddlLists.Items.IndexOf(li);
                                // Views and columns are reloaded only when the stored list differs
                                // from the current selection, and before their stored values are
                                // looked up, because until then they hold the previous list's
                                // items.
                                if (ddlLists.SelectedIndex != idx)
                                {
                                    ddlLists.SelectedIndex = idx;

                                    LoadColumnData(ddlLabelColumns, FilterLabelColumns);
                                    LoadColumnData(ddlSeriesColumns, FilterSeriesColumns);
                                    LoadViewData();
                                }
                            }
                            // Each stored ID is restored only if it is still offered; a deleted or
                            // hidden item, or the Guid.Empty left when a value was never set,
                            // keeps the current selection.
                            li = ddlViews.Items.FindByValue(columnSelector.ViewId.ToString());
                            if (li != null)
                            {
                                ddlViews.SelectedIndex = ddlViews.Items.IndexOf(li);
                            }
                            li = ddlLabelColumns.Items.FindByValue(columnSelector.LabelColumnId.ToString());
                            if (li != null)
                            {
                                ddlLabelColumns.SelectedIndex = ddlLabelColumns.Items.IndexOf(li);
                            }
                            chkUseLabelAsSeries.Checked = columnSelector.LabelColumnAsSeries;

                            li = ddlSeriesColumns.Items.FindByValue(columnSelector.SeriesColumnId.ToString());
                            if (li != null)
                            {
                                ddlSeriesColumns.SelectedIndex = ddlSeriesColumns.Items.IndexOf(li);
                            }
                            li = ddlGroupByType.Items.FindByValue(columnSelector.GroupbySeriesType.ToString());
                            if (li != null)
                            {
                                ddlGroupByType.SelectedIndex = ddlGroupByType.Items.IndexOf(li);
                            }
                            // Runs after the checkbox and group-by type are restored, because the
                            // visibility rules read both.
                            ToggleControlVisibility();

                        }
                    }
                    catch (Exception ex)
                    {
                        UILogging.WriteError(_container,
                            string.Format("Exception in SyncChanges for {0}. Error was: \"{1}\"",
                                this.GetType().Namespace, ex.Message),
                               "Error synchronizing property changes.",
                               EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
                        return;
                    }
                } 
            }
        }

        /// <summary>
        /// Overloads ApplyChanges to to serialize object 
        /// and apply new changes back to the web part.
        /// </summary>
        /// <returns>bool</returns>
        public override bool ApplyChanges()
        {
            EnsureChildControls();
            WebPart webPart = WebPartToEdit;
            // List, view and label column are required; if any is missing nothing is saved and
            // false is returned.
            if (ddlLists.SelectedItem != null && ddlViews.SelectedItem != null && ddlLabelColumns.SelectedItem != null)
            {
                try
                {
                    ColumnSelector columnSelector = new ColumnSelector();
                    columnSelector.ListId = GetListIdentifier(ddlLists);
                    columnSelector.ViewId = GetListIdentifier(ddlViews);
                    columnSelector.LabelColumnId = GetListIdentifier(ddlLabelColumns);
                    columnSelector.LabelColumnAsSeries = chkUseLabelAsSeries.Checked;

                    // Without grouping a series column is required; with grouping a series column
                    // is stored only for aggregates other than Count, leaving SeriesColumnId as
                    // Guid.Empty for Count.
                    if (!columnSelector.LabelColumnAsSeries)
                    {
                        columnSelector.SeriesColumnId = GetListIdentifier(ddlSeriesColumns);
                    }
                    else
                    {
                        ColumnSelector.GroupSeriesTypes selectedValue =
                            (ColumnSelector.GroupSeriesTypes)Enum.Parse(typeof(ColumnSelector.GroupSeriesTypes),
                            ddlGroupByType.SelectedValue);
                        if (selectedValue != ColumnSelector.GroupSeriesTypes.Count)
                        {
                            columnSelector.SeriesColumnId = GetListIdentifier(ddlSeriesColumns);
                        }
                        // When not grouping, GroupbySeriesType keeps its default, the first enum
                        // member Count.
                        columnSelector.GroupbySeriesType = selectedValue;
                    }

                    using (StringWriter stringWriter = new StringWriter())
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ColumnSelector));
                        serializer.Serialize(stringWriter, columnSelector);
                        // The XML text replaces the web part property, which SyncChanges later
                        // deserializes with the same ColumnSelector type.
                        SetPropertyValue(webPart, _propertyName, stringWriter.ToString());
                        //clear cache entry
                        CacheManager.Instance.Delete(CacheKey);
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    UILogging.WriteError(_container,
                        string.Format("Exception in ApplyChanges for {0}. Error was: \"{1}\"",
                            this.GetType().Namespace, ex.Message),
                           "Error applying property changes.",
                           EventId.ColumnSelectorEvents, CategoryId.ColumnSelectorWebPart, ErrorLevel.Critical);
                }
            }
            return false;
        }

        /// <summary>
        /// Renders _parent, which holds either the UpdatePanel or the plain container with the
        /// table.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            _parent.RenderControl(writer);
        }
        #endregion
    }
}
