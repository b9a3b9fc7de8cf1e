/*
 * Drives the chart web part and its editor on a served page through WebPartPage, which picks
 * drop-down options, sets the label-as-series checkbox, posts back and presses OK. It then reads
 * the chart points as label=value strings. The tests share one site through the class fixture, so
 * a selection saved by one test is still there for the next. Together they check per-item charts,
 * Count and Sum grouping, how the editor reloads its choices, that the saved selection and the
 * cached chart follow each apply, and that errors appear in the page.
 */
using Xunit;

namespace ValleTro.SharePoint.Tests
{
    /// <summary>
    /// Jobs 1 to 6: the chart web part and its tool part on the page served by stubs/SharePoint/serve,
    /// over the site in stubs/SharePoint/site/App_Data/site.xml.
    /// </summary>
    public class ChartWebPartTests : IClassFixture<ServeFixture>
    {
        #region Private Members
        /// <summary>
        /// Expected points for Units by Title over All Items: one point per item in list order,
        /// because no grouping is chosen.
        /// </summary>
        private static readonly string[] _unitsByTitle = { "Order 1=3", "Order 2=5", "Order 3=2" };
        private readonly ServeFixture _serve;
        #endregion

        public ChartWebPartTests(ServeFixture serve)
        {
            _serve = serve;
        }

        /// <summary>
        /// Chooses Sales, sets the label-as-series checkbox to group, and posts back both controls
        /// so the editor reloads the views and columns and shows the cells that fit the checkbox.
        /// </summary>
        private WebPartPage OpenSales(bool group)
        {
            return WebPartPage.Open(_serve.Url).Select("ddlLists", "Sales").Check(group).PostBack("ddlLists")
                .PostBack("chkUseLabelAsSeries");
        }

        private WebPartPage ApplyUnitsByTitle(string view)
        {
            // Without grouping, ChartWebPart.GetDataPoints writes one point per item, with Title
            // as label and Units as value; both columns must be in the chosen view.
            return OpenSales(false).Select("ddlViews", view).Select("ddlLabelColumns", "Title")
                .Select("ddlSeriesColumns", "Units").Ok();
        }

        [Fact]
        public void Apply_ChartsTheItemsOfTheView()
        {
            WebPartPage page = ApplyUnitsByTitle("All Items");

            Assert.Equal(_unitsByTitle, page.Points);
            Assert.Contains("<script src=\"/_layouts/ValleTro.SharePoint.Visifire/Visifire.js\"", page.Html);
            Assert.Contains("<div id='ChartWebPart1' align='center'><script", page.Html);
            Assert.Contains("RenderAs=\"Column\"", page.Html);
        }

        [Fact]
        public void Apply_Grouping_CountsOrSumsPerLabel()
        {
            // With Count no series column is chosen: the web part adds 1 per item and never checks
            // a series column against the view. Labels keep the order in which they first appear,
            // so North comes before South.
            WebPartPage page = OpenSales(true).Select("ddlViews", "All Items").Select("ddlLabelColumns", "Region")
                .Select("ddlGroupByType", "Count").Ok();
            Assert.Equal(new[] { "North=2", "South=1" }, page.Points);

            // Sum needs a series column, which the editor shows only after the group type posts
            // back; Amount values are then added up per region.
            page = page.Select("ddlGroupByType", "Sum").PostBack("ddlGroupByType").Select("ddlSeriesColumns", "Amount (USD)").Ok();
            Assert.Equal(new[] { "North=15", "South=20" }, page.Points);
        }

