using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Wintellect.PowerCollections;

namespace Pylor {
    /// <summary>
    /// This class encapsulates a list of rules that can determine if a user can access a resource or not.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = Rules.Namespace)]
    [XmlRoot(Namespace = Rules.Namespace, IsNullable = false)]
    public class Rules : List<Rule> {
        /// <summary>
        /// The namespace used when serializing this class.
        /// </summary>
        public const string Namespace = "http://schemas.ixratec.com/pylor/2010/03/rules.xsd";
        /// <summary>
        /// Must equal the manifest name of the embedded schema, or the resource stream cannot be
        /// found.
        /// </summary>
        private const string SchemaResource = "Pylor.Rules.xsd";

        /// <summary>
        /// Checks if this set of rules grants a role permission to access a given resource.
        /// </summary>
        /// <param name="role">the name of the role. Can be null or empty.</param>
        /// <param name="resource">the resource. Must not be null nor empty.</param>
        /// <returns>true if acess is granted, false otherwise</returns>
        public bool HasPermission(string role, string resource) {
            // A null or empty role is wrapped as-is, so it can match only "*" rules or a rule
            // whose role list contains "".
            return HasPermission(new[] { role }, resource);
        }

        /// <summary>
        /// Checks if this set of rules grants any role in a set of roles permission to access a given resource.
        /// </summary>
        /// <param name="roles">the names of the roles. Can be null or empty.</param>
        /// <param name="resource">the resource. Must not be null nor empty.</param>
        /// <returns>true if acess is granted, false otherwise</returns>
        public bool HasPermission(IEnumerable<string> roles, string resource) {
            // Null roles become an empty set, which means only "*" rules can apply.
            Set<string> rolesSet = Rule.CreateRoleSet();
            if (roles != null) {
                rolesSet.AddMany(roles);
            }
            return HasPermission(rolesSet, resource);
        }

        /// <summary>
        /// Deny always wins: the first matching Deny returns false whatever its position, even
        /// after an Allow. At least one Allow is needed, so an empty list or a list with no
        /// matching rule gives false.
        /// </summary>
        private bool HasPermission(Set<string> roles, string resource) {
            bool isAllowed = false;            
            foreach (Rule rule in this) {
                switch (rule.HasPermission(roles, resource)) {
                    case Permission.Deny: return false;
                    case Permission.Allow: isAllowed = true; break;
                    case Permission.Default: break;
                }
            }            

            return isAllowed;
        }

        /// <summary>
        /// Loads a <see cref="Rules"/> from a string.
        /// </summary>
        /// <param name="s">the XML representation of this class</param>
        /// <returns>the object tree loaded from this string.</returns>
        public static Rules FromString(string s) {
            // Unlike Load, this does not validate against the schema.
            StringReader reader = new StringReader(s);
            XmlSerializer serializer = new XmlSerializer(typeof(Rules));
            return (Rules)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Returns an XML representation of this object.
        /// </summary>
        /// <returns>an XML representation of this object.</returns>
        public override string ToString() {
            StringWriter sw = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(Rules));
            serializer.Serialize(sw, this);
            return sw.ToString();
        }

        /// <summary>
        /// Writes an XML representation of this object to a given <see cref="TextWriter"/>.
        /// </summary>
        /// <param name="writer">the <see cref="TextWriter"/> where to write the output, must not be null.</param>
        public void Write(TextWriter writer) {
            // GetType() lets a derived class serialize with its own type, where ToString always
            // uses Rules.
            XmlSerializer serializer = new XmlSerializer(GetType());
            serializer.Serialize(writer, this);
        }

        /// <summary>
        /// Loads a <see cref="Rules"/> from a <see cref="TextReader"/>. Validates the XML against the XMLSchema.
        /// </summary>
        /// <param name="input">the input from where to read. Must not be null.</param>
        /// <returns>the object tree loaded from the <paramref name="input"/>.</returns>
        public static Rules Load(TextReader input) {
            // The using disposes only the wrapping XmlReader. With default settings the caller's
            // reader stays open.
            using (XmlReader xmlReader = XmlReader.Create(input)) {
                return Load(xmlReader);
            }
        }

        /// <summary>
        /// Loads a <see cref="Rules"/> from a <see cref="Stream"/>. Validates the XML against the XMLSchema.
        /// </summary>
        /// <param name="input">the input from where to read. Must not be null.</param>
        /// <returns>the object tree loaded from the <paramref name="input"/>.</returns>
        public static Rules Load(Stream input) {
            using (XmlReader xmlReader = XmlReader.Create(input)) {
                return Load(xmlReader);
            }
        }

        /// <summary>
        /// Loads a <see cref="Rules"/> from a <see cref="XmlReader"/>. Validates the XML against the XMLSchema.
        /// </summary>
        /// <param name="input">the input from where to read. Must not be null.</param>
        /// <returns>the object tree loaded from the <paramref name="input"/>.</returns>
        public static Rules Load(XmlReader input) {
            // No ValidationEventHandler is set, so a schema violation throws during Deserialize
            // instead of being skipped.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(Schema());
            settings.ValidationType = ValidationType.Schema;

            using (XmlReader reader = XmlReader.Create(input, settings)) {                
                XmlSerializer serializer = new XmlSerializer(typeof(Rules));
                return (Rules)serializer.Deserialize(reader);
            }
        }

        private static XmlSchema Schema() {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(SchemaResource)) {
                return XmlSchema.Read(stream, OnValidateSchemaLoad);
            }
        }

        private static void OnValidateSchemaLoad(object sender, ValidationEventArgs args) { }
    }
}
