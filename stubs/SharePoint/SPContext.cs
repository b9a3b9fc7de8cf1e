// Stand-in for SharePoint's Microsoft.SharePoint.SPContext: the host can't be had here.
using System.Web;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The SharePoint context of the current request.
    /// </summary>
    public class SPContext
    {
        #region Private Members
        private readonly SPWeb _web;
        #endregion

        private SPContext()
        {
            _web = new SPWeb(HttpContext.Current.Server.MapPath("~/App_Data/site.xml"));
        }

        #region Public Properties
        /// <summary>
        /// The context of the current HTTP request.
        /// </summary>
        public static SPContext Current
        {
            get
            {
                HttpContext httpContext = HttpContext.Current;
                SPContext context = httpContext.Items[typeof(SPContext)] as SPContext;
                if (context == null)
                {
                    context = new SPContext();
                    httpContext.Items[typeof(SPContext)] = context;
                }
                return context;
            }
        }

        /// <summary>
        /// The site of the current request.
        /// </summary>
        public SPWeb Web
        {
            get { return _web; }
        }
        #endregion
    }
}
