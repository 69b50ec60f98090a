/*
 * Tests how Rules decides whether roles may reach a resource, using three in-code sample rules and
 * a two-rule XML document. They expect a matching Deny to beat a matching Allow and no matching
 * rule to mean refusal. Roles and resources match regardless of case, a "*" rule covers even null
 * roles, and an empty resource throws. XML round trips and schema-checked loading must give the
 * same decisions.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using Xunit;

namespace Pylor.Tests {
    public class RulesTests {
        /// <summary>
        /// Holds only the first two sample rules, so checks shared with it must not touch Site.Home
        /// resources.
        /// </summary>
        private const string Document =
            "<Rules xmlns=\"http://schemas.ixratec.com/pylor/2010/03/rules.xsd\">" +
            "<Rule roles=\"Admins, Editors\" resource=\"^Site\\.Admin\\.\" permission=\"Allow\" />" +
            "<Rule roles=\"*\" resource=\"Secret\" permission=\"Deny\" />" +
            "</Rules>";

        private static Rules Sample() {
            return new Rules {
                new Rule { Roles = "Admins, Editors", Resource = @"^Site\.Admin\.", Permission = Permission.Allow },
                new Rule { Roles = "*", Resource = "Secret", Permission = Permission.Deny },
                new Rule { Roles = "*", Resource = @"^Site\.Home\.", Permission = Permission.Allow },
            };
        }

        private static void AssertDecidesAsSample(Rules rules) {
            Assert.True(rules.HasPermission("editors", "Site.Admin.Index()"));
            Assert.False(rules.HasPermission("Guests", "Site.Admin.Index()"));
            // The Allow pattern is anchored but "Secret" is not, so this resource matches both
            // rules and the Deny decides.
            Assert.False(rules.HasPermission("Admins", "Site.Admin.Secret()"));
        }

        [Fact]
        public void DenyWinsOverAllow() {
            Assert.True(Sample().HasPermission("Admins", "Site.Admin.Index()"));
            // Guests alone has no Allow, and the "*" Deny still overrides the Allow that Admins
            // would get.
            Assert.False(Sample().HasPermission(new[] { "Guests", "Admins" }, "Site.Admin.Secret()"));
        }

        [Fact]
        public void NothingMatchingMeansNo() {
            Assert.False(Sample().HasPermission("Guests", "Site.Admin.Index()"));
            // The Allow pattern needs the "Site.Admin." prefix, and no other rule names "Other".
            Assert.False(Sample().HasPermission("Admins", "Site.Other.Index()"));
            Assert.False(new Rules().HasPermission("Admins", "Site.Admin.Index()"));
        }

        [Fact]
        public void RolesAndResourcesMatchCaseInsensitively() {
            Assert.True(Sample().HasPermission("EDITORS", "Site.Admin.Index()"));
            Assert.True(Sample().HasPermission("admins", "site.admin.index()"));
        }

        [Fact]
        public void EveryoneRuleAppliesToAnyRole() {
            // Both the single-role and the role-array overloads accept null.
            Assert.True(Sample().HasPermission((string)null, "Site.Home.Index()"));
            Assert.True(Sample().HasPermission((string[])null, "Site.Home.Index()"));
        }

        [Fact]
        public void EmptyResourceIsRefused() {
            Assert.Throws<ArgumentNullException>(() => Sample().HasPermission("Admins", ""));
        }

        [Fact]
        public void XmlRoundTripDecidesTheSame() {
            Rules rules = Sample();
            Rules copy = Rules.FromString(rules.ToString());
            Assert.Equal(rules.Count, copy.Count);
            AssertDecidesAsSample(copy);

            var writer = new StringWriter();
            rules.Write(writer);
            // Write must produce the same text as ToString.
            Assert.Equal(rules.ToString(), writer.ToString());
        }

        [Fact]
        public void LoadValidatesAgainstSchema() {
            AssertDecidesAsSample(Rules.Load(new MemoryStream(Encoding.UTF8.GetBytes(Document))));
            AssertDecidesAsSample(Rules.Load(new StringReader(Sample().ToString())));

            // One variant uses a permission value outside Allow and Deny, the other adds an
            // undeclared attribute.
            foreach (string invalid in new[] {
                    Document.Replace("\"Deny\"", "\"Maybe\""),
                    Document.Replace("permission=\"Allow\"", "permission=\"Allow\" owner=\"bob\"") }) {
                var e = Assert.Throws<InvalidOperationException>(() => Rules.Load(new StringReader(invalid)));
                Assert.IsType<XmlSchemaValidationException>(e.InnerException);
            }
        }
    }
}
