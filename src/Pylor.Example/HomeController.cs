using System.Web.Mvc;
using Pylor.Web;

namespace Pylor.Example {
    /// <summary>
    /// Pages guarded by the rules in Access-Rules.config.
    /// </summary>
    [AccessControl]
    public class HomeController : Controller {
        public ActionResult Index() {
            return Content("Welcome, " + User.Identity.Name);
        }

        public ActionResult Admin() {
            return Content("Administration, " + User.Identity.Name);
        }

        public ActionResult Report(int year, string format) {
            return Content("Report " + year + " as " + format + ", " + User.Identity.Name);
        }
    }
}
