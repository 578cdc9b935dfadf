/*
 * Orders subjects in three ways. SubjectComparer compares token sequences one token at a time
 * using the position comparison. SubjectTextLengthComparer compares total token text length.
 * SubjectTextLengthComparerDesc reverses that length order. In the ascending comparers, a null
 * subject or null sequence sorts before a non-null one, and two nulls are equal.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
    internal static class Comparers
    {
        internal const Int32 xLessThanY = -1;
        internal const Int32 xEqualToY = 0;
        internal const Int32 xGreaterThanY = 1;


        /// <summary>
        /// The first pair of tokens that the position comparison finds unequal decides the order.
        /// Its value is returned unchanged and need not be exactly -1 or 1, so callers should test
        /// only the sign.
        /// </summary>
        internal class SubjectComparer<TSubject> : IComparer<TSubject> where TSubject : ISubject
        {
            public Int32 Compare(TSubject x, TSubject y)
            {
                if (x != null && y != null)
                {
                    return CompareEnumerables(Comparisons.GetCompareITokenPosition(), x.Tokens, y.Tokens);
                }
                else if (x != null)
                {
                    return xGreaterThanY;
                }
                else if (y != null)
                {
                    return xLessThanY;
                }
                else
                {
                    return xEqualToY;
                }
            }

            /// <summary>
            /// Checks for nulls before enumerating. A null comparison throws ArgumentNullException,
            /// and a null sequence sorts before any non-null one. Only two non-null sequences reach
            /// the element-by-element helper.
            /// </summary>
            internal static Int32 CompareEnumerables<Ttype>(Comparison<Ttype> compare, IEnumerable<Ttype> x, IEnumerable<Ttype> y)
            {
                if (compare == null)
                {
                    throw new ArgumentNullException("compare");
                }

                if (x != null)
                {
                    if (y != null)
                    {
                        return CompareEnumerablesUnsafe(compare, x, y);
                    }
                    else
                    {
                        return xGreaterThanY;
                    }
                }
                else
                {
                    if (y != null)
                    {
                        return xLessThanY;
                    }
                    else
                    {
                        return xEqualToY;
                    }
                }
            }

            /// <summary>
            /// Requires x and y to be non-null. It advances both enumerators together and stops at
            /// the first unequal pair. If one sequence runs out first, the shorter one sorts after
            /// the longer. For example, x = [a, b] against y = [a, b, c] matches twice, then x is
            /// exhausted and 1 is returned.
            /// </summary>
            private static Int32 CompareEnumerablesUnsafe<Ttype>(Comparison<Ttype> compare, IEnumerable<Ttype> x, IEnumerable<Ttype> y)
            {
                IEnumerator<Ttype> xEnumerator = x.GetEnumerator();
                IEnumerator<Ttype> yEnumerator = y.GetEnumerator();

                Boolean xMoved = xEnumerator.MoveNext();
                Boolean yMoved = yEnumerator.MoveNext();

                while (xMoved && yMoved)
                {
                    Int32 result = compare(xEnumerator.Current, yEnumerator.Current);

                    if (result != xEqualToY)
                    {
                        return result;
                    }

                    xMoved = xEnumerator.MoveNext();
                    yMoved = yEnumerator.MoveNext();
                }

                if (!xMoved && yMoved)
                {
                    return xGreaterThanY; // x comes second
                }

                if (!yMoved && xMoved)
                {
                    return xLessThanY; // x comes first
                }

                return xEqualToY;
            }
        }

        /// <summary>
        /// Sorts subjects by the total number of characters in their tokens, shortest first.
        /// </summary>
        internal class SubjectTextLengthComparer<TSubject> : IComparer<TSubject> where TSubject : ISubject
        {
            public Int32 Compare(TSubject x, TSubject y)
            {
                if (x != null)
                {
                    if (y != null)
                    {
                        return CompareTokenCollectionTextLength<IToken>(x.Tokens, y.Tokens);
                    }
                    else
                    {
                        return xGreaterThanY;
                    }
                }
                else
                {
                    if (y != null)
                    {
                        return xLessThanY;
                    }
                    else
                    {
                        return xEqualToY;
                    }
                }
            }

            /// <summary>
            /// Sums Text.Length over the non-null tokens of each sequence and returns the unclamped
            /// difference. Tokens "ab" and "c" (3) against "abcd" (4) give -1; against "a" they
            /// give 2. Null tokens add nothing.
            /// </summary>
            internal static Int32 CompareTokenCollectionTextLength<TToken>(IEnumerable<TToken> x, IEnumerable<TToken> y) where TToken : IToken
            {
                if (x != null)
                {
                    if (y != null)
                    {
                        Int32 textLength_x = 0;
                        foreach (TToken tokenX in x)
                        {
                            if (tokenX != null)
                            {
                                textLength_x += tokenX.Text.Length;
                            }
                        }

                        Int32 textLength_y = 0;
                        foreach (TToken tokenY in y)
                        {
                            if (tokenY != null)
                            {
                                textLength_y += tokenY.Text.Length;
                            }
                        }

                        return textLength_x - textLength_y;
                    }
                    else
                    {
                        return xGreaterThanY;
                    }
                }
                else
                {
                    if (y != null)
                    {
                        return xLessThanY;
                    }
                    else
                    {
                        return xEqualToY;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts longest first by reversing the ascending result. Because the whole result is
        /// flipped, null subjects sort after non-null ones here.
        /// </summary>
        internal class SubjectTextLengthComparerDesc<TSubject> : IComparer<TSubject> where TSubject : ISubject
        {
            /// <summary>
            /// Built once per closed generic type in the static constructor. The ascending comparer
            /// has no fields, so every call can share it.
            /// </summary>
            private static IComparer<TSubject> textLengthComparerAsc;

            static SubjectTextLengthComparerDesc()
            {
                textLengthComparerAsc = new SubjectTextLengthComparer<TSubject>();
            }

            public Int32 Compare(TSubject x, TSubject y)
            {
                Int32 result = textLengthComparerAsc.Compare(x, y);
                
                // Reverse the comparison value
                if (result > xEqualToY)
                {
                    return xLessThanY;
                }
                else if (result < xEqualToY)
                {
                    return xGreaterThanY;
                }

                return result;
            }
        }
    }
    
    
}
