namespace ValleTro.SharePoint.General.Utilities
{
    /// <summary>
    /// Message texts of the ValleTro exceptions.
    /// </summary>
    public static class Exceptions
    {
        /// <summary>
        /// Message of NoListViewColumnException.
        /// </summary>
        public const string NoListViewColumnException =
            "A selected column is not in the selected list view. Add the column to the view or select another column.";

        /// <summary>
        /// Message format of InvalidIdentifierException: {0} is the value, {1} the context.
        /// </summary>
        public const string InvalidIdentifierException = "\"{0}\" is not a valid identifier. {1}";
    }
}
