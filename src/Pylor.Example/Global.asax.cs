using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Pylor.Example {
    /// <summary>
    /// The example site: routes <c>{controller}/{action}</c> to its controllers.
    /// </summary>
    public class MvcApplication : HttpApplication {
        protected void Application_Start() {
            // An empty path goes to Home/Index, and the route takes no further segments.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}", new { controller = "Home", action = "Index" });
        }
    }
}
