using System.Web;

namespace ValleTro.SharePoint.General.Cache
{
    /// <summary>
    /// Stores items in the application cache (HttpRuntime.Cache).
    /// </summary>
    public sealed class CacheManager
    {
        #region Private Members
        /// <summary>
        /// Created once when the type initializes. The instance holds no state of its own; every
        /// call goes to the shared HttpRuntime.Cache.
        /// </summary>
        private static readonly CacheManager _instance = new CacheManager();
        #endregion

        #region Public Properties
        /// <summary>
        /// The single instance.
        /// </summary>
        public static CacheManager Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the item stored under key, or null.
        /// </summary>
        public object Get(string key)
        {
            // This can be null even after Add, because the cache may evict items under memory
            // pressure.
            return HttpRuntime.Cache[key];
        }

        /// <summary>
        /// Stores value under key, replacing any item stored there.
        /// </summary>
        public void Add(string key, object value)
        {
            // Insert overwrites an existing entry, where Cache.Add would keep it. A null key or
            // value throws.
            HttpRuntime.Cache.Insert(key, value);
        }

        /// <summary>
        /// Removes the item stored under key.
        /// </summary>
        public void Delete(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }
        #endregion
    }
}