        [Fact]
        public void Editor_ListsViewsAndColumns_ReloadOnListChange()
        {
            WebPartPage page = WebPartPage.Open(_serve.Url).Select("ddlLists", "Contacts").Check(false).PostBack("ddlLists");
            // Contacts offers its two label columns but no series column.
            Assert.Equal(new[] { "Contacts", "Sales" }, page.Options("ddlLists"));
            Assert.Equal(new[] { "All Contacts" }, page.Options("ddlViews"));
            Assert.Equal(new[] { "City", "Name" }, page.Options("ddlLabelColumns"));
            Assert.Empty(page.Options("ddlSeriesColumns"));

            page = page.Select("ddlLists", "Sales").PostBack("ddlLists");
            Assert.Equal(new[] { "All Items", "Regions" }, page.Options("ddlViews"));
            // After switching to Sales, Regions rather than the first option is expected as the
            // selected view.
            Assert.Equal("Regions", page.Selected("ddlViews"));
            Assert.Equal(new[] { "Amount (USD)", "Region", "Title", "Units", "Weight" }, page.Options("ddlLabelColumns"));
            // Only Amount (USD), Units and Weight are offered as series while every column is
            // offered as label; without grouping the series cell shows and the group-by cell
            // hides.
            Assert.Equal(new[] { "Amount (USD)", "Units", "Weight" }, page.Options("ddlSeriesColumns"));
            Assert.False(page.Shows("cellGroupBy"));
            Assert.True(page.Shows("cellSeries"));

            // Checking the box offers Count and Sum; the series cell stays hidden under Count and
            // returns once Sum posts back.
            page = page.Check(true).PostBack("chkUseLabelAsSeries");
            Assert.Equal(new[] { "Count", "Sum" }, page.Options("ddlGroupByType"));
            Assert.False(page.Shows("cellSeries"));
            page = page.Select("ddlGroupByType", "Sum").PostBack("ddlGroupByType");
            Assert.True(page.Shows("cellSeries"));
        }

        [Fact]
        public void Apply_Again_ReplacesTheCachedChart()
        {
            WebPartPage page = ApplyUnitsByTitle("All Items");
            // A newly opened page must show the same points, whether it takes them from the
            // per-user cache or builds them from the saved selection.
            Assert.Equal(_unitsByTitle, WebPartPage.Open(_serve.Url).Points);

            // Applying Weight must replace this user's cached points, or the new page would still
            // show the Units values.
            page.Select("ddlSeriesColumns", "Weight").Ok();
            Assert.Equal(new[] { "Order 1=1.5", "Order 2=2", "Order 3=0.5" }, WebPartPage.Open(_serve.Url).Points);
        }

        [Fact]
        public void Reopen_ShowsTheSavedSelection()
        {
            OpenSales(true).Select("ddlViews", "All Items").Select("ddlLabelColumns", "Region")
                .Select("ddlGroupByType", "Sum").PostBack("ddlGroupByType").Select("ddlSeriesColumns", "Weight").Ok();

            // The editor reloads from ColumnSelectorXml, which is shared personalization, so every
            // control shows the last applied choice.
            WebPartPage page = WebPartPage.Open(_serve.Url);

            Assert.Equal("Sales", page.Selected("ddlLists"));
            Assert.Equal("All Items", page.Selected("ddlViews"));
            Assert.Equal("Region", page.Selected("ddlLabelColumns"));
            Assert.Contains("checked=\"checked\"", page.Html);
            Assert.Equal("Sum", page.Selected("ddlGroupByType"));
            Assert.Equal("Weight", page.Selected("ddlSeriesColumns"));
            // The series cell shows because the group type is Sum.
            Assert.True(page.Shows("cellSeries"));
        }

        [Fact]
        public void Apply_Errors_AreShownOnThePage()
        {
            WebPartPage page = ApplyUnitsByTitle("All Items");

            // Pressing OK on Contacts with no columns chosen is expected to fail with the generic
            // property-change message and keep the earlier Units chart.
            page = page.Select("ddlLists", "Contacts").PostBack("ddlLists").Ok();
            Assert.Equal(new[] { "Error applying property changes." }, page.Errors);
            Assert.Equal(_unitsByTitle, WebPartPage.Open(_serve.Url).Points);

            // Title or Units is missing from the Regions view, so GetViewField throws
            // NoListViewColumnException; OnPreRender catches it and UILogging shows its message in
            // place of the chart, which leaves no points to read.
            page = ApplyUnitsByTitle("Regions");
            Assert.Equal(new[] { new WebParts.NoListViewColumnException().Message }, page.Errors);
            Assert.Empty(page.Points);
        }
    }
}
