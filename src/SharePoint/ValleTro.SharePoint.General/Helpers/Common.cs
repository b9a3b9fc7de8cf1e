using System;

namespace ValleTro.SharePoint.General.Helpers
{
    /// <summary>
    /// Common helper methods.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Returns true i.f.f. value is a GUID.
        /// </summary>
        public static bool IsGuid(string value)
        {
            Guid guid;
            // Null or empty input gives false. Braced, hyphenated and plain 32-digit forms all
            // give true.
            return Guid.TryParse(value, out guid);
        }
    }
}
