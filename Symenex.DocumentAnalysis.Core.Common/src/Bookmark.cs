using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Symenex.DocumentAnalysis.Core.Common.Properties;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// Only the members marked DataMember are serialized. ParagraphIndexStart, CharacterIndex and
    /// Decrypted are not carried across the contract.
    /// </summary>
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class Bookmark
    {
        /// <summary>
        /// Name of the bookmark, including element group encoding and uniqueness prefix.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Id of the bookmark, which should ideally be unique.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// Output only: index to the paragraph where the bookmark starts.
        /// </summary>
        public int ParagraphIndexStart { get; set; } 
        
        /// <summary>
        /// The bookmark name without the uniqueness prefix.
        /// </summary>
        public string FunctionalName
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return null;
                }
                return BookmarkName.GetBookmarkNameWithoutUniquenessPrefix(Name);
            }
        }

        /// <summary>
        /// The uniqueness prefix of the bookmark.
        /// </summary>
        public string UniquePrefix
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return null;
                }
                return BookmarkName.GetBookmarkUniquenessPrefix(Name);
            }
        }

        /// <summary>
        /// The semantic type id of the associated semantic type.
        /// </summary>
        public string GroupId
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return null;
                }
                // Assumes the functional name holds a four-character group id at offset 8. A
                // shorter name throws ArgumentOutOfRangeException here.
                return FunctionalName.Substring(8, 4);
            }
        }

        public override string ToString()
        {
            return string.Format("({0}) {1}", Id, Name);
        }

        /// <summary>
        /// Gets or sets the characterIndex.
        /// This may be the start or the end based on the IsStart property which is returned with the GetBookmarks call.
        /// </summary>
        public int CharacterIndex { get; set; }

        /// <summary>
        /// True if the name was decrypted.  When GetBookmarks is called with automatic decryption, this value indicates
        ///     if this particular bookmark returned from GetBookmarks has been decrypted.
        /// </summary>
        public bool Decrypted { get; set; }

        /// <summary>
        ///     The bookmark's name before it was encrypted (RawName == null indicates transparency was not used)
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string RawName { get; set; }
    }

    public class BookmarkName
    {
        private readonly string _name;

        private BookmarkName(string name)
        {
            _name = name;
        }

        public static BookmarkName FromWordBookmarkName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }
            return new BookmarkName(name);
        }

        public static string GetBookmarkNameWithoutUniquenessPrefix(string name)
        {
            // Removes a uniqueness prefix of "C" plus digits that directly follows a leading
            // underscore. For example "_C12Abc" becomes "_Abc"; names without that shape come back
            // unchanged.
            return Regex.Replace(name, "(^_)(C\\d+)(.*$)", "$1$3");
        }

        public static string GetBookmarkUniquenessPrefix(string name)
        {
            var functionalName = GetBookmarkNameWithoutUniquenessPrefix(name);
            if (string.CompareOrdinal(name, functionalName) != 0)
            {
                // The prefix is whatever the regex removed, taken from just after the underscore.
                // For "_C12Abc" (7 characters) against "_Abc" (4), Substring(1, 3) gives "C12".
                return name.Substring(1, name.Length - functionalName.Length);
            }
            return null;
        }

        public static BookmarkName GenerateFromString(string name, int uniqueness)
        {
            // Puts the uniqueness prefix before the name, so it passes through the same character
            // filter and the 40-character limit; a long name can therefore lose its tail, not its
            // prefix.
            return GenerateFromString("C" + uniqueness + name);
        }

        public static BookmarkName GenerateFromString(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }
            var bookmarkName = new StringBuilder(40);
            bookmarkName.Append("_");
            // for the purpose of maintaining backwards-compatibility, we need to keep the initial
            // implementation of the bookmark generator with regards to which characters are valid
            // in a word bookmark. For this reason, we filter the original characters only, and throw
            // if the name is not conforming to the requirements.
            var validCharacters = name.Where(c => Regex.IsMatch(c.ToString(), "[0-9a-zA-Z]")).ToList();
            // Throws ArgumentOutOfRangeException rather than ArgumentException when no valid
            // character is left. A leading digit is rejected, but after the prefix from the
            // overload above the first character is always "C".
            if (Regex.IsMatch(validCharacters[0].ToString(), "[0-9]"))
            {
                throw new ArgumentException("name");
            }
            foreach (var c in validCharacters)
            {
                bookmarkName.Append(c);
            }
            // 40 includes the leading underscore, so at most 39 filtered characters are kept.
            if (bookmarkName.Length > 40)
            {
                // we don't want to exceed the Word maximum name length
                bookmarkName.Remove(40, bookmarkName.Length - 40);
            }
            return new BookmarkName(bookmarkName.ToString());
        }

        private bool Equals(BookmarkName other)
        {
            // Names compare case-insensitively; GetHashCode uses the same comparer so hashing
            // stays consistent with equality.
            return string.Equals(_name, other._name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((BookmarkName)obj);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_name);
        }

        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// This is true when either functional name is a prefix of the other, so "_Abc" matches
        /// "_AbcDef". It is not exact equality.
        /// </summary>
        public bool EqualsWithoutUniqueness(BookmarkName bookmarkName)
        {
            return GetBookmarkNameWithoutUniquenessPrefix(_name).StartsWith(GetBookmarkNameWithoutUniquenessPrefix(bookmarkName._name), StringComparison.OrdinalIgnoreCase)
                || GetBookmarkNameWithoutUniquenessPrefix(bookmarkName._name).StartsWith(GetBookmarkNameWithoutUniquenessPrefix(_name), StringComparison.OrdinalIgnoreCase);
        }
    }
}
