/*
 * Guards MVC actions with the rules in ~/Access-Rules.config. The rules are loaded once and kept
 * in the HTTP cache with a ten-minute sliding expiry. Each request is checked against the user's
 * roles and a resource name built from the controller type, action and parameter names. A request
 * that no rule allows, or that any matching rule denies, ends in a ForbiddenException.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using System.Web.Security;

namespace Pylor.Web {
    public class AccessControlAttribute : ActionFilterAttribute {
        private const string CacheKey = "AccessControlRules";

        private static readonly object Mutex = new object();

        public override void OnActionExecuting(ActionExecutingContext context) { 
            if (!Roles.Enabled) {
                return;
            }
            
            Rules rules;
            // The lock lets concurrent first requests load the file only once; a missing file or
            // one failing schema validation throws here.
            lock (Mutex) {
                rules = (Rules)context.HttpContext.Cache[CacheKey];
                if (rules == null) {
                    string path = context.HttpContext.Server.MapPath("~/Access-Rules.config");
                    using (FileStream stream = File.OpenRead(path)) { 
                        rules = Rules.Load(stream);
                    }
                    context.HttpContext.Cache.Add(CacheKey, rules, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 10, 0), CacheItemPriority.Normal, null);
                }                
            }        

            // Anonymous users pass null, which Rules turns into an empty role set, so only rules
            // with roles '*' can match them.
            string[] roles = null;
            if (context.HttpContext.User.Identity.IsAuthenticated) {
                roles = Roles.GetRolesForUser();
            }

          
            string resource = GetRequestResource(context);
            if (rules.HasPermission(roles, resource)) {
                return;
            }

            throw new ForbiddenException(context.HttpContext, resource);
        }

        protected virtual string GetRequestResource(ActionExecutingContext context) { 
            var sb = new StringBuilder(70);
            sb.Append(context.Controller.GetType().FullName);
            sb.Append('.');
            ActionDescriptor actionDescriptor = context.ActionDescriptor;
            sb.Append(actionDescriptor.ActionName);
            sb.Append('(');
            int pCount = 0;
            foreach (ParameterDescriptor pd in actionDescriptor.GetParameters()) {
                sb.Append(pd.ParameterName);
                sb.Append(',');
                pCount++;
            }
            // Drops the trailing comma, so Edit with parameters id and name gives
            // Ns.HomeController.Edit(id,name), and an action without parameters gives Index().
            if (pCount > 0) {
                sb.Length -= 1;
            }
            sb.Append(')');
            return sb.ToString();
        }
    }
}
