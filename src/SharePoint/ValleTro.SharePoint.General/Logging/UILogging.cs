using System.Diagnostics;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ValleTro.SharePoint.General.Logging
{
    /// <summary>
    /// Logs errors and shows their user message in the page.
    /// </summary>
    public static class UILogging
    {
        /// <summary>
        /// Writes logMessage to the trace log and shows userMessage, HTML-encoded, in container.
        /// </summary>
        /// <param name="container">Control in which the user message is shown.</param>
        /// <param name="logMessage">Detailed text for the log.</param>
        /// <param name="userMessage">Text shown to the user.</param>
        /// <param name="eventId">Event identifier of the log entry.</param>
        /// <param name="categoryId">Category of the log entry.</param>
        /// <param name="errorLevel">Severity of the log entry.</param>
        public static void WriteError(Control container, string logMessage, string userMessage,
            EventId eventId, CategoryId categoryId, ErrorLevel errorLevel)
        {
            // Example line: "Critical ColumnSelectorEvents (199): text", with category
            // "ColumnSelectorWebPart". Configured trace listeners decide where it goes.
            Trace.WriteLine(string.Format("{0} {1} ({2}): {3}", errorLevel, eventId, (int)eventId, logMessage),
                categoryId.ToString());

            HtmlGenericControl div = new HtmlGenericControl("div");
            div.Attributes.Add("class", "UserError");
            // InnerText HTML-encodes, so markup in userMessage shows as text. The tests find
            // errors by this div and class.
            div.InnerText = userMessage;
            // A null container throws here, after the trace line is already written.
            container.Controls.Add(div);
        }
    }
}
