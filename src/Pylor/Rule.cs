using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Wintellect.PowerCollections;

namespace Pylor {
    /// <summary>
    /// Authorization rule
    /// </summary>
    public enum Permission {
        /// <summary>
        /// Permission denied
        /// </summary>
        Deny = -1,

        /// <summary>
        /// Permission was not explicitly granted nor denied by this rule
        /// </summary>
        Default = 0,

        /// <summary>
        /// Permission granted
        /// </summary>
        Allow = 1,
    }

    /// <summary>
    /// Represents a single rule where a set of roles is allowed to access a set of resources.
    /// The roles are matched exactly by string case-insensitive comparison. The resources are matched
    /// with a regular expression.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = Rules.Namespace)]
    public class Rule {
        /// <summary>
        /// Only a Roles value that is exactly "*" after trimming applies to everyone. In a list
        /// such as "admin,*" the "*" is kept as an ordinary role name.
        /// </summary>
        private const string Everyone = "*";

        private string resource;
        private string rolesRaw;
        private Set<string> roles;
        private Regex resourceRegex;

        internal static Set<string> CreateRoleSet() {
            // Both the rule's roles and the caller's roles are built here, so they compare
            // case-insensitively, e.g. "Admin" matches "admin".
            return new Set<string>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A list of roles that this rule applies to. Use '*' to apply the rule to every user.
        /// </summary>
        [XmlAttribute("roles")]
        public string Roles {
            get {
                return rolesRaw;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // Each comma-separated entry is trimmed and duplicates collapse. An empty entry,
                // as in "a,,b" or an empty value, adds "" as a role.
                rolesRaw = value.Trim();                
                roles = CreateRoleSet();
                foreach (string roleUntrimmed in Roles.Split(',')) {
                    string role = roleUntrimmed.Trim();
                    roles.Add(role);
                }
            }
        }

        /// <summary>
        /// The resource that this rule applies to, specified as a regular expression.
        /// </summary>
        [XmlAttribute("resource")]
        public string Resource {
            get {
                return resource;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                resource = value;
                // The pattern is not anchored, so IsMatch succeeds when it matches anywhere:
                // "Home" matches "App.HomeController.Index()". Singleline lets '.' cross newlines.
                // An invalid pattern throws here, including during deserialization.
                resourceRegex = new Regex(resource, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            }
        }

        /// <summary>
        /// The <see cref="Permission"/> that these roles have to access this resource
        /// </summary>
        [XmlAttribute("permission")]
        public Permission Permission {
            // When the attribute is absent this stays Default, so the rule never changes the
            // outcome.
            get; 
            set;
        }

        /// <summary>
        /// Returns what this <see cref="Rule"/> has to say about a user with a set of roles trying to access a resource.
        /// </summary>
        /// <param name="rolesArg">the set of roles that the user has. (required, not empty)</param>
        /// <param name="resourceArg">the resource to be accessed (required, not empty)</param>
        /// <returns>
        /// <see cref="Permission.Allow"/> if this rule explicitly allows the combination of role and resource;
        /// <see cref="Permission.Deny"/> if this rule explicitly denies the combination of role and resource;
        /// <see cref="Permission.Default"/> if this rule says nothing about the combination of role and resource.        
        /// </returns>
        public Permission HasPermission(Set<string> rolesArg, string resourceArg) {            
            if (rolesArg == null) {
                throw new ArgumentNullException("rolesArg");
            }

            // An empty resource is rejected with ArgumentNullException as well.
            if (string.IsNullOrEmpty(resourceArg)) {
                throw new ArgumentNullException("resourceArg");
            }

            // The rule speaks only when both the resource and at least one role match. Otherwise
            // it returns Default.
            if (!IsResourceMatch(resourceArg)) {
                return Permission.Default;
            }

            if (!IsAnyRoleMatch(rolesArg)) {
                return Permission.Default;
            }            

            return Permission;
        }

        private bool IsAnyRoleMatch(Set<string> rs) {
            if (String.Compare(rolesRaw, Everyone) == 0) {
                return true;
            }

            // An empty role set, as for anonymous users, never matches here. Only a "*" rule can
            // apply to it.
            Set<string> intersection = roles.Intersection(rs);
            return intersection.Count > 0;
        }

        private bool IsResourceMatch(string s) {
            return resourceRegex.IsMatch(s);
        }
    }
}
