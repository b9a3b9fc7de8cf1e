/*
 * Builds XAML markup for a Visifire Silverlight chart and wraps it in HTML and JavaScript that
 * render it inside a div. A caller sets up a ChartParameters, supplies data point rows either as
 * one string or by adding them to the instance one at a time, then asks for either the full div
 * plus script or for the container and script separately. Each output path picks a template by
 * chart type and fills its tokens with ReplaceXamlTokens. It then escapes the XAML for a
 * single-quoted JavaScript string and formats it together with an element id cleaned from
 * ParentIdentifier.
 */
using System.Security;
using System.Text;

namespace ValleTro.SharePoint.Visifire
{
    public class Chart
    {
        #region Xaml generation/layout

        /// <summary>
        /// Pie layout has no axis titles or grid tokens, so the TitleX, TitleY and ChartGrid
        /// replacements leave it unchanged, and its legend is switched off.
        /// </summary>
        private const string XAMLTEMPLATE_PIE = "<vc:Chart xmlns:vc=\"clr-namespace:Visifire.Charts;assembly=SLVisifire.Charts\" Width=\"{ChartWidth}\" Height=\"{ChartHeight}\" BorderThickness=\"0\" View3D=\"{View3D}\" AnimationEnabled=\"{AnimationEnabled}\" Watermark=\"False\" Theme=\"Theme1\" {ChartColor}>" +
            "  <vc:Chart.Titles>" +
            "  <vc:Title Text=\"{ChartTitle}\" />" +
            "  </vc:Chart.Titles>" +
            "  " +
            "  <vc:Chart.AxesX>" +
            "    <vc:Axis />" +
            "  </vc:Chart.AxesX>" +
            "  <vc:Chart.AxesY>" +
            "    <vc:Axis />" +
            "  </vc:Chart.AxesY>" +
            "  <vc:Chart.Legends>" +
            "    <vc:Legend Enabled=\"False\"></vc:Legend>" +
            "  </vc:Chart.Legends>" +
            "  <vc:Chart.Series>" +
            "    <vc:DataSeries RenderAs=\"Pie\" AxisYType=\"Primary\" >" +
            "      <vc:DataSeries.DataPoints>" +
            "        {DataPoints}" +
            "      </vc:DataSeries.DataPoints>" +
            "    </vc:DataSeries>" +
            "  </vc:Chart.Series>" +
            "</vc:Chart>";

        /// <summary>
        /// Shared by every non-pie chart type; GetXAMLTemplate fills {GraphType} before the other
        /// tokens, and both axis grids take the same ChartGrid value.
        /// </summary>
        private const string XAMLTEMPLATE_BAR = "<vc:Chart xmlns:vc=\"clr-namespace:Visifire.Charts;assembly=SLVisifire.Charts\" Width=\"{ChartWidth}\" Height=\"{ChartHeight}\" BorderThickness=\"0\" View3D=\"{View3D}\" AnimationEnabled=\"{AnimationEnabled}\" Watermark=\"False\" Theme=\"Theme1\" {ChartColor}>" +
                    "  <vc:Chart.Titles>" +
                    "  <vc:Title Text=\"{ChartTitle}\" />" +
                    "  </vc:Chart.Titles>" +
                    "  " +
                    "  <vc:Chart.AxesX>" +
                    "    <vc:Axis  Title=\"{TitleX}\">" +
                    "      <vc:Axis.Grids>" +
                    "        <vc:ChartGrid Enabled=\"{ChartGrid}\" />" +
                    "      </vc:Axis.Grids>" +
                    "    </vc:Axis>" +
                    "  </vc:Chart.AxesX>" +
                    "  <vc:Chart.AxesY>" +
                    "    <vc:Axis Interval=\"1\" Title=\"{TitleY}\">" +
                    "      <vc:Axis.Grids>" +
                    "        <vc:ChartGrid Enabled=\"{ChartGrid}\" />" +
                    "      </vc:Axis.Grids>" +
                    "    </vc:Axis>" +
                    "  </vc:Chart.AxesY>" +
                    "  <vc:Chart.Series>" +
                    "    <vc:DataSeries RenderAs=\"{GraphType}\" AxisYType=\"Primary\" >" +
                    "      <vc:DataSeries.DataPoints>" +
                    "        {DataPoints}" +
                    "      </vc:DataSeries.DataPoints>" +
                    "    </vc:DataSeries>" +
                    "  </vc:Chart.Series>" +
                    "</vc:Chart>";

