// Stands in for a site's real role store: takes each user's roles from the attributes of its
// entry in Web.config (user="Role1, Role2"). Only GetRolesForUser and IsUserInRole do work.
using System;
using System.Collections.Specialized;
using System.Web.Security;

namespace Pylor.Example {
    /// <summary>
    /// A read-only <see cref="RoleProvider"/> over the user="roles" attributes of its configuration.
    /// </summary>
    public class ExampleRoleProvider : RoleProvider {
        private NameValueCollection userRoles;

        public override void Initialize(string name, NameValueCollection config) {
            base.Initialize(name, config);
            // Keeps the configuration itself, so each attribute left in it is read as a user name
            // mapped to a role list.
            userRoles = config;
        }

        /// <summary>
        /// The roles listed for <paramref name="username"/>, none for an unknown user.
        /// </summary>
        public override string[] GetRolesForUser(string username) {
            // An unknown user gives null here, which becomes an empty string and so an empty role
            // array.
            string roles = userRoles[username] ?? "";
            // Commas and spaces both split, so "Admins, Editors" gives two names and a role name
            // cannot contain a space.
            return roles.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public override bool IsUserInRole(string username, string roleName) {
            // Array.IndexOf compares strings case-sensitively, so "admins" does not match a listed
            // "Admins".
            return Array.IndexOf(GetRolesForUser(username), roleName) >= 0;
        }

        /// <summary>
        /// Every member but the two above throws, which keeps the provider read-only.
        /// </summary>
        public override string ApplicationName {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames) {
            throw new NotSupportedException();
        }

        public override void CreateRole(string roleName) {
            throw new NotSupportedException();
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) {
            throw new NotSupportedException();
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch) {
            throw new NotSupportedException();
        }

        public override string[] GetAllRoles() {
            throw new NotSupportedException();
        }

        public override string[] GetUsersInRole(string roleName) {
            throw new NotSupportedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) {
            throw new NotSupportedException();
        }

        public override bool RoleExists(string roleName) {
            throw new NotSupportedException();
        }
    }
}
