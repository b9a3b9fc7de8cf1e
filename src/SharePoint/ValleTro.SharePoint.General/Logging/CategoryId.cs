namespace ValleTro.SharePoint.General.Logging
{
    /// <summary>
    /// Categories of log entries.
    /// </summary>
    public enum CategoryId
    {
        /// <summary>
        /// UILogging writes the name, not the number, as the trace category.
        /// </summary>
        ColumnSelectorWebPart
    }
}
