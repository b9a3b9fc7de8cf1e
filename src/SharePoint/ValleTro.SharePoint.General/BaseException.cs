using System;

namespace ValleTro.SharePoint.General
{
    /// <summary>
    /// Base class of the ValleTro exceptions. Derived classes assign their message to _msg.
    /// </summary>
    public class BaseException : Exception
    {
        #region Protected Members
        /// <summary>
        /// Message text of the exception.
        /// </summary>
        protected string _msg;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the message text assigned by the derived class.
        /// </summary>
        public override string Message
        {
            // Returns only _msg and never the text given to Exception's constructor, so a derived
            // class that leaves _msg unset gives a null Message.
            get { return _msg; }
        }
        #endregion
    }
}
