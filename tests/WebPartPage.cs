using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace ValleTro.SharePoint.Tests
{
    /// <summary>
    /// The served web part page as a browser sees it: what it shows and the form that it posts back.
    /// </summary>
    public class WebPartPage
    {
        #region Private Members
        private const string TOOL_PART = "ChartWebPart1_ColumnSelectorToolPart";
        private static readonly HttpClient _client = new HttpClient();

        private readonly string _url;
        private readonly string _html;
        private readonly Dictionary<string, string> _form = new Dictionary<string, string>();
        #endregion

        private WebPartPage(string url, string html)
        {
            _url = url;
            _html = html;
            // Hidden inputs such as the view state must go back with every post. The pattern
            // relies on the type, name, value attribute order. Values are decoded because the page
            // renders them HTML-encoded.
            foreach (Match input in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\""))
            {
                _form[input.Groups[1].Value] = WebUtility.HtmlDecode(input.Groups[2].Value);
            }
            // Browsers post an unchecked box not at all, so Check removes the key instead of
            // posting a false value.
            Check(Regex.Match(html, "<input [^>]*chkUseLabelAsSeries[^>]*>").Value.Contains("checked=\"checked\""));
            foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
            {
                // A browser posts the selected option, or the first option when none is marked. A
                // select with no options posts nothing.
                Match option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                option = option.Success ? option : Regex.Match(select.Value, "<option value=\"([^\"]*)\"");
                if (option.Success)
                {
                    _form[select.Groups[1].Value] = option.Groups[1].Value;
                }
            }
        }

        #region Public Properties
        /// <summary>
        /// The data points of the chart, as "label=value".
        /// </summary>
        public string[] Points
        {
            get
            {
                // Values are read raw from the attributes, with no HTML decoding.
                return Regex.Matches(_html, "AxisXLabel=\"([^\"]*)\" YValue=\"([^\"]*)\"").Cast<Match>()
                    .Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value).ToArray();
            }
        }

        /// <summary>
        /// The error messages shown.
        /// </summary>
        public string[] Errors
        {
            get
            {
                return Regex.Matches(_html, "<div class=\"UserError\">([^<]*)</div>").Cast<Match>()
                    .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
            }
        }

        public string Html
        {
            get { return _html; }
        }
        #endregion

        #region Public Methods
        public static WebPartPage Open(string url)
        {
            HttpResponseMessage response = _client.GetAsync(url).Result;
            response.EnsureSuccessStatusCode();
            return new WebPartPage(url, response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The option texts of the tool part's drop-down.
        /// </summary>
        public string[] Options(string list)
        {
            // Option texts are decoded so that callers compare them with plain text.
            return Regex.Matches(ListHtml(list), "<option (?:selected=\"selected\" )?value=\"[^\"]*\">([^<]*)</option>")
                .Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        /// <summary>
        /// The selected option text of the tool part's drop-down.
        /// </summary>
        public string Selected(string list)
        {
            Match option = Regex.Match(ListHtml(list), "<option selected=\"selected\" value=\"[^\"]*\">([^<]*)</option>");
            return option.Success ? WebUtility.HtmlDecode(option.Groups[1].Value) : null;
        }

        /// <summary>
        /// Whether the tool part shows the control or cell with the identifier.
        /// </summary>
        public bool Shows(string id)
        {
            // ASP.NET renders no markup for a control that is not visible, so the id's presence
            // tells whether it is shown. Ids join their parts with "_".
            return _html.Contains("id=\"" + TOOL_PART + "_" + id + "\"");
        }

        /// <summary>
        /// Chooses the option with the text in the tool part's drop-down.
        /// </summary>
        public WebPartPage Select(string list, string text)
        {
            // The text must equal the option text as rendered. With no match, the field gets an
            // empty value.
            Match option = Regex.Match(ListHtml(list), "<option (?:selected=\"selected\" )?value=\"([^\"]*)\">" + Regex.Escape(text) + "</option>");
            // Form names join their parts with "$", unlike the ids that Shows looks for.
            _form[TOOL_PART + "$" + list] = option.Groups[1].Value;
            return this;
        }

        /// <summary>
        /// Checks or clears "use label column for series".
        /// </summary>
        public WebPartPage Check(bool check)
        {
            if (check)
            {
                _form[TOOL_PART + "$chkUseLabelAsSeries"] = "on";
            }
            else
            {
                _form.Remove(TOOL_PART + "$chkUseLabelAsSeries");
            }
            return this;
        }

        /// <summary>
        /// Posts the form back as the tool part's control does when it changes.
        /// </summary>
        public WebPartPage PostBack(string control)
        {
            // Setting __EVENTTARGET to the control's name does what the page's post-back script
            // does when an auto-posting control changes.
            return Post(TOOL_PART + "$" + control, null);
        }

        /// <summary>
        /// Posts the form with the OK button.
        /// </summary>
        public WebPartPage Ok()
        {
            // An empty event target plus the button's name and value make the post count as a
            // click on OK.
            return Post(string.Empty, "btnOK");
        }
        #endregion

        #region Private Methods
        private string ListHtml(string list)
        {
            return Regex.Match(_html, "<select name=\"" + Regex.Escape(TOOL_PART + "$" + list) + "\".*?</select>",
                RegexOptions.Singleline).Value;
        }

        private WebPartPage Post(string eventTarget, string button)
        {
            // Works on a copy, so this page's form is unchanged and the same page can post more
            // than once.
            Dictionary<string, string> form = new Dictionary<string, string>(_form);
            form["__EVENTTARGET"] = eventTarget;
            if (button != null)
            {
                form[button] = "OK";
            }
            HttpResponseMessage response = _client.PostAsync(_url, new FormUrlEncodedContent(form)).Result;
            response.EnsureSuccessStatusCode();
            return new WebPartPage(_url, response.Content.ReadAsStringAsync().Result);
        }
        #endregion
    }
}
