/*
 * Checks the HTML that Chart builds for a Visifire chart. That HTML is a div container whose id
 * comes from the client ID with some characters replaced, holding a script that creates the
 * Visifire object and gives it chart XAML in a single-quoted JavaScript string. The tests fix the
 * XAML template for each chart type and how ChartParameters reach it. They also check the XML
 * escaping of labels and the script escaping of the whole XAML, and that GetVisifireHTML equals
 * GetVisifireContainer formatted with GetVisifireScript.
 */
using ValleTro.SharePoint.Visifire;
using Xunit;

namespace ValleTro.SharePoint.Tests
{
    /// <summary>
    /// Jobs 7 and 8: the Visifire chart HTML, container and script.
    /// </summary>
    public class ChartTests
    {
        [Fact]
        public void GetVisifireHTML_WithAddedRows_WrapsPieXamlScriptInContainer()
        {
            Chart chart = new Chart();
            chart.AddChartRowText("North", "2");
            chart.AddChartRowText("South", "1");

            // The client ID "ctl00$wp-1" is expected as "ctl00$wp_1": the hyphen becomes an
            // underscore while the dollar sign stays, and giving no size yields 200 by 100.
            string html = chart.GetVisifireHTML(Chart.ChartTypes.Pie, new Chart.ChartParameters("ctl00$wp-1"));

            // The same id names the div, the script variables and the chart element, and the 200
            // by 100 size also appears in the Visifire constructor call.
            Assert.StartsWith("<div id='ctl00$wp_1' align='center'><script language='javascript' type='text/javascript'>" +
                "var vChartctl00$wp_1 = new Visifire('/_layouts/ValleTro.SharePoint.Visifire/SL.Visifire.Charts.xap', 'Chartctl00$wp_1', 200, 100);", html);
            Assert.EndsWith("vChartctl00$wp_1.setDataXml(chartXmlctl00$wp_1);vChartctl00$wp_1.render('ctl00$wp_1');</script></div>", html);
            Assert.Contains("<vc:DataSeries RenderAs=\"Pie\" AxisYType=\"Primary\" >", html);
            // With no data-point string, the rows added with AddChartRowText form the series in
            // the order they were added, each with label font size 12.
            Assert.Contains("<vc:DataPoint AxisXLabel=\"North\" YValue=\"2\" LabelFontSize=\"12\"/>" +
                "<vc:DataPoint AxisXLabel=\"South\" YValue=\"1\" LabelFontSize=\"12\"/>", html);
            // Default parameters give 3D, animation and the VisiBlue color set.
            Assert.Contains("Width=\"200\" Height=\"100\" BorderThickness=\"0\" View3D=\"True\" AnimationEnabled=\"True\" Watermark=\"False\" Theme=\"Theme1\" ColorSet=\"VisiBlue\">", html);
        }

