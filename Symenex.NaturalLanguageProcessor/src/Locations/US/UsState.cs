/*
 * Describes a US state by its code, name and other spellings, and reports which of these forms a
 * given string matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor.Locations.US
{
    public class UsState
    {
        public const int CodeLength = 2;

        public string Name { get; set; }
        public string Code { get; set; }
        public HashSet<string> OtherForms { get; set; }

        public enum FormType
        {
            None, Code, Name, Other
        }

        /// <summary>
        /// Tries the code, then the name, both ignoring case, then OtherForms with that set's own
        /// comparer. The first match wins, and empty input gives None. OtherForms must be set once
        /// input matches neither code nor name.
        /// </summary>
        public FormType GetFormType(string stateToMatch)
        {
            var type = FormType.None;
            if (!string.IsNullOrEmpty(stateToMatch))
            {
                if (string.Compare(stateToMatch, this.Code, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    type = FormType.Code;
                }
                else if (string.Compare(stateToMatch, this.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    type = FormType.Name;
                }
                else if (OtherForms.Contains(stateToMatch))
                {
                    type = FormType.Other;
                }
            }
            return type;
        }
    }
}
