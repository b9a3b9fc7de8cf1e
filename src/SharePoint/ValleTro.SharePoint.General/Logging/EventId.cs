namespace ValleTro.SharePoint.General.Logging
{
    /// <summary>
    /// Event identifiers written with log entries.
    /// </summary>
    public enum EventId
    {
        /// <summary>
        /// UILogging writes both the name and this number.
        /// </summary>
        ColumnSelectorEvents = 199
    }
}