        /// <summary>
        /// Takes the already escaped axis label as {0} and the Y value as {1}; the Y value is
        /// inserted as text and not parsed as a number.
        /// </summary>
        private const string DATAPOINTTEMPLATE = "<vc:DataPoint AxisXLabel=\"{0}\" YValue=\"{1}\" LabelFontSize=\"12\"/>";
        #endregion

        #region Xaml to HTML

        #region Tokens for replacement
        /// <summary>
        /// Marks where the script goes inside the div, so that the combined or the container-only
        /// output can be built from one template.
        /// </summary>
        private const string SCRIPT_TAG = "[[script]]";
        #endregion

        /// <summary>
        /// The {0} id here is formatted with the same argument as the {0} in VISIFIRE_SCRIPT, so
        /// render targets this div.
        /// </summary>
        private const string VISIFIRE_HTML = "<div id='{0}' align='center'>" + SCRIPT_TAG + "</div>";
        /// <summary>
        /// Format arguments are {0} the cleaned id, {1} width, {2} height and {3} the XAML already
        /// escaped for a single-quoted string.
        /// </summary>
        private const string VISIFIRE_SCRIPT = "<script language='javascript' type='text/javascript'>var vChart{0} = new Visifire('/_layouts/ValleTro.SharePoint.Visifire/SL.Visifire.Charts.xap', 'Chart{0}', {1}, {2});var chartXml{0}='{3}';vChart{0}.setDataXml(chartXml{0});vChart{0}.render('{0}');</script>";
        #endregion

        #region ChartParameters
        public class ChartParameters
        {
            /// <summary>
            /// The width and height setters clamp to these minimums, and the one-argument
            /// constructor starts at them.
            /// </summary>
            const int MIN_WIDTH = 200;
            const int MIN_HEIGHT = 100;

            private string _parentIdentifier;
            private int _chartWidth;
            private int _chartHeight;

            private ChartColors _chartColor;
            private bool _view3D;
            private bool _animationEnabled;
            private bool _chartGrid;
            private string _chartTitle;

            private string _titleX;
            private string _titleY;

            /// <summary>
            /// Starts with a 200 by 100 chart, the VisiBlue color set, 3D view, animation and grid
            /// turned on, and empty titles.
            /// </summary>
            public ChartParameters(string parentIdentifier) : this(parentIdentifier, MIN_WIDTH, MIN_HEIGHT) { }
            public ChartParameters(string parentIdentifier, int chartWidth, int chartHeight)
            {
                ParentIdentifier = parentIdentifier;
                ChartWidth = chartWidth;
                ChartHeight = chartHeight;
                ChartColor = ChartColors.VisiBlue;
                View3D = true;
                AnimationEnabled = true;
                ChartGrid = true;
                ChartTitle = string.Empty;

                TitleX = string.Empty;
                TitleY = string.Empty;
            }

            /// <summary>
            /// GetClientIdentifier reads this for the div id and script variable names, and it
            /// fails with a null reference if the value is null.
            /// </summary>
            public string ParentIdentifier
            {
                get { return _parentIdentifier; }
                set { _parentIdentifier = value; }
            }

            public int ChartWidth
            {
                get { return _chartWidth; }
                // Values below the minimum are raised to it, e.g. 150 becomes 200, while 200 or
                // more is kept.
                set { _chartWidth = value >= MIN_WIDTH ? value : MIN_WIDTH; }
            }

            public int ChartHeight
            {
                get { return _chartHeight; }
                set { _chartHeight = value >= MIN_HEIGHT ? value : MIN_HEIGHT; }
            }

            /// <summary>
            /// Different leaves out the ColorSet attribute entirely; any other value is written by
            /// its enum name.
            /// </summary>
            public ChartColors ChartColor
            {
                get { return _chartColor; }
                set { _chartColor = value; }
            }

            public bool View3D
            {
                get { return _view3D; }
                set { _view3D = value; }
            }

            public bool AnimationEnabled
            {
                get { return _animationEnabled; }
                set { _animationEnabled = value; }
            }

            public bool ChartGrid
            {
                get { return _chartGrid; }
                set { _chartGrid = value; }
            }

