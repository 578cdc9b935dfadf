/*
 * Holds what ItemIndexes records for one category: Sequences is the number of separate runs of it
 * in a comparer list, and Optional whether it may be absent. ExtendedIndexes is created empty on
 * first read.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    public class ItemRequirements
    {
        private HashSet<int> _extendedIndexes = null;

        public int Sequences { get; set; }
        public bool Optional { get; set; }
        public HashSet<int> ExtendedIndexes
        {
            get
            {
                return _extendedIndexes ?? (_extendedIndexes = new HashSet<int>());
            }
        }

        public ItemRequirements(int sequences, bool optional = false)
        {
            Sequences = sequences;
            Optional = optional;
        }
    }
}
