using System.Linq;

using ValleTro.SharePoint.General.Utilities;
using ValleTro.SharePoint.General.Logging;

namespace ValleTro.SharePoint.WebParts
{
    /// <summary>
    /// NoListViewColumnException class
    /// </summary>
    public class NoListViewColumnException : ValleTro.SharePoint.General.BaseException
    {
        /// <summary>
        /// Class constructor. Uses default string message value 
        /// from /Utilities/Exceptions class.
        /// </summary>
        public NoListViewColumnException()
        {
            // _msg comes from BaseException. This constructor takes no arguments, so every
            // instance carries the same shared message text.
            _msg = Exceptions.NoListViewColumnException;
        }
    }
}
