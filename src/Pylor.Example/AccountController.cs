using System.Web.Mvc;
using System.Web.Security;

namespace Pylor.Example {
    /// <summary>
    /// Signs in the users listed in Web.config.
    /// </summary>
    public class AccountController : Controller {
        public ActionResult LogOn(string user, string password) {
            if (!FormsAuthentication.Authenticate(user, password)) {
                return new HttpStatusCodeResult(403, "Wrong user name or password");
            }
            FormsAuthentication.SetAuthCookie(user, false);
            return Content("Signed in as " + user);
        }
    }
}
