/*
 * Represents one address component: a token sequence tagged with the Address it belongs to and the
 * item category it stands for, both required by the constructor. HomogenizeTokenCategories lets
 * every token in the sequence share the address categories found on any of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    [DebuggerDisplay("{Item} {Text}")]
    public class AddressItem : TokenSequence<ISequentialToken>
    {
        public Address Address { get; private set; }

        public string Item { get; private set; }

        public bool IsValid { get; set; }

        public AddressItem(Address address, string item)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (string.IsNullOrEmpty(item))
            {
                throw new ArgumentException("Null or empty item.");
            }

            Address = address;
            Item = item;
        }

/* BEGIN: PostCode/PO BOX Exclusivity ========================================================== */
        public void HomogenizeTokenCategories(HashSet<string> categories)
        {
            // A sequence of one token or none has nothing to share, so it is left unchanged.
            if (Tokens != null && Tokens.Count > 1)
            {
                HashSet<string> commomCategories = new HashSet<string>();
                foreach (ISequentialToken token in Tokens)
                {
                    if (token != null)
                    {
                        if (token.CategoriesCount > 0)
                        {
                            // Collects the union, not the intersection, of each token's categories
                            // limited to the given set; for example, tokens tagged {A} and {B}
                            // within that set both end up carrying A and B.
                            commomCategories.AddAllNotNullOrEmpty(token.Categories.Intersect(categories));
                        }
                    }
                }

                foreach (ISequentialToken token in Tokens)
                {
                    if (token != null)
                    {
                        // Categories are added only, so categories a token already has outside the
                        // given set are kept.
                        token?.AddCategories(commomCategories);
                    }
                }
            }
        }
/* END: PostCode/PO BOX Exclusivity ========================================================== */
    }
}
