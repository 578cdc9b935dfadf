using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common.Comparers
{
    /// <summary>
    /// Base class for composite comparers which identify themselves by their type name in their string representation
    /// </summary>
    public abstract class CustomComparerBase : TokenComparerPlus
    {
        /// <summary>
        /// Prefixes every criteria text with the concrete type name, e.g. "GroupedTypeComparer: ",
        /// so different comparers with the same criteria are told apart.
        /// </summary>
        protected string FormattedComparerId;

        /// <summary>
        /// Instantiates the instance and constructs string used to identify self in logging methods
        /// </summary>
        /// <param name="category"></param>
        /// <param name="stackResults"></param>
        protected CustomComparerBase(string category, bool stackResults = false)
            : base(category, stackResults)
        {
            Init();
        }

        /// <summary>
        /// Instantiates the instance and constructs string used to identify self in logging methods
        /// </summary>
        /// <param name="categories"></param>
        /// <param name="stackResults"></param>
        protected CustomComparerBase(HashSet<string> categories, bool stackResults = false)
            : base(categories, stackResults)
        {
            Init();
        }

        /// <summary>
        /// Instantiates the instance and constructs string used to identify self in logging methods
        /// </summary>
        /// <param name="compareToText"></param>
        /// <param name="texts"></param>
        /// <param name="stackResults"></param>
        protected CustomComparerBase(bool compareToText, HashSet<string> texts, bool stackResults = false)
            : base(compareToText, texts, stackResults)
        {
            Init();
        }

        /// <summary>
        /// Returns a string representation of the object's criteria
        /// </summary>
        /// <param name="ignoreOptional"></param>
        /// <returns></returns>
        public override string ToString(bool ignoreOptional)
        {
            var builder = new StringBuilder(FormattedComparerId);
            // base.ToString(true) always drops the optional marker; it is applied once by the last
            // step.
            builder.Append(base.ToString(true));

            return ApplyOptionalFormattingIfRequired(builder, ignoreOptional);
        }

        private void Init()
        {
            // GetType gives the runtime type, so derived classes get their own name without
            // overriding.
            FormattedComparerId = string.Format("{0}: ", GetType().Name);
        }
    }
}
