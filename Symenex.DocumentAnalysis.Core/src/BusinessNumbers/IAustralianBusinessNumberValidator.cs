using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
    /// <summary>
    /// Contract for algorithms that validate Australian Business Numbers.
    /// </summary>
    internal interface IAustralianBusinessNumberValidator
    {
        /// <summary>
        /// Takes the number as a list of individual digits.
        /// </summary>
        Boolean Validate(List<Int32> digits);
    }
}