            public string ChartTitle
            {
                get { return _chartTitle; }
                set { _chartTitle = value; }
            }

            public string TitleX
            {
                get { return _titleX; }
                set { _titleX = value; }
            }

            public string TitleY
            {
                get { return _titleY; }
                set { _titleY = value; }
            }
        }
        #endregion

        #region Chart Enums
        public enum ChartColors
        {
            Different,
            VisiAqua,
            VisiBlue,
            VisiGray,
            VisiGreen,
            VisiOrange,
            VisiRed,
            VisiViolet
        }

        public enum ChartTypes
        {
            /// <summary>
            /// Every member except Pie is written by its name as the RenderAs value of the bar
            /// template.
            /// </summary>
            Area,
            Column,
            Line,
            Pie,
            StackedBar
        }
        #endregion
        /// <summary>
        /// Stays null until the first AddChartRowText; rows then build up on this instance, and the
        /// overloads without a dataPoints argument use all of them.
        /// </summary>
        private StringBuilder _chartRowText;

        #region chart row function
        /// <summary>
        /// Appends a datapoint row to the rows used by the overloads without a dataPoints argument
        /// </summary>
        public void AddChartRowText(string axisXLabel, string yValue)
        {
            // Created lazily, so an instance that never adds rows yields an empty data point list
            // through GetChartRowText.
            if (_chartRowText == null)
                _chartRowText = new StringBuilder();

            _chartRowText.Append(GetChartRowAsString(axisXLabel, yValue));
        }

