using System.Web.Mvc;
using Pylor.Web;

namespace Pylor.Example {
    /// <summary>
    /// Pages guarded by the rules in Access-Rules.config.
    /// </summary>
    [AccessControl]
    public class HomeController : Controller {
        /// <summary>
        /// The home page, resource <c>Pylor.Example.HomeController.Index()</c>.
        /// </summary>
        public ActionResult Index() {
            return Content("Welcome, " + User.Identity.Name);
        }

        /// <summary>
        /// The administration page, resource <c>Pylor.Example.HomeController.Admin()</c>.
        /// </summary>
        public ActionResult Admin() {
            return Content("Administration, " + User.Identity.Name);
        }

        /// <summary>
        /// A report, resource <c>Pylor.Example.HomeController.Report(year,format)</c>.
        /// </summary>
        public ActionResult Report(int year, string format) {
            // format comes from the request, so it is HTML-encoded before it is written back. A
            // request without a year fails before this runs, because it cannot be bound to int.
            return Content("Report " + year + " as " + Server.HtmlEncode(format) + ", " + User.Identity.Name);
        }
    }
}