        [Fact]
        public void GetVisifireHTML_WithDataPoints_UsesBarTemplateAndParameters()
        {
            Chart chart = new Chart();
            chart.AddChartRowText("Ignored", "9");
            Chart.ChartParameters parameters = new Chart.ChartParameters("wp", 50, 500);
            parameters.View3D = false;
            parameters.ChartGrid = false;
            parameters.ChartColor = Chart.ChartColors.Different;
            parameters.ChartTitle = "Sales & <Costs>";
            parameters.TitleX = "Region";
            parameters.TitleY = "Amount \"USD\"";

            // A data-point string passed here takes the place of the rows added with
            // AddChartRowText, so "Ignored" must not appear.
            string html = chart.GetVisifireHTML(Chart.ChartTypes.StackedBar, parameters, chart.GetChartRowAsString("A", "1"));

            // A requested width of 50 is expected to come out as 200, while the height of 500 is
            // kept.
            Assert.Contains("'Chartwp', 200, 500);", html);
            Assert.Contains("Width=\"200\" Height=\"500\" BorderThickness=\"0\" View3D=\"False\" AnimationEnabled=\"True\" Watermark=\"False\" Theme=\"Theme1\" >", html);
            // ChartColors.Different is expected to leave out the ColorSet attribute altogether.
            Assert.DoesNotContain("ColorSet", html);
            // Titles are XML-encoded: ampersand and angle brackets in the chart title, double
            // quotes in the Y-axis title.
            Assert.Contains("<vc:Title Text=\"Sales &amp; &lt;Costs&gt;\" />", html);
            Assert.Contains("<vc:Axis  Title=\"Region\">", html);
            // ChartGrid false gives a grid element with Enabled False rather than no grid element.
            Assert.Contains("<vc:ChartGrid Enabled=\"False\" />", html);
            Assert.Contains("<vc:Axis Interval=\"1\" Title=\"Amount &quot;USD&quot;\">", html);
            Assert.Contains("<vc:DataSeries RenderAs=\"StackedBar\" AxisYType=\"Primary\" >", html);
            Assert.Contains("AxisXLabel=\"A\" YValue=\"1\"", html);
            Assert.DoesNotContain("Ignored", html);
        }

        [Fact]
        public void GetVisifireHTML_EscapesLabelsForXamlAndXamlForScript()
        {
            Chart chart = new Chart();

            string row = chart.GetChartRowAsString("<b>O'Neil & Co</b>", "C:\\1");
            string html = chart.GetVisifireHTML(Chart.ChartTypes.Column, new Chart.ChartParameters("wp"), row + "<x a='1'/>");

            // GetChartRowAsString XML-encodes the label, apostrophe included, but leaves the value
            // as given, so "C:\1" keeps its single backslash.
            Assert.Equal("<vc:DataPoint AxisXLabel=\"&lt;b&gt;O&apos;Neil &amp; Co&lt;/b&gt;\" YValue=\"C:\\1\" LabelFontSize=\"12\"/>", row);
            // In the HTML the XAML sits in a single-quoted script string, so each backslash is
            // doubled and "C:\1" reads "C:\\1".
            Assert.Contains("AxisXLabel=\"&lt;b&gt;O&apos;Neil &amp; Co&lt;/b&gt;\" YValue=\"C:\\\\1\"", html);
            // A passed data-point string is not XML-encoded, but its apostrophes are escaped for
            // the script string.
            Assert.Contains("<x a=\\'1\\'/>", html);
            Assert.Contains("<\\/vc:Chart>';", html);
            // Every "</" is written as "<\/", so no closing tag inside the string can end the
            // surrounding script element early.
            Assert.DoesNotContain("</vc:", html);
        }

        [Fact]
        public void GetVisifireContainerAndScript_ComposeTheHtml()
        {
            Chart chart = new Chart();
            chart.AddChartRowText("North", "2");
            // A space in the client ID is also replaced by an underscore.
            Chart.ChartParameters parameters = new Chart.ChartParameters("ctl00$wp 1", 300, 200);
            string dataPoints = chart.GetChartRowAsString("South", "1");

            string container = chart.GetVisifireContainer(parameters);

            // The container is a format string whose {0} takes the script.
            Assert.Equal("<div id='ctl00$wp_1' align='center'>{0}</div>", container);
            // For both overloads, the full HTML must equal the container filled with the script,
            // so the three methods have to stay in step.
            Assert.Equal(chart.GetVisifireHTML(Chart.ChartTypes.Line, parameters),
                string.Format(container, chart.GetVisifireScript(Chart.ChartTypes.Line, parameters)));
            Assert.Equal(chart.GetVisifireHTML(Chart.ChartTypes.Area, parameters, dataPoints),
                string.Format(container, chart.GetVisifireScript(Chart.ChartTypes.Area, parameters, dataPoints)));
            Assert.StartsWith("<script", chart.GetVisifireScript(Chart.ChartTypes.Area, parameters, dataPoints));
        }
    }
}
