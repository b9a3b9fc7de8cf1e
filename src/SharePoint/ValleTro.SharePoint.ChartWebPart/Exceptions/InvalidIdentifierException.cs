using ValleTro.SharePoint.General.Utilities;

namespace ValleTro.SharePoint.WebParts
{
    /// <summary>
    /// InvalidIdentifierException class
    /// </summary>
    public class InvalidIdentifierException : ValleTro.SharePoint.General.BaseException
    {
        /// <summary>
        /// Class constructor. Uses string message format 
        /// from /Utilities/Exceptions class.
        /// </summary>
        /// <param name="value">Value that is not a valid identifier.</param>
        /// <param name="context">Where the value was checked.</param>
        public InvalidIdentifierException(string value, string context)
        {
            // Value and context fill the first and second placeholders of the shared format
            // string, in that order.
            _msg = string.Format(Exceptions.InvalidIdentifierException, value, context);
        }
    }
}
