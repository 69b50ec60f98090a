using System.Web.Mvc;
using System.Web.Security;

namespace Pylor.Example {
    /// <summary>
    /// Signs in the users listed in Web.config.
    /// </summary>
    public class AccountController : Controller {
        /// <summary>
        /// Signs in <paramref name="user"/> with a forms authentication cookie; a wrong password answers 403.
        /// </summary>
        public ActionResult LogOn(string user, string password) {
            // FormsAuthentication.Authenticate checks the pair against the credentials listed in
            // Web.config.
            if (!FormsAuthentication.Authenticate(user, password)) {
                return new HttpStatusCodeResult(403, "Wrong user name or password");
            }
            // A non-persistent cookie, so the sign-in ends with the browser session.
            FormsAuthentication.SetAuthCookie(user, false);
            return Content("Signed in as " + user);
        }
    }
}
