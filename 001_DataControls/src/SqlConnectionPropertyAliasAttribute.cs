/*
 * Attaches one or more alternative names to a property. The constructor stores the given string
 * and Alias returns it unchanged, with no check for null or empty.
 */
using System;

namespace DataControls
{
    /// <summary>
    /// Gives a connection property an alternative name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    internal sealed class SqlConnectionPropertyAliasAttribute : Attribute
    {
        private readonly string aliasName;

        public SqlConnectionPropertyAliasAttribute(string positionalString)
        {
            aliasName = positionalString;
        }
        public string Alias
        {
            get { return aliasName; }
        }
    }
}
