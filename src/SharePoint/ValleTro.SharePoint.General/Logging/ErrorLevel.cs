namespace ValleTro.SharePoint.General.Logging
{
    /// <summary>
    /// Severity of log entries.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// UILogging writes this name at the start of each trace line.
        /// </summary>
        Critical
    }
}