        /// <summary>
        /// Returns a new string datapoint row to pass into GetVisifireHTML
        /// </summary>
        public string GetChartRowAsString(string axisXLabel, string yValue)
        {
            // Both values go through SecurityElement.Escape, so XML-special characters become
            // entities, e.g. "R&D" becomes "R&amp;D" and the XAML stays well formed.
            return string.Format(DATAPOINTTEMPLATE, SecurityElement.Escape(axisXLabel), SecurityElement.Escape(yValue));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the chart
        /// </summary>
        public string GetVisifireHTML(ChartTypes chartType, ChartParameters chartParameters)
        {
            // use the chart type to determine which xaml template to use
            string xamlTemplate = GetXAMLTemplate(chartType);
            // Uses the rows gathered by AddChartRowText; if none were added the series has no data
            // points.
            string xaml = ReplaceXamlTokens(xamlTemplate, GetChartRowText(), chartParameters);
            return GetFormattedHTML(chartParameters, xaml);
        }

        /// <summary>
        /// Returns the chart
        /// </summary>
        public string GetVisifireHTML(ChartTypes chartType, ChartParameters chartParameters, string dataPoints)
        {
            // use the chart type to determine which xaml template to use
            string xamlTemplate = GetXAMLTemplate(chartType);
            // The dataPoints string is inserted as given, so its rows should come from
            // GetChartRowAsString to get the same escaping.
            string xaml = ReplaceXamlTokens(xamlTemplate, dataPoints, chartParameters);
            return GetFormattedHTML(chartParameters, xaml);
        }


        public string GetVisifireContainer(ChartParameters chartParameters)
        {
            // Output keeps a {0} placeholder where the script belongs, and the caller fills it
            // with string.Format, e.g. with GetVisifireScript's result for the same parameters so
            // that the ids match.
            return GetHTMLContainer(chartParameters);
        }

        public string GetVisifireScript(ChartTypes chartType, ChartParameters chartParameters)
        {
            // use the chart type to determine which xaml template to use
            string xamlTemplate = GetXAMLTemplate(chartType);
            string xaml = ReplaceXamlTokens(xamlTemplate, GetChartRowText(), chartParameters);
            return GetScript(chartParameters, xaml);
        }


        public string GetVisifireScript(ChartTypes chartType, ChartParameters chartParameters, string dataPoints)
        {
            // use the chart type to determine which xaml template to use
            string xamlTemplate = GetXAMLTemplate(chartType);
            string xaml = ReplaceXamlTokens(xamlTemplate, dataPoints, chartParameters);
            return GetScript(chartParameters, xaml);
        }

        private string GetChartRowText()
        {
            // Empty rather than null, so the {DataPoints} token is still removed when no rows were
            // added.
            return _chartRowText == null ? string.Empty : _chartRowText.ToString();
        }

        private string GetXAMLTemplate(ChartTypes chartType)
        {
            switch (chartType)
            {
                case ChartTypes.Pie:
                    return XAMLTEMPLATE_PIE;
                default:
                    // Pie gets a fixed template; any other type fills {GraphType} with the enum
                    // name, e.g. StackedBar gives RenderAs="StackedBar".
                    return XAMLTEMPLATE_BAR.Replace("{GraphType}", chartType.ToString());
            }

        }

        private string GetHTMLContainer(ChartParameters chartParameters)
        {
            string html = string.Format(VISIFIRE_HTML, GetClientIdentifier(chartParameters.ParentIdentifier));
            // Formatting first turns the id into text, and only after that does the marker become
            // {0}. Braces in the id cannot occur, because GetClientIdentifier replaces them with
            // underscores.
            return html.Replace(SCRIPT_TAG, "{0}");
        }

        private static string GetClientIdentifier(string parentIdentifier)
        {
            // Letters, digits, '_' and '$' are kept and everything else becomes '_', so the result
            // can be used in the JavaScript variable names; e.g. "ctl00$Main-Chart" becomes
            // "ctl00$Main_Chart".
            StringBuilder identifier = new StringBuilder(parentIdentifier.Length);
            foreach (char c in parentIdentifier)
                identifier.Append(char.IsLetterOrDigit(c) || c == '_' || c == '$' ? c : '_');
            return identifier.ToString();
        }

        private string GetScript(ChartParameters chartParameters, string xaml)
        {
            // Produces the script on its own; the id must match the one used in
            // GetVisifireContainer for render to find the div.
            return string.Format(VISIFIRE_SCRIPT, GetClientIdentifier(chartParameters.ParentIdentifier), chartParameters.ChartWidth, chartParameters.ChartHeight, EscapeForScript(xaml));
        }

        private string GetFormattedHTML(ChartParameters chartParameters, string xaml)
        {
            // The script is inserted before formatting so one string.Format call fills the div id
            // and all four script slots with the same arguments.
            string html = VISIFIRE_HTML.Replace(SCRIPT_TAG, VISIFIRE_SCRIPT);
            return string.Format(html, GetClientIdentifier(chartParameters.ParentIdentifier), chartParameters.ChartWidth, chartParameters.ChartHeight, EscapeForScript(xaml));
        }

        private static string EscapeForScript(string value)
        {
            // Null and empty values are returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;

            // Backslashes are doubled first so the ones added for quotes are not doubled again.
            // Single quotes are escaped because the XAML sits in a single-quoted JavaScript
            // literal, e.g. a'b becomes a\'b. "</" becomes "<\/" so a closing tag inside the XAML
            // cannot end the script block.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("</", "<\\/");
        }


        private string ReplaceXamlTokens(string xaml, string dataPoints, ChartParameters parameters)
        {
            // dataPoints first
            string retVal = xaml.Replace("{DataPoints}", dataPoints);

            // Width and height come from the clamped properties, so they are at least 200 and 100.
            retVal = retVal.Replace("{ChartWidth}", parameters.ChartWidth.ToString());
            retVal = retVal.Replace("{ChartHeight}", parameters.ChartHeight.ToString());
            // Booleans are written as True or False through bool.ToString.
            retVal = retVal.Replace("{View3D}", parameters.View3D.ToString());
            retVal = retVal.Replace("{AnimationEnabled}", parameters.AnimationEnabled.ToString());
            retVal = retVal.Replace("{ChartGrid}", parameters.ChartGrid.ToString());
            // User text titles are XML-escaped here in the same way as the data point labels,
            // because they end up inside attribute values.
            retVal = retVal.Replace("{ChartTitle}", SecurityElement.Escape(parameters.ChartTitle));
            // Replaces the whole {ChartColor} token, attribute name included, so Different leaves
            // no ColorSet attribute at all, while e.g. VisiRed gives ColorSet="VisiRed".
            retVal = retVal.Replace("{ChartColor}", parameters.ChartColor == ChartColors.Different ? string.Empty : string.Format("ColorSet=\"{0}\"", parameters.ChartColor.ToString()));
            retVal = retVal.Replace("{TitleX}", SecurityElement.Escape(parameters.TitleX));
            retVal = retVal.Replace("{TitleY}", SecurityElement.Escape(parameters.TitleY));

            return retVal;
        }
        #endregion
    }
}
