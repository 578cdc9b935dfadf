/*
 * Iterates over and navigates a bounded range of a doubly linked chain of ISequentialToken nodes,
 * where First and Last mark the ends of the range. Enumeration keeps its position in Current: null
 * means the iterator sits before First, and MoveNext follows Next links until it reaches Last. The
 * Next and Previous helpers do not touch Current. They take any token, refuse to step past the
 * range bounds and return null when a move is not allowed. Some helpers also refuse to cross a
 * line, sentence or tab boundary. GetEnumerator hands out a fresh iterator with the same bounds,
 * so separate loops never share a position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// This is a sequential token collection iterator that will use a bidirectional linked list (using ISequentialToken)
    /// </summary>
    public class SequentialTokenCollectionIterator : ISequentialTokenCollectionIterator, IEnumerator<ISequentialToken>
    {
        /// <summary>
        /// Range bounds: forward helpers stop at Last and backward helpers stop at First, even when
        /// the chain links beyond them.
        /// </summary>
        public ISequentialToken First
        {
            get;
            set;
        }

        public ISequentialToken Last
        {
            get;
            set;
        }

        #region Enumeration stuff
        /// <summary>
        /// A null value means enumeration has not started, so the next MoveNext lands on First.
        /// </summary>
        public ISequentialToken Current
        {
            get;
            set;
        }

        Object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        #endregion

        public void Dispose()
        {
        }

        public void Reset()
        {
            Current = null;
        }

        /// <summary>
        /// Places the iterator on the given token, so the next MoveNext moves to its Next token, or
        /// returns false if that token is Last.
        /// </summary>
        public void Reset(ISequentialToken current)
        {
            Current = current;
        }

        /// <summary>
        /// Checking against Last before advancing ends the loop at the range end even when
        /// Last.Next holds more tokens. For an empty range, First and Last are both null, so the
        /// very first call returns false. With a null Last, iteration runs until a null Next link.
        /// </summary>
        public bool MoveNext()
        {
            // Determine if we are at the end already
            if (Current == Last)
            {
                return false;
            }
            if (Current == null)
            {
                if (First != null)
                {
                    Current = First;
                }
            }
            else
            {
                Current = Current.Next;
            }
            return (Current != null);
        }

        /// <summary>
        /// When sameSentence is set, the neighbour must share both LineNumber and SentenceNumber
        /// with the item, otherwise null marks a boundary.
        /// </summary>
        public ISequentialToken Next(ISequentialToken item, bool sameSentence)
        {
            if (item != null && item != this.Last)
            {
                var nextItem = item.Next;
                if (nextItem != null)
                {
                    if (!sameSentence || (nextItem.LineNumber == item.LineNumber && nextItem.SentenceNumber == item.SentenceNumber))
                    {
                        return nextItem;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Next token (restrictive)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ISequentialToken NextRestrictive(ISequentialToken item)
        {
            // This is NextSameLine with one more rule: a tab after the item ends the run just as a
            // line change does.
            if (item != null && item != this.Last && !item.HasTabAfter)
            {
                var nextItem = item.Next;
                if (nextItem != null && nextItem.LineNumber == item.LineNumber)
                {
                    return nextItem;
                }
            }
            return null;
        }

        public ISequentialToken NextSameLine(ISequentialToken item)
        {
            if (item != null && item != this.Last)
            {
                var nextItem = item.Next;
                if (nextItem != null && nextItem.LineNumber == item.LineNumber)
                {
                    return nextItem;
                }
            }
            return null;
        }

        public ISequentialToken Next(ISequentialToken item)
        {
            if (item != null && item != this.Last)
            {
                return item.Next;
            }
            return null;
        }

        /// <summary>
        /// Walks howMany links, e.g. A-B-C-D with Last=D and howMany=2 from A gives C. With Last=B
        /// the walk stops at B with one step left and returns null. A howMany of zero or less
        /// returns null, not the item itself.
        /// </summary>
        public ISequentialToken Next(ISequentialToken item, int howMany)
        {
            if (howMany > 0)
            {
                while (item != null && item != this.Last && howMany > 0)
                {
                    howMany--;
                    item = item.Next;
                }
                // A count still above zero means the walk hit Last or a null link early, so no
                // partial move is reported.
                if (howMany == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of the forward version: the walk stops at First, and sameSentence demands a
        /// matching sentence and line.
        /// </summary>
        public ISequentialToken Previous(ISequentialToken item, bool sameSentence)
        {
            if (item != null && item != First)
            {
                var prevItem = item.Previous;
                if (prevItem != null)
                {
                    if (!sameSentence || (prevItem.SentenceNumber == item.SentenceNumber && prevItem.LineNumber == item.LineNumber))
                    {
                        return prevItem;
                    }
                }
            }
            return null;
        }

        public ISequentialToken PreviousRestrictive(ISequentialToken item)
        {
            // A tab before the item blocks the move, in the same way that a line change does.
            if (item != null && item != First && !item.HasTabBefore)
            {
                var prevItem = item.Previous;
                if (prevItem != null && prevItem.LineNumber == item.LineNumber)
                {
                    return prevItem;
                }
            }
            return null;
        }

        public ISequentialToken PreviousSameLine(ISequentialToken item)
        {
            if (item != null && item != First)
            {
                var prevItem = item.Previous;
                if (prevItem != null && prevItem.LineNumber == item.LineNumber)
                {
                    return prevItem;
                }
            }
            return null;
        }

        public ISequentialToken Previous(ISequentialToken item)
        {
            if (item != null && item != First)
            {
                return item.Previous;
            }
            return null;
        }

        /// <summary>
        /// Mirror of Next(item, howMany): for example, two steps back from D in A-B-C-D gives B,
        /// unless First stops the walk before both steps are taken.
        /// </summary>
        public ISequentialToken Previous(ISequentialToken item, int howMany)
        {
            if (howMany > 0)
            {
                while (item != null && item != First && howMany > 0)
                {
                    howMany--;
                    item = item.Previous;
                }
                if (howMany == 0)
                {
                    return item;
                }
            }
            return null;
        }

        public IEnumerator<ISequentialToken> GetEnumerator()
        {
            // A separate instance starts with Current null, so enumerating does not disturb this
            // iterator's own position.
            SequentialTokenCollectionIterator obj = new SequentialTokenCollectionIterator();
            obj.First = this.First;
            obj.Last = this.Last;
            return obj;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
