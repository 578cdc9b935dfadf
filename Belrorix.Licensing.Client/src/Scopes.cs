using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Belrorix.Licensing.Client.Extensions;

namespace Belrorix.Licensing.Client
{
    /// <summary>
    /// A collection of scopes to
    /// use with an access request.
    /// <para>
    /// Scope names are case-sensitive and cannot
    /// contain whitespace.
    /// </para>
    /// </summary>
    public class Scopes : IEnumerable<string>
    {
        /// <summary>
        /// A set, so duplicates collapse: Scopes("a", "b", "a") holds two scopes.
        /// </summary>
        private readonly HashSet<string> scopes;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scopes"/> class.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        /// <exception cref="ArgumentException">If scopes is null or empty or
        /// if any of the scopes are empty or contain whitespace.</exception>
        public Scopes([NotNull, ItemNotNull] params string[] scopes)
        {
            // An empty list is rejected, so a Scopes instance never starts out empty.
            if (scopes == null || scopes.Length == 0)
            {
                throw new ArgumentException("There must be at least one scope.");
            }

            foreach (string scope in scopes)
            {
                // All scopes are checked before the set is built, so one bad scope leaves no
                // partial instance.
                this.ValidateScope(scope);
            }

            this.scopes = new HashSet<string>(scopes);
        }

        /// <summary>
        /// Adds the specified scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <exception cref="ArgumentException">If scope is empty or contains whitespace.</exception>
        public void Add(string scope)
        {
            this.ValidateScope(scope);
            // A duplicate is accepted silently and leaves the set unchanged.
            this.scopes.Add(scope);
        }

        /// <inheritdoc />
        public IEnumerator<string> GetEnumerator()
        {
            return this.scopes.GetEnumerator();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Scopes are space-separated, which is why they may not contain whitespace. The order
            // follows the set's enumeration, not insertion order.
            StringBuilder sb = new StringBuilder();
            foreach (string s in this.scopes)
            {
                sb.Append(s);
                sb.Append(" ");
            }

            string joined = sb.ToString();
            // Trim removes the separator added after the last scope: "a b " becomes "a b".
            return joined.Trim();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void ValidateScope(string scope)
        {
            if (scope.IsMissing())
            {
                throw new ArgumentException("scope must not be empty.");
            }

            // Any Unicode whitespace counts, not just spaces.
            if (scope.Any(char.IsWhiteSpace))
            {
                throw new ArgumentException("scope must not contain whitespace");
            }
        }
    }
}
