using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
  {
  /// <summary>
  /// Ordered chain of tokens. A master list owns the links between tokens; a range made by Range
  /// shares the master's tokens and only narrows First and Last, so edits through a range reach the
  /// master.
  /// </summary>
  public class TokenLinkedList : SequentialTokenCollectionIterator, ISequentialTokenCollection
    {
    public delegate Boolean IsAcceptableToken(ISequentialToken token);

    public delegate Boolean ShouldCountText(ISequentialToken first, ISequentialToken last, ISequentialToken current);

    private Boolean _isReadOnly;
    private readonly TokenLinkedList _masterCollection;
    private readonly TokenLinkedList _parentCollection;
    private Int32 _count;

    // If all tokens of a specified sentence are needed (for example), the first and last tokens of that sentence 
    // could be set as starting and ending tokens and the list iterated.
    public bool IsReadOnly
      {
      get
        {
        // A range is read-only when its own flag is set or when its direct parent's flag is set;
        // only one level of parent is checked.
        return this._isReadOnly || (this._parentCollection != null && this._parentCollection._isReadOnly);
        }
      private set
        {
        this._isReadOnly = value;
        }
      }

    private Boolean IAmTheMasterCollection
      {
      get
        {
        // Only the list made by the public constructor has no parent, so this is true only for
        // that list.
        return _parentCollection == null;
        }
      }

    public Boolean IsARange
      {
      get
        {
        return _parentCollection != null;
        }
      }

    public TokenLinkedList()
      {
      this._masterCollection = this;
      }

    /// <summary>
    /// Creates a range over the parent. A null first or last takes the parent's bound, and the
    /// master is always inherited from the parent, so every range in a chain points at the same
    /// master.
    /// </summary>
    private TokenLinkedList(TokenLinkedList parentCollection, ISequentialToken first = null, ISequentialToken last = null)
      {
      this._masterCollection = parentCollection._masterCollection;
      this._parentCollection = parentCollection;
      First = first ?? parentCollection.First;
      Last = last ?? parentCollection.Last;
      }

    public TokenLinkedList Range(ISequentialToken first, ISequentialToken last = null)
      {
      return new TokenLinkedList(this, first, last);
      }

    public void Add(ISequentialToken token)
      {
      Insert(this.Last, token);
      }

    /// <summary>
    /// Does nothing and reports nothing when the list is read-only, the token is null, the token
    /// already belongs to a collection, or afterThisToken is not in this list or range. A null
    /// afterThisToken appends at Last.
    /// </summary>
    public void Insert(ISequentialToken afterThisToken, ISequentialToken token)
      {
      if(IsReadOnly == false
        && token != null
        && token.IsAMemberOfACollection == false
        && (afterThisToken == null || Contains(afterThisToken)))
        {
        AddAfterVerifiedValid(afterThisToken, token);
        }
      }

    /// <summary>
    /// Gives destinationToken the Id and TextIndex of sourceToken plus indexOffset, and its line
    /// and sentence numbers, and moves the source's trailing whitespace onto the destination. For
    /// example, with source Id 10 and indexOffset 1 the destination gets Id 11. It does not link
    /// the token into the list; it only prepares its fields.
    /// </summary>
    public void PrepareToInsert(ISequentialToken sourceToken, ISequentialToken destinationToken,
      int indexOffset, bool addWhiteSpaceBetween)
      {
      if (sourceToken != null)
        {
        destinationToken.Id = sourceToken.Id + indexOffset;
        destinationToken.TextIndex = sourceToken.TextIndex + indexOffset;
        destinationToken.HasWhiteSpaceBefore = addWhiteSpaceBetween; 
        destinationToken.HasWhiteSpaceAfter = sourceToken.HasWhiteSpaceAfter;
        // Must run after the source's old HasWhiteSpaceAfter has been copied to the destination in
        // the line before, otherwise that value is lost.
        sourceToken.HasWhiteSpaceAfter = addWhiteSpaceBetween;
        destinationToken.LineNumber = sourceToken.LineNumber;
        destinationToken.SentenceNumber = sourceToken.SentenceNumber;
        // Walks on from the destination through its linked neighbours, so the word-number shift
        // only spreads past the new token once it has been linked in.
        AdjustTokenNumberInSentence(destinationToken, 1);
        }
      }

    // Adjust the word numbers by the amount indicated for all of the rest of the tokens in the sentence.
    public void AdjustTokenNumberInSentence(ISequentialToken startingHere, Int32 changeAmount)
      {
      // A zero change or a null start leaves everything untouched. The walk stops when the
      // sentence number or the line number changes, so it never renumbers past either boundary.
      if (startingHere != null && changeAmount != 0)
        {
        Int32 currentSentenceNumber = startingHere.SentenceNumber, currentLineNumber = startingHere.LineNumber;
        do
          {
          startingHere.WordNumber += changeAmount;
          startingHere = Next(startingHere);
          }
        while (startingHere != null && startingHere.SentenceNumber == currentSentenceNumber
          && startingHere.LineNumber == currentLineNumber);
        }
      }

    // Assumes that the token is valid and afterThisToken is null or present in this collection.
    private void AddAfterVerifiedValid(ISequentialToken afterThisToken, ISequentialToken token)
      {
      // A null position means append after the current Last of this list or range.
      if (afterThisToken == null)
        {
        afterThisToken = Last;
        }

      // If this is a range...
      if (_parentCollection != null)
        {
        // Finally add the token.  Note that this will update the count correctly, first, and last up the chain.
        _parentCollection.AddAfterVerifiedValid(afterThisToken, token);
        }
      // This must be the full collection...
      else
        {
        token.MasterCollection = _masterCollection;
        token.Previous = afterThisToken;
        // With no afterThisToken the list is empty, so the token becomes the only element with no
        // neighbours.
        if (afterThisToken == null)
          {
          token.Next = null;
          }
        else
          {
          token.Next = afterThisToken.Next;
          afterThisToken.Next = token;
          if (token.Next != null)
            {
            token.Next.Previous = token;
            }
          }
        }
      // Only an insert after this level's own Last moves that level's Last. Inserting in the
      // middle leaves First and Last alone but still raises the count.
      if (afterThisToken == Last)
        {
        Last = token;
        if (First == null)
          {
          First = token;
          }
        }
      ++_count;
      }

    // After this call the source collection will be empty.
    public void Concatenate(TokenLinkedList source)
      {
      // Only two writable master lists can be joined; ranges are refused because they do not own
      // the links.
      if (IsReadOnly == false && IAmTheMasterCollection && source != null && source.IAmTheMasterCollection
        && source.IsReadOnly == false)
        {
        ISequentialToken current = source.First;
        if (current != null)
          {
          if (First == null)
            {
            // Because the loop below sets Last token by token, the tail of this list ends up at
            // the last token of source, and each moved token's MasterCollection is switched to
            // this list.
            First = current;
            }
          if (Last == null)
            {
            Last = current;
            }
          else
            {
            Last.Next = current;
            current.Previous = Last;
            }
          do
            {
            current.MasterCollection = this._masterCollection;
            Last = current;
            current = current.Next;
            ++_count;
            }
          while (current != null);
          // Now empty out source.
          source.First = null;
          source.Last = null;
          source.Current = null;
          source._count = 0;
          }
        }
      }

    /// <summary>
    /// Returns true if the token was in this list and removed.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public Boolean Remove(ISequentialToken token)
      {
      // Membership is tested only by a shared master, so a token outside this range's bounds but
      // in the same master is still unlinked from the master and true is returned.
      if(IsReadOnly == false && token != null && token.MasterCollection == this._masterCollection)
        {
        // First, Current and Last are moved before the token is unlinked, because Next and
        // Previous are still needed to find the neighbours.
        if (token == First)
          {
          First = Next(token);
          }
        if (token == Current)
          {
          // When Current is Last it steps back; otherwise it steps forward, so the cursor stays on
          // a remaining token where one exists.
          Current = Current == Last ? Previous(token) : Next(token);
          }
        if (token == Last)
          {
          Last = Previous(token);
          }
        // A range adjusts only its own bounds and lets the parent chain do the unlinking and
        // counting; a parent does not move its own First or Last unless the token is at one of
        // them.
        if (_parentCollection != null)
          {
          // Let the parent do the removal work.
          _parentCollection.Remove(token);
          }
        else
          {
          if (token.Previous != null)
            {
            token.Previous.Next = token.Next;
            }
          if (token.Next != null)
            {
            token.Next.Previous = token.Previous;
            }
          // The removed token is left fully detached with no links and no collection, so it can be
          // added to a collection again.
          token.Previous = token.Next = null;
          token.MasterCollection = null;
          --_count;
          }
        return true;
        }
      return false;
      }

    public Int32 Count
      {
      get
        {
        // Only the master keeps a running count. A range counts by walking from First to Last,
        // which costs time in proportion to its length.
        if (IAmTheMasterCollection)
          {
          // It is already kept up to date.
          return this._count;
          }
        Int32 count = 0;
        IEnumerator<ISequentialToken> iterator = GetEnumerator();
        while (iterator.MoveNext())
          {
          ++count;
          }
        return count;
        }
      }

    /// <summary>
    /// Counts tokens from start through end inclusive. If end is never reached the count runs to
    /// the end of the list, and a null start gives 0.
    /// </summary>
    public Int32 CountThese(ISequentialToken start, ISequentialToken end)
      {
      Int32 count = 0;
      while (start != null)
        {
        ++count;
        if (start == end)
          {
          break;
          }
        start = Next(start);
        }
      return count;
      }

    /// <summary>
    /// Stops walking as soon as the target is reached, so a check against a long range costs at
    /// most count steps. A count of 0 or less is always true.
    /// </summary>
    public Boolean IsCountAtLeast(Int32 count)
      {
      Int32 counter = 0;
      IEnumerator<ISequentialToken> iterator = GetEnumerator();
      while (iterator.MoveNext())
        {
        ++counter;
        if (counter >= count)
          {
          return true;
          }
        }
      return counter >= count;
      }

    // Counts the number of tokens in the collection up to and including stopCountingAt.
    // Usage:  if(tokens.CountAtLeast(5) == 5) { ... }
    public Int32 CountAtLeast(Int32 stopCountingAt)
      {
      Int32 count = 0;
      if (stopCountingAt > 0)
        {
        foreach (ISequentialToken current in this)
          {
          if (current != null)
            {
            ++count;
            if (count >= stopCountingAt)
              {
              break;
              }
            }
          }
        }
      return count;
      }

    // Count tokens with specified text/categories that appear from first through last.
    public Int32 CountText(HashSet<String> texts, HashSet<String> withThisCategory = null,
      HashSet<String> notWithThisCategory = null, ISequentialToken first = null, ISequentialToken last = null,
      Int32 maximumCount = Int32.MaxValue, ShouldCountText shouldCountText = null)
      {
      Int32 count = 0;
      if (texts != null && texts.Count > 0)
        {
        // Range is built over this list, so first may be any token of the same master; a token
        // outside this list's bounds is still accepted.
        foreach (ISequentialToken at in Range((first ?? First), last))
          {
          if (at != null && texts.Contains(at.Text)
            && (withThisCategory == null || at.HasCategory(withThisCategory))
            && (notWithThisCategory == null || at.HasCategory(notWithThisCategory) == false)
            && (shouldCountText == null || shouldCountText(first, last, at)))
            {
            ++count;
            if (count >= maximumCount)
              {
              break;
              }
            }
          }
        }
      return count;
      }

    public Boolean IsEmpty
      {
      get
        {
        return this.First == null;
        }
      }

    /// <summary>
    /// On a master, any token with the same master is reported as contained without walking. On a
    /// range the First/Last shortcut is tried before the linear walk.
    /// </summary>
    public Boolean Contains(ISequentialToken token)
      {
      if(token != null && token.MasterCollection == this._masterCollection)
        {
        // If this is the master collection we know the token belongs to this collection.
        // If the token is equal to the first or last token, we know it also belongs to this collection.
        if(IAmTheMasterCollection || token == First || token == Last)
          {
          return true;
          }
        // Do the expensive search to determine inclusion in a partial collection.
        foreach (ISequentialToken current in this)
          {
          // Since they must be in the same master collection, object equality can be used.
          if(current == token)
            {
            return true;
            }
          }
        }
      return false;
      }

    public void Clear()
      {
      if (IsReadOnly == false)
        {
        // A range must not unlink shared tokens, so for a range this only clears its own bounds
        // and cursor; the tokens stay in the master.
        if (IAmTheMasterCollection)
          {
          while (Last != null)
            {
            Remove(Last);
            }
          }
        First = Last = Current = null;
        }
      }

    /// <summary>
    /// Copies until the array is full and then silently stops; a negative arrayIndex copies
    /// nothing.
    /// </summary>
    public void CopyTo(ISequentialToken[] array, Int32 arrayIndex)
      {
      if(arrayIndex >= 0)
        {
        Int32 arrayLength = array.Length;
        foreach(ISequentialToken token in this)
          {
          if (arrayIndex >= arrayLength)
            {
            return;
            }
          array[arrayIndex++] = token;
          }
        }
      }

    public List<String> ToStringList(Boolean skipFirstLine = false)
      {
      // Passes an empty space string, so spaces are dropped from the list while tabs and line
      // breaks are kept.
      return ToStringList(null, null, String.Empty, skipFirstLine);
      }

    // Creates a list of string w/whitespace inferred - the first item in the list is always the first item - there are no extraneous whitespace entries at the beginning or end.
    public List<String> ToStringList(String newLineString, String tabString, String spaceString, Boolean skipFirstLine)
      {
      List<String> list = new List<String>();
      ISequentialToken prev = null;
      if(newLineString == null)
        {
        newLineString = Environment.NewLine;
        }
      if(tabString == null)
        {
        tabString = "\t";
        }
      foreach (ISequentialToken at in this)
        {
        // Skips tokens only while they are on line 1; the first token on any other line turns
        // skipping off for good, so a later line 1 is never skipped again.
        if (skipFirstLine)
          {
          if (at.LineNumber == 1)
            {
            continue;
            }
          else
            {
            skipFirstLine = false;
            }
          }
        if (prev != null && at.LineNumber != prev.LineNumber
          && !String.IsNullOrEmpty(newLineString))
          {
          list.Add(newLineString);
          // Deal with a blank line.
          if (at.LineNumber > prev.LineNumber + 1)
            {
            list.Add(newLineString);
            }
          }
        // Special processing is needed here to only add one item to the list.  We don't want extraneous whitespace entries at the beginning or end of the collection.
        if (at.HasWhiteSpaceBefore)
          {
          if (at.HasTabBefore)
            {
            if (!String.IsNullOrEmpty(tabString))
              {
              list.Add(tabString);
              }
            }
          else
            {
            if (!String.IsNullOrEmpty(spaceString))
              {
              list.Add(spaceString);
              }
            }
          }
        list.Add(at.Text);
        prev = at;
        }
      if (prev != null && prev.HasWhiteSpaceAfter)
        {
        if (prev.HasTabAfter)
          {
          if (!String.IsNullOrEmpty(tabString))
            {
            list.Add(tabString);
            }
          }
        else
          {
          if (!String.IsNullOrEmpty(spaceString))
            {
            list.Add(spaceString);
            }
          }
        }
      return list;
      }

    public List<ISequentialToken> ToList()
      {
      // Copies the tokens between First and Last of this list, so for a range only that range is
      // copied.
      return new List<ISequentialToken>(this);
      }

    public List<ISequentialToken> ToList(ISequentialToken start, ISequentialToken end = null)
      {
      List<ISequentialToken> list = new List<ISequentialToken>();
      if (start != null)
        {
        // Equal start and end return that single token without building a range.
        if (start == end)
          {
          list.Add(start);
          }
        else
          {
          foreach (ISequentialToken at in Range(start, end))
            {
            list.Add(at);
            }
          }
        }
      return list;
      }

    // The returned list will end sooner if the last token in the collection is reached.
    public static List<IToken> ToITokenList(ISequentialToken first, Int32 howMany)
      {
      List<IToken> list = new List<IToken>();
      // Follows the raw Next links, so the walk is not bounded by any range.
      for (ISequentialToken at = first; at != null && howMany > 0; --howMany, at = at.Next)
        {
        list.Add(at);
        }
      return list;
      }

    // Create a list of tokens in the given inclusive range.
    public static List<IToken> ToITokenList(ISequentialToken first, ISequentialToken last)
      {
      List<IToken> list = new List<IToken>();
      if (first != null)
        {
        if (first != last && last != null)
          {
          do
            {
            list.Add(first);
            first = first.Next;
            }
          while (first != last);
          }
        list.Add(first);
        }
      return list;
      }

    public List<IToken> ToTokenListFast(ISequentialToken first, ISequentialToken last)
      {
      return ToITokenList(first, last);
      }

    public List<String> TextToList()
      {
      List<String> list = new List<String>();
      foreach (ISequentialToken at in this)
        {
        list.Add(at.Text);
        }
      return list;
      }

    public List<Int32> IdsToList()
      {
      List<Int32> list = new List<Int32>();
      foreach (ISequentialToken at in this)
        {
        list.Add(at.Id);
        }
      return list;
      }

    public Boolean IsNextCategory(ISequentialToken item, params String[] categories)
      {
      return IsNextCategory(item, 1, categories);
      }

    public Boolean IsNextCategory(ISequentialToken item, Int32 howMany, params String[] categories)
      {
      // Looks howMany tokens ahead; if the walk leaves the list the result is false.
      ISequentialToken next = Next(item, howMany);
      return next != null && next.HasCategory(categories);
      }

    public Boolean IsPreviousCategory(ISequentialToken item, params String[] categories)
      {
      return IsPreviousCategory(item, 1, categories);
      }
    public Boolean IsPreviousCategory(ISequentialToken item, Int32 howMany, params String[] categories)
      {
      ISequentialToken previous = Previous(item, howMany);
      return previous != null && previous.HasCategory(categories);
      }

    public Boolean IsImmediatelyFollowedBy(ISequentialToken token, String text)
      {
      // Trailing whitespace on the token means the next token is not directly attached, so false
      // is returned.
      if (token != null && token.HasWhiteSpaceAfter == false)
        {
        ISequentialToken next = Next(token);
        // A match is also refused across a sentence or line boundary, even when there is no
        // whitespace in between.
        if (next != null && next.SentenceNumber == token.SentenceNumber
          && next.LineNumber == token.LineNumber && next.Text.Equals(text))
          {
          return true;
          }
        }
      return false;
      }

    public Boolean IsImmediatelyPrecededBy(ISequentialToken token, String text)
      {
      if (token != null && token.HasWhiteSpaceBefore == false)
        {
        ISequentialToken previous = Previous(token);
        if (previous != null && previous.SentenceNumber == token.SentenceNumber
          && previous.LineNumber == token.LineNumber && previous.Text.Equals(text))
          {
          return true;
          }
        }
      return false;
      }

    /// <summary>
    /// Builds the text that follows token, one token at a time, and checks it after each token both
    /// without and with a single trailing space. A null list follows raw Next links. The loop stops
    /// once the built text is at least as long as text. For example, with tokens "New" and "York"
    /// and a space after "New", "New York" matches on the second token.
    /// </summary>
    public static Boolean IsTokenFollowedBy(TokenLinkedList tokenLinkedList, ISequentialToken token, String text,
      StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
      {
      if (token != null)
        {
        String summary = String.Empty;
        for (ISequentialToken next = tokenLinkedList != null ? tokenLinkedList.Next(token) : token.Next;
          (next != null) && summary.Length < text.Length; next = tokenLinkedList != null ?
          tokenLinkedList.Next(next) : next.Next)
          {
          summary += next.Text;
          if (summary.Equals(text, comparison))
            {
            return true;
            }
          // Try it with the whitespace character included.
          if (next.HasWhiteSpaceAfter)
            {
            summary += " ";
            }
          if (summary.Equals(text, comparison))
            {
            return true;
            }
          }
        // Will be not equal in the event this is a partial match (summary is longer than text).
        if (summary.Trim().Equals(text, comparison))
          {
          return true;
          }
        }
      return false;
      }

    public Boolean IsFollowedBy(ISequentialToken token, String text, StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
      {
      return IsTokenFollowedBy(this, token, text, comparison);
      }

    public static Boolean IsTokenPrecededBy(TokenLinkedList tokenLinkedList, ISequentialToken token, String text,
      StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
      {
      if (token != null)
        {
        // There may be a situation where an empty string would return this method true and it will take additional characters to resolve this.
        String summary = String.Empty;
        for (ISequentialToken previous = tokenLinkedList != null ? tokenLinkedList.Previous(token) : token.Previous;
          (previous != null) && summary.Length < text.Length; previous = tokenLinkedList != null ?
          tokenLinkedList.Previous(previous) : previous.Previous)
          {
          summary = previous.Text + summary;
          if (summary.Equals(text, comparison))
            {
            return true;
            }
          // Try it with the whitespace character included.
          if (previous.HasWhiteSpaceBefore)
            {
            summary = " " + summary;
            }
          if (summary.Equals(text, comparison))
            {
            return true;
            }
          }
        // Will be not equal in the event this is a partial match (summary is longer than text).
        if (summary.Trim().Equals(text, comparison))
          {
          return true;
          }
        }
      return false;
      }

    public Boolean IsPrecededBy(ISequentialToken token, String text,
      StringComparison comparison = StringComparison.CurrentCultureIgnoreCase)
      {
      return IsTokenPrecededBy(this, token, text, comparison);
      }

    // Or return an empty string if not.
    public String PreviousText(ISequentialToken item)
      {
      ISequentialToken previous = Previous(item);
      return previous != null ? previous.Text : String.Empty;
      }

    // Skips past any hyphens and moves back one more.
    public String PreviousTextSkipHyphen(ISequentialToken item)
      {
      ISequentialToken previous = Previous(item);
      // Only one hyphen token is skipped.
      if (previous != null && previous.Text == "-")
        {
        previous = Previous(previous);
        }
      return previous != null ? previous.Text : String.Empty;
      }

    public String PreviousText(ISequentialToken item, Int32 howMany)
      {
      ISequentialToken previous = Previous(item, howMany);
      return previous != null ? previous.Text : String.Empty;
      }

    // Returns the default value if there is no previous token
    public String PreviousText(ISequentialToken item, String defaultValue)
      {
      ISequentialToken previous = Previous(item);
      return previous != null ? previous.Text : defaultValue;
      }

    // The token that is identified is the token to the left of the first matching sequence.
    // [texts] and the items before it are in reverse order (Example:  previousText.IsPreviousTextSequence(stars[0], false, StringComparison.CurrentCultureIgnoreCase, "»", "«",  "\""))
    public ISequentialToken IsPreviousTextSequence(ISequentialToken item, Boolean sameSentence,
      StringComparison comparison, params String[] texts)
      {
      // Must end on the first token of the last array item (reverse).
      if (item != null && texts != null && texts.Length > 0)
        {
        for (Int32 index = texts.Length - 1; index >= 0; --index)
          {
          String target = texts[index];
          // With sameSentence set, Previous is passed that flag, so the match cannot leave the
          // sentence.
          item = Previous(item, sameSentence);
          if(target == null || item == null || target.Equals(item.Text, comparison) == false)
            {
            return null;
            }
          }
        return item;
        }
      return null;
      }

    // Also returns false if there is no next token to the item.
    public Boolean IsNextTextAQuote(ISequentialToken item, Boolean sameLine)
      {
      ISequentialToken next = Next(item, sameLine);
      return next != null && StringHelper.IsQuote(next.Text);
      }

    // Also returns false if there is no previous token to the item.
    public Boolean IsPreviousTextAQuote(ISequentialToken item, Boolean sameLine)
      {
      ISequentialToken previous = Previous(item, sameLine);
      return previous != null && StringHelper.IsQuote(previous.Text);
      }
    public Boolean IsPreviousText(ISequentialToken item, params String[] texts)
      {
      return IsPreviousText(item, 1, texts);
      }
    public Boolean IsPreviousText(ISequentialToken item, Int32 howMany, params String[] texts)
      {
      ISequentialToken previous = Previous(item, howMany);
      return previous != null && previous.IsTextEqual(texts);
      }

    public Boolean IsPreviousNumericValueLikelyAYear(ISequentialToken item, Boolean skipPunctuation = false)
      {
      // With skipPunctuation set, the search is kept on the item's own line.
      ISequentialToken previous = skipPunctuation ? PreviousSkipPunctuation(item, 1, true) : Previous(item);
      if (previous == null)
        {
        return false;
        }
      return Token.IsLikelyYear(previous.NumericValue);
      }

    public Boolean IsPreviousNumericValue(ISequentialToken item, Decimal minimumInclusive,
      Decimal maximumInclusive, Boolean skipPunctuation = false)
      {
      ISequentialToken previous = skipPunctuation ? PreviousSkipPunctuation(item, 1, true) : Previous(item);
      return (previous != null && previous.NumericValue >= minimumInclusive && previous.NumericValue <= maximumInclusive);
      }

    public Boolean IsNextNumericValue(ISequentialToken item, Decimal minimumInclusive, Decimal maximumInclusive)
      {
      ISequentialToken next = Next(item);
      return (next != null && next.NumericValue >= minimumInclusive && next.NumericValue <= maximumInclusive);
      }

    // Or return an empty string if not.
    public String NextText(ISequentialToken item)
      {
      ISequentialToken next = Next(item);
      return next != null ? next.Text : String.Empty;
      }

    // Or returns the next token after a dash (hyphen).
    public String NextTextSkipHyphen(ISequentialToken item, Boolean sameSentence = false)
      {
      ISequentialToken next = Next(item);
      if (next != null && next.Text == "-")
        {
        next = Next(next);
        }
      return next != null && (sameSentence == false || next.SentenceNumber == item.SentenceNumber) ?
        next.Text : String.Empty;
      }

    // Or return the default value if not.
    public String NextText(ISequentialToken item, String defaultValue)
      {
      ISequentialToken next = Next(item);
      return next != null ? next.Text : defaultValue;
      }

    /// <summary>
    /// Determines if the next item in the list is one of the array of texts
    /// </summary>
    /// <returns>true if it is</returns>
    public Boolean IsNextText(ISequentialToken item, params String[] texts)
      {
      return IsNextText(item, 1, texts);
      }

    /// <summary>
    /// Determines if the next item in the list is one of the array of texts
    /// </summary>
    /// <param name="howMany">how many token should be looked ahead.  The default is 1</param>
    /// <returns>true if it is</returns>
    public Boolean IsNextText(ISequentialToken item, Int32 howMany, params String[] texts)
      {
      ISequentialToken next = Next(item, howMany);
      return next != null && next.IsTextEqual(texts);
      }

    /// <summary>
    /// Returns the last of the set of tokens if they are all texts
    /// </summary>
    public ISequentialToken IsNextTextSequence(ISequentialToken item, StringComparison comparison,
      params String[] texts)
      {
      return IsNextTextSequence(item, comparison, texts as IEnumerable<String>);
      }

    /// <summary>
    /// Returns the last of the set of tokens if they are all texts
    /// </summary>
    public ISequentialToken IsNextTextSequence(ISequentialToken item, StringComparison comparison,
      IEnumerable<String> texts)
      {
      ISequentialToken lastToken = null;
      if (texts == null)
        {
        return null;
        }
      foreach(Object textsObject in texts)
        {
        String text = textsObject as String;
        if (item == null || item.Text.Equals(text, comparison) == false)
          {
          return null;
          }
        lastToken = item;
        item = Next(item);
        }
      return lastToken;
      }

    /// <summary>
    /// Returns the last of the set of tokens if they are all texts
    /// </summary>
    public Boolean IsNextTextSequence(ISequentialToken startingToken, ref ISequentialToken setToEndTokenOnlyIfMatched,
      Boolean sameSentence, StringComparison comparison, params String[] texts)
      {
      return IsNextTextSequence(startingToken, ref setToEndTokenOnlyIfMatched, sameSentence, comparison,
        texts as IEnumerable<String>);
      }

    /// <summary>
    /// Returns the last of the set of tokens if they are all texts
    /// </summary>
    public Boolean IsNextTextSequence(ISequentialToken startingToken, ref ISequentialToken setToEndTokenOnlyIfMatched,
      Boolean sameSentence, StringComparison comparison, IEnumerable<String> texts)
      {
      ISequentialToken endingToken = null;
      if (texts != null)
        {
        foreach (Object textsObject in texts)
          {
          String text = textsObject as String;
          if (startingToken == null || startingToken.Text.Equals(text, comparison) == false)
            {
            endingToken = null;
            break;
            }
          endingToken = startingToken;
          // With sameSentence set, Next is passed that flag, so the sequence cannot run past the
          // sentence.
          startingToken = Next(startingToken, sameSentence);
          }
        }
      if (endingToken != null)
        {
        setToEndTokenOnlyIfMatched = endingToken;
        return true;
        }
      return false;
      }

    /// <summary>
    /// Returns the first previous token that isn't whatever you specify
    /// null if it doesn't exist
    /// </summary>
    public ISequentialToken PreviousSkip(ISequentialToken item, String textToSkip, Int32 howMany = 1,
      Boolean sameLine = false)
      {
      if (item != null)
        {
        Int32 lineNumber = item.LineNumber;
        item = Previous(item);
        while (item != null && (sameLine == false || item.LineNumber == lineNumber))
          {
          if (item.Text != textToSkip)
            {
            --howMany;
            if (howMany <= 0)
              {
              return item;
              }
            }
          item = Previous(item);
          }
        }
      return null;
      }

    /// <summary>
    /// Returns the first previous token that isn't punctuation
    /// null if it doesn't exist
    /// </summary>
    public ISequentialToken PreviousSkipPunctuation(ISequentialToken item, Int32 howMany = 1, Boolean sameLine = false)
      {
      if (item != null)
        {
        Int32 lineNumber = item.LineNumber;
        item = Previous(item);
        while (item != null && (sameLine == false || item.LineNumber == lineNumber))
          {
          if (StringHelper.IsPunctuation(item.Text) == false)
            {
            --howMany;
            if (howMany <= 0)
              {
              return item;
              }
            }
          item = Previous(item);
          }
        }
      return null;
      }

    /// <summary>
    /// Returns the first next token that isn't punctuation
    /// null if it doesn't exist
    /// </summary>
    public ISequentialToken NextSkipPunctuation(ISequentialToken item, Int32 howMany = 1, Boolean sameLine = false)
      {
      if (item != null)
        {
        Int32 lineNumber = item.LineNumber;
        item = Next(item);
        while (item != null && (sameLine == false || item.LineNumber == lineNumber))
          {
          if (StringHelper.IsPunctuation(item.Text) == false)
            {
            --howMany;
            if (howMany <= 0)
              {
              return item;
              }
            }
          item = Next(item);
          }
        }
      return null;
      }

    /// <summary>
    /// Returns the first next token that isn't punctuation, unless it is a period
    /// null if it doesn't exist
    /// </summary>
    public ISequentialToken NextSkipPunctuationButNotPeriods(ISequentialToken item, Int32 howMany = 1, Boolean sameLine = false)
      {
      if (item != null)
        {
        Int32 lineNumber = item.LineNumber;
        item = Next(item);
        while (item != null && (sameLine == false || item.LineNumber == lineNumber))
          {
          if (StringHelper.IsPunctuation(item.Text) == false || item.Text == ".")
            {
            --howMany;
            if (howMany <= 0)
              {
              return item;
              }
            }
          item = Next(item);
          }
        }
      return null;
      }

    /// <summary>
    /// Returns the first next token that isn't whatever you specify
    /// null if it doesn't exist
    /// </summary>
    public ISequentialToken NextSkip(ISequentialToken item, String textToSkip, Int32 howMany = 1, Boolean sameLine = false)
      {
      if (item != null)
        {
        Int32 lineNumber = item.LineNumber;
        item = Next(item);
        while (item != null && (sameLine == false || item.LineNumber == lineNumber))
          {
          if (item.Text != textToSkip)
            {
            --howMany;
            if (howMany <= 0)
              {
              return item;
              }
            }
          item = Next(item);
          }
        }
      return null;
      }

    public ISequentialToken FindCategory(params String[] categories)
      {
      return FindCategory(this.First, categories);
      }
    /// <summary>
    /// A null start searches the whole list. A start token from another master makes the search
    /// return null.
    /// </summary>
    public ISequentialToken FindCategory(ISequentialToken startingAt, params String[] categories)
      {
      if (categories != null && categories.Length > 0)
        {
        if (startingAt == null || startingAt.MasterCollection == this._masterCollection)
          {
          foreach (ISequentialToken token in this.Range(startingAt))
            {
            if (token.HasCategory(categories))
              {
              return token;
              }
            }
          }
        }
      return null;
      }

    public ISequentialToken FindText(StringComparison stringComparison, String text)
      {
      return FindText(this.First, stringComparison, text);
      }
    public ISequentialToken FindText(ISequentialToken startingAtToken, StringComparison stringComparison, String text)
      {
      while(startingAtToken != null && String.Equals(text, startingAtToken.Text, stringComparison) == false)
        {
        startingAtToken = Next(startingAtToken);
        }
      return startingAtToken;
      }

    /// <summary>
    /// Returns the first occurring matching token
    /// </summary>
    public ISequentialToken FindFirstText(ISequentialToken startingAtToken, Boolean startingAtLine,
      StringComparison stringComparison, params String[] texts)
      {
      if (texts != null)
        {
        while (startingAtToken != null)
          {
          // With startingAtLine set, only tokens with WordNumber 0 or 1 are tested.
          if (startingAtLine == false || startingAtToken.WordNumber <= 1)
            {
            foreach (String text in texts)
              {
              if (startingAtToken.Text.Equals(text, stringComparison))
                {
                return startingAtToken;
                }
              }
            }
          startingAtToken = Next(startingAtToken);
          }
        }
      return null;
      }

    /// <summary>
    /// Looks for every sequence from the start and keeps whichever match comes earliest according
    /// to Token.Precedes.
    /// </summary>
    public ISequentialToken FindFirstTextSequence(Boolean startingALine, List<List<String>> textSequences)
      {
      ISequentialToken found = null;
      if (textSequences != null)
        {
        foreach(List<String> textSequence in textSequences)
          {
          found = Token.Precedes(found, FindTextSequence(null, found, startingALine, false,
            StringComparison.Ordinal, textSequence)) as ISequentialToken;
          }
        }
      return found;
      }

    public ISequentialToken FindAfterTextSequence(params String[] textSequence)
      {
      return FindTextSequence(null, null, false, true, StringComparison.Ordinal,
        new List<String>(textSequence));
      }

    public ISequentialToken FindAfterTextSequence(ISequentialToken startingAtToken,
      StringComparison comparison, params String[] textSequence)
      {
      return FindTextSequence(startingAtToken, null, false, true, comparison, new List<String>(textSequence));
      }

    public ISequentialToken FindAfterTextSequence(List<String> textSequence)
      {
      return FindTextSequence(null, null, false, true, StringComparison.Ordinal, textSequence);
      }

    // startingALine indicates wordNumber must be 1; not startsWithCapitalLetter.
    public ISequentialToken FindTextSequence(ISequentialToken startingAtToken, ISequentialToken stopAtToken,
      Boolean startingALine, Boolean after, StringComparison comparison, params String[] textSequence)
      {
      return FindTextSequence(startingAtToken, stopAtToken, startingALine, after, comparison,
        new List<String>(textSequence));
      }

    // Searching for a sequence of texts.
    private ISequentialToken FindTextSequence(ISequentialToken startingAtToken, ISequentialToken stopAtToken,
      Boolean startingALine, Boolean after, StringComparison comparison, List<String> textSequence)
      {
      if (textSequence != null && textSequence.Count > 0)
        {
        startingAtToken = startingAtToken ?? First;
        // stopAtToken is excluded as a starting point, but a match that begins before it may run
        // past it.
        for (; startingAtToken != null && startingAtToken != stopAtToken; startingAtToken = Next(startingAtToken))
          {
          if(startingALine == false || startingAtToken.WordNumber <= 1)
            {
            ISequentialToken token = startingAtToken;
            Boolean allEqual = true;
            foreach(String text in textSequence)
              {
              if (token == null || String.Equals(text, token.Text, comparison) == false)
                {
                allEqual = false;
                break;
                }
              token = Next(token);
              }
            if(allEqual)
              {
              return after ? token : startingAtToken;
              }
            }
          }
        }
      return null;
      }

    public ISequentialToken FindTextSequence(Boolean startingALine, Boolean returnTheTokenAfterTheSequence,
      StringComparison comparison, TokenLinkedList tokenSequence)
      {
      return FindTextSequence(null, null, startingALine, returnTheTokenAfterTheSequence, comparison,
        tokenSequence);
      }

    // Returns null if tokenSequence is null.
    public ISequentialToken FindTextSequence(ISequentialToken startingAtToken, ISequentialToken stopAtToken,
      Boolean onlyIfStartingALine, Boolean returnTheTokenAfterTheSequence, StringComparison comparison,
      TokenLinkedList tokenSequence)
      {
      if (tokenSequence != null && tokenSequence.IsEmpty == false)
        {
        if (startingAtToken == null)
          {
          startingAtToken = First;
          }
        while (startingAtToken != null && startingAtToken != stopAtToken)
          {
          if (onlyIfStartingALine == false || startingAtToken.WordNumber <= 1)
            {
            ISequentialToken token = startingAtToken;
            Boolean allEqual = true;
            foreach (ISequentialToken ct in tokenSequence)
              {
              if (token == null || String.Equals(ct.Text, token.Text, comparison) == false)
                {
                allEqual = false;
                break;
                }
              token = Next(token);
              }
            if (allEqual)
              {
              return returnTheTokenAfterTheSequence ? token : startingAtToken;
              }
            }
          startingAtToken = Next(startingAtToken);
          }
        }
      return null;
      }

    public ISequentialToken FindTextStartingALineFollowedByEither(ISequentialToken startingAtToken, 
      String startsWithText, params String[] followedByAnyOfTheseText)
      {
      while (startingAtToken != null)
        {
        startingAtToken = FindTextStartingALine(startingAtToken, startsWithText);
        if (startingAtToken != null)
          {
          if (followedByAnyOfTheseText == null)
            {
            return startingAtToken;
            }
          else
            {
            ISequentialToken next = Next(startingAtToken);
            foreach (String text in followedByAnyOfTheseText)
              {
              if (next != null && next.Text == text)
                {
                return startingAtToken;
                }
              else if (text == "\n")
                {
                // The text "\n" in the follow list matches when the found token is the last on its
                // line, or the last in the list.
                if (next == null || next.LineNumber > startingAtToken.LineNumber)
                  {
                  return startingAtToken;
                  }
                }
              }
            // The search goes on from the token after the failed candidate.
            startingAtToken = next;
            }
          }
        }
      return null;
      }

    // Returns the first occurance that matches the sequence at the beginning of a line (WordNumber is 1).
    // Also see FindTextStartingALineFollowedByEither and FindTextStartingALine
    // Problem if WordNumbers aren't set correctly in the list.
    public ISequentialToken FindTextStartingALine(ISequentialToken startingAtToken, params String[] textSequence)
      {
      return FindTextSequence(startingAtToken, null, true, false, StringComparison.Ordinal,
        textSequence);
      }

    public ISequentialToken FindTextStartingALine(ISequentialToken startingAtToken, String startsWithText)
      {
      while (startingAtToken != null)
        {
        // Line starts are found only through WordNumber 0 or 1, so wrong word numbers make this
        // miss line starts.
        if (startingAtToken.WordNumber <= 1 && startingAtToken.Text == startsWithText)
          {
          return startingAtToken;
          }
        startingAtToken = Next(startingAtToken);
        }
      return null;
      }

    public static ISequentialToken Contains(IEnumerable<ISequentialToken> tokens, String text, StringComparison comparer)
      {
      if (tokens != null)
        {
        foreach (ISequentialToken token in tokens)
          {
          if (token != null && String.Equals(token.Text, text, comparer))
            {
            return token;
            }
          }
        }
      return null;
      }

    /// <summary>
    /// Always returns exactly howMany entries and fills positions past the end of the list with
    /// empty. A negative howMany makes the List constructor throw.
    /// </summary>
    public List<ISequentialToken> GetSafe(ISequentialToken startingAt, Int32 howMany, ISequentialToken empty)
      {
      List<ISequentialToken> list = new List<ISequentialToken>(howMany);
      while(howMany > 0)
        {
        list.Add(startingAt ?? empty);
        --howMany;
        startingAt = Next(startingAt);
        }
      return list;
      }

    // Puts the pointer to the beginning of the line
    public ISequentialToken GetStartOfLine(ISequentialToken startingAt)
      {
      // Steps back while the line number stays the same; startingAt must not be null.
      for (ISequentialToken previous = Previous(startingAt); previous != null && previous.LineNumber == startingAt.LineNumber;
        startingAt = previous, previous = Previous(startingAt)) {}
      return startingAt;
      }

    // Puts all the ones on this line in the list
    public List<ISequentialToken> GetLine(ISequentialToken startingAt)
      {
      List<ISequentialToken> list = new List<ISequentialToken>();
      if (startingAt != null)
        {
        Int32 lineNumber = startingAt.LineNumber;
        do
          {
          list.Add(startingAt);
          startingAt = Next(startingAt);
          }
        while (startingAt != null && startingAt.LineNumber == lineNumber);
        }
      return list;
      }

    /// <summary>
    /// Returns a Dictionary collection of Lists keyed by token text.
    /// </summary>
    /// <param name="comparer">@Null: StringComparer.CurrentCultureIgnoreCase</param>
    /// <param name="shouldAdd">{@DefaultsTo:null(Add)} Invoked with each token to determine if the token should be added.</param>
    /// <returns>A Dictionary collection of Lists keyed by token text</returns>
    public Dictionary<String, List<ISequentialToken>> GetAllTokensOrganizedByText(StringComparer comparer = null,
      IsAcceptableToken shouldAdd = null)
      {
      return GetAllTokensOrganizedByText(this, comparer, shouldAdd);
      }

    /// <summary>
    /// Returns a Dictionary collection of Lists keyed by token text.
    /// </summary>
    /// <param name="tokens">An enumeration of tokens to collect by Text.</param>
    /// <param name="comparer">@Null: StringComparer.CurrentCultureIgnoreCase</param>
    /// <param name="shouldAdd">{@DefaultsTo:null(Add)} Invoked with each token to determine if the token should be added.</param>
    /// <returns>A Dictionary collection of Lists keyed by token text</returns>
    public static Dictionary<String, List<ISequentialToken>> GetAllTokensOrganizedByText(IEnumerable<ISequentialToken> tokens,
      StringComparer comparer = null, IsAcceptableToken shouldAdd = null)
      {
      if (comparer == null)
        {
        comparer = StringComparer.CurrentCultureIgnoreCase;
        }

      Dictionary<String, List<ISequentialToken>> tokenList = new Dictionary<string, List<ISequentialToken>>(comparer);
      if (tokens != null)
        {
        foreach (ISequentialToken token in tokens)
          {
          if (token != null && (shouldAdd == null || shouldAdd(token)))
            {
            List<ISequentialToken> matchingTokens;
            // A text key whose stored list is null is given a new list, and the comparer decides
            // which texts share a key; by default letter case is ignored.
            if(tokenList.TryGetValue(token.Text, out matchingTokens) == false || matchingTokens == null)
              {
              matchingTokens = new List<ISequentialToken>();
              tokenList[token.Text] = matchingTokens;
              }
            matchingTokens.Add(token);
            }
          }
        }
      return tokenList;
      }

    /// <summary>
    /// Supply a Dictionary where each list contains tokens with the same token text.
    /// Create a dictionary where all tokens with the same length appear in the same list.
    /// </summary>
    public static Dictionary<Int32, List<List<ISequentialToken>>> GetAllTokensOrganizedByTextLength(
      Dictionary<String, List<ISequentialToken>> allTokensOrganizedByTest)
      {
      Dictionary<Int32, List<List<ISequentialToken>>> allTokensOrganizedByTextLength =
        new Dictionary<Int32, List<List<ISequentialToken>>>();
      // Each list is keyed by the length of its first token's text; tokens with empty text are
      // left out.
      foreach (List<ISequentialToken> listSameText in allTokensOrganizedByTest.Values)
        {
        if (listSameText != null && listSameText.Count > 0)
          {
          ISequentialToken aToken = listSameText[0];
          if (aToken != null)
            {
            Int32 textLength = aToken.Text.Length;
            if (textLength > 0)
              {
              List<List<ISequentialToken>> listSameLength;
              if (allTokensOrganizedByTextLength.TryGetValue(textLength, out listSameLength) == false
                || listSameLength == null)
                {
                listSameLength = new List<List<ISequentialToken>>();
                allTokensOrganizedByTextLength[textLength] = listSameLength;
                }
              listSameLength.Add(listSameText);
              }
            }
          }
        }
      return allTokensOrganizedByTextLength;
      }

    public List<ISequentialToken> GetAllWithCategory(params String[] categories)
      {
      List<ISequentialToken> results = new List<ISequentialToken>();
      if (categories != null && categories.Length > 0)
        {
        foreach (ISequentialToken at in this)
          {
          if (at != null && at.HasCategory(categories))
            {
            results.Add(at);
            }
          }
        }
      return results;
      }

    public ISequentialToken TheTokenAtTheEndOfTheLine(ISequentialToken startingAt)
      {
      ISequentialToken atEndOfLine = null;
      if (startingAt != null)
        {
        Int32 lineNumber = startingAt.LineNumber;
        do
          {
          atEndOfLine = startingAt;
          startingAt = Next(startingAt);
          }
        while (startingAt != null && startingAt.LineNumber == lineNumber);
        }
      return atEndOfLine;
      }

    public Boolean IsOnItsOwnLine(ISequentialToken item)
      {
      if (item != null)
        {
        Int32 lineNumber = item.LineNumber;
        ISequentialToken previous = Previous(item);
        // A missing neighbour is treated as being on another line, so a lone token in the list
        // counts as on its own line.
        Int32 previousLineNumber = previous == null ? lineNumber - 1 : previous.LineNumber;
        ISequentialToken next = Next(item);
        Int32 nextLineNumber = next == null ? lineNumber + 1 : next.LineNumber;
        return (lineNumber != previousLineNumber) && (lineNumber != nextLineNumber);
        }
      return false;
      }

    public ISequentialToken StartOfSentence(ISequentialToken token)
      {
      // Walks back only while the sentence number matches and word numbers fall, so a numbering
      // reset within the same sentence ends the walk.
      if(token != null && token.WordNumber > 1)
        {
        Int32 sentenceNumber = token.SentenceNumber, wordNumber = token.WordNumber;
        for(ISequentialToken previous = Previous(token); previous != null && previous.SentenceNumber == sentenceNumber
          && previous.WordNumber < wordNumber; wordNumber = token.WordNumber, previous = Previous(token))
          {
          token = previous;
          }
        }
      return token;
      }

    public ISequentialToken EndOfSentence(ISequentialToken token)
      {
      if (token != null)
        {
        Int32 sentenceNumber = token.SentenceNumber, wordNumber = token.WordNumber;
        for (ISequentialToken next = Next(token); next != null && next.SentenceNumber == sentenceNumber
          && next.WordNumber > wordNumber; wordNumber = token.WordNumber, next = Next(token))
          {
          token = next;
          }
        }
      return token;
      }
    
    // If endingToken is the text.Length will be one greater than expected to account for the endingToken.  Turn this off with customEndingText = String.Empty.
    public String ToString(ISequentialToken startingToken, ISequentialToken endingToken = null, String customEndingText = null)
      {
      StringBuilder sb = new StringBuilder();
      while (startingToken != null)
        {
        if (startingToken == endingToken)
          {
          sb.Append(customEndingText ?? endingToken.Text);
          break;
          }
        sb.Append(startingToken.Text);
        ISequentialToken next = Next(startingToken);
        if (startingToken.HasWhiteSpaceAfter)
          {
          if (next != null && next.LineNumber != startingToken.LineNumber)
            {
            sb.AppendLine();
            }
          else
            {
            sb.Append(" ");
            }
          }
        startingToken = next;
        }
      return sb.ToString();
      }

    public String WhiteSpaceAfterToString(ISequentialToken token)
      {
      if (token != null && token.HasWhiteSpaceAfter)
        {
        ISequentialToken next = Next(token);
        if (next != null && next.LineNumber != token.LineNumber)
          {
          return Environment.NewLine;
          }
        else
          {
          return " ";
          }
        }
      return String.Empty;
      }

    public String WhiteSpaceBeforeToString(ISequentialToken token)
      {
      if (token != null && token.HasWhiteSpaceBefore)
        {
        ISequentialToken previous = Previous(token);
        if (previous != null && previous.LineNumber != token.LineNumber)
          {
          return Environment.NewLine;
          }
        else
          {
          return " ";
          }
        }
      return String.Empty;
      }

    // Populate a list of sentences where each entry is a list of the tokens that make up the sentence.
    public List<List<ISequentialToken>> GetAllSentences()
      {
      var sentences = new List<List<ISequentialToken>>();
      ISequentialToken atStartOfSentence = this.First;
      do
        {
        List<ISequentialToken> sentence = GetSentence(atStartOfSentence);
        sentences.Add(sentence);
        atStartOfSentence = Next(EndOfSentence(atStartOfSentence));  // We know it is the end of the sentence because of the already collected sentence.
        }
      while (atStartOfSentence != null);
      return sentences;
      }


    public List<ISequentialToken> GetSentence(ISequentialToken startingAt)
      {
      List<ISequentialToken> list = new List<ISequentialToken>();
      if (startingAt != null)
        {
        Int32 sentenceNumber = startingAt.SentenceNumber;
        do
          {
          list.Add(startingAt);
          startingAt = Next(startingAt);
          }
        while (startingAt != null && startingAt.SentenceNumber == sentenceNumber);
        }
      return list;
      }

    public List<ISequentialToken> GetSentenceByContainingToken(ISequentialToken сontainingToken)
      {
      if (сontainingToken != null)
        {
        ISequentialToken previous;
        do
          {
          // Previous with true stays in the same sentence, so this walks back to the first token
          // of the sentence.
          previous = Previous(сontainingToken, true);
          // If the previous token is null {the top of the collection), then we've reached the start token of the sentence.
          if (previous != null)
            {
            сontainingToken = previous;
            }
          }
        while (previous != null); // Nothing but a null check.  Nothing else is needed (i.e. checking against .,;).
        return GetSentence(сontainingToken);
        }
      return null;
      }

    public Boolean IsYearNearby(ISequentialToken suspectToken)
      {
      if (suspectToken != null)
        {
        // Looks for a year one token away on each side, ignoring commas and staying on the same
        // line. If that neighbour looks like a month, the token beyond it is also tried. For
        // example, "5 , 12 , 1999" finds the year through the month-like 12.
        ISequentialToken nextToken = PreviousSkip(suspectToken, ",", 1, true);
        if (nextToken != null)
          {
          if (Token.IsLikelyYear(nextToken.NumericValue))
            {
            return true;
            }
          else if (Token.IsLikelyMonth(nextToken.NumericValue))
            {
            nextToken = PreviousSkip(nextToken, ",", 1, true);
            if (nextToken != null && Token.IsLikelyYear(nextToken.NumericValue))
              {
              return true;
              }
            }
          }
        nextToken = NextSkip(suspectToken, ",", 1, true);
        if (nextToken != null)
          {
          if (Token.IsLikelyYear(nextToken.NumericValue))
            {
            return true;
            }
          else if (Token.IsLikelyMonth(nextToken.NumericValue))
            {
            nextToken = NextSkip(nextToken, ",", 1, true);
            if (nextToken != null && Token.IsLikelyYear(nextToken.NumericValue))
              {
              return true;
              }
            }
          }
        }
      return false;
      }

    public Boolean IsBetweenPunctuation(ISequentialToken token)
      {
      if (token != null)
        {
        ISequentialToken next = Next(token);
        // If this is the last token in the list or the next token is in another sentence
        if (next == null || next.SentenceNumber != token.SentenceNumber
          // or if the next word is punctuation like.
          || StringHelper.IsPunctuation(next.Text))
          {
          // The token must also start the sentence or follow punctuation, so that it stands
          // between punctuation on both sides.
          if (token.WordNumber <= 1 || StringHelper.IsPunctuation(this.PreviousText(token)))
            {
            return true;
            }
          }
        }
      return false;
      }

    public Boolean IsBetween(ISequentialToken token, String previousText, String nextText,
      Boolean noWhiteSpace = true, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
      {
      if (token != null && (noWhiteSpace == false || (token.HasWhiteSpaceBefore == false && token.HasWhiteSpaceAfter == false)))
        {
        ISequentialToken next = Next(token);
        if (next != null && next.Text.Equals(nextText, comparison))
          {
          // The previous token must be in the same sentence unless the text wanted there is a
          // period, which may sit in the previous sentence.
          ISequentialToken previous = Previous(token, previousText != "."); // Periods can be one word away.
          if (previous != null && previous.Text.Equals(previousText, comparison))
            {
            return true;
            }
          }
        }
      return false;
      }

    public Boolean IsStandaloneQuoted(ISequentialToken token, Boolean ignoreQuotedPunctuation = true)
      {
      String previousText = PreviousText(token);
      if (StringHelper.IsQuote(previousText))
        {
        ISequentialToken next = Next(token);
        if (next != null)
          {
          // With ignoreQuotedPunctuation set, one punctuation mark stuck between the word and the
          // closing quote is skipped, as in "word." followed by a quote.
          if (ignoreQuotedPunctuation && token.HasWhiteSpaceAfter == false && next.HasWhiteSpaceAfter == false)
            {
            if (StringHelper.IsQuote(next.Text) == false && StringHelper.IsPunctuation(next.Text))
              {
              next = Next(next);
              }
            }
          if (next != null)
            {
            return StringHelper.IsMatchingQuotes(previousText, next.Text);
            }
          }
        }
      return false;
      }

    // Get that collection of the nearest tokens.
    public static List<ISequentialToken> NearestTokens(IEnumerable<ISequentialToken> tokens, ISequentialToken pivot,
      Int32 maximumQuantityInEachDirection)
      {
      List<ISequentialToken> set = new List<ISequentialToken>();
      if (tokens != null && pivot != null && maximumQuantityInEachDirection > 0)
        {
        List<ISequentialToken> list = new List<ISequentialToken>(tokens);
        list.Sort(Token.TextIndexComparison);
        // The pivot is looked up by TextIndex in a sorted copy, and up to
        // maximumQuantityInEachDirection tokens are taken on each side. The pivot itself is left
        // out. When the pivot is not found, the window above starts at its insertion point, so the
        // upper limit is one lower to keep the same number of tokens.
        Int32 index = list.BinarySearch(pivot, new TokenComparerTextIndex());
        Int32 top;
        if(index < 0)
          {
          // index is the two's complement of the next larger item.
          index = ~index;
          top = index + maximumQuantityInEachDirection - 1;
          }
        else
          {
          top = index + maximumQuantityInEachDirection;
          }
        Int32 bottom = index - maximumQuantityInEachDirection;
        if(bottom < 0)
          {
          bottom = 0;
          }
        if(top >= list.Count)
          {
          top = list.Count - 1;
          }
        for(Int32 position = bottom; position <= top; ++position)
          {
          ISequentialToken item = list[position];
          if (item != null && item != pivot)
            {
            set.Add(item);
            }
          }
        }
      return set;
      }

    /// <summary>
    /// Add categories to every token in the collection
    /// </summary>
    public void AddCategories(HashSet<String> categories)
      {
      if (categories != null && categories.Count > 0)
        {
        foreach (ISequentialToken token in this)
          {
          if (token != null)
            {
            token.AddCategories(categories);
            }
          }
        }
      }

    // Returns the first token with the first matching category.
    public ISequentialToken FindFirstTokenWithCategory(HashSet<String> categories)
      {
      if (categories != null && categories.Count > 0)
        {
        foreach (ISequentialToken token in this)
          {
          if (token != null && token.HasCategory(categories))
            {
            return token;
            }
          }
        }
      return null;
      }

    /// <summary>
    /// Only the first character of the previous token is tested. With the default '\0', no
    /// punctuation is excluded.
    /// </summary>
    public Boolean IsPrecededByPunctuation(ISequentialToken token, Char butNotThisPunctuation = '\0')
      {
      ISequentialToken previous = Previous(token);
      if (previous != null && previous.Text.Length > 0)
        {
        Char ch = previous.Text[0];
        if (ch != butNotThisPunctuation && Char.IsPunctuation(ch))
          {
          return true;
          }
        }
      return false;
      }

    public static List<ISequentialToken> ToSequentialTokens(IEnumerable<IToken> tokens)
      {
      List<ISequentialToken> sequentialTokens = new List<ISequentialToken>();
      if (tokens != null)
        {
        foreach (Object t in tokens)
          {
          ISequentialToken iSequentialToken = t as ISequentialToken;
          if (iSequentialToken != null)
            {
            sequentialTokens.Add(iSequentialToken);
            }
          }
        }
      return sequentialTokens;
      }

    public static HashSet<ISequentialToken> ToSequentialTokenHashSet(IEnumerable<IToken> tokens)
      {
      HashSet<ISequentialToken> sequentialTokens = new HashSet<ISequentialToken>();
      if (tokens != null)
        {
        foreach (Object t in tokens)
          {
          ISequentialToken iSequentialToken = t as ISequentialToken;
          if (iSequentialToken != null)
            {
            sequentialTokens.Add(iSequentialToken);
            }
          }
        }
      return sequentialTokens;
      }

    /// <summary>
    /// Examine the first and last tokens of the enumerations to see if they are adjacent to each other
    /// </summary>
    /// <param name="skipNonPeriodPunctuation">Periods are sufficient enough to confirm adjacency</param>
    public Boolean FirstOrLastAdjacent(List<IToken> list1, List<IToken> list2,
      Boolean skipNonPeriodPunctuation = false)
      {
      if (list1 != null && list2 != null && list1.Count > 0 && list2.Count > 0)
        {
        // This assumes the first token in the list is part of a complete list sorted by TextIndex
        ISequentialToken first = list2[0] as ISequentialToken;
        ISequentialToken last = list1[list1.Count - 1] as ISequentialToken;
        if (last != null && first != null
          && (Next(last) == first
          || skipNonPeriodPunctuation && NextSkipPunctuationButNotPeriods(last) == first))
          {
          return true;
          }

        ISequentialToken first2 = list1[0] as ISequentialToken;
        ISequentialToken last2 = list2[list2.Count - 1] as ISequentialToken;
        if (last2 != null && first2 != null && (Next(last2) == first2
          || skipNonPeriodPunctuation && NextSkipPunctuationButNotPeriods(last2) == first2))
          {
          return true;
          }
        }
      return false;
      }

    /// <summary>
    /// Examine the first and last tokens of the enumerations to see if they are adjacent to each other.
    /// If not, if adjacent tokens are publically visible, also examine those.
    /// </summary>
    public Boolean AnyAdjacent(List<IToken> list1, List<IToken> list2)
      {
      if (list1 != null && list2 != null && list1.Count > 0 && list2.Count > 0)
        {
        if (FirstOrLastAdjacent(list1, list2))
          {
          return true;
          }

        // Sort them by size.
        if (list1.Count > list2.Count)
          {
          List<IToken> swap = list1;
          list1 = list2;
          list2 = swap;
          }

        // Convert to hash set.
        HashSet<ISequentialToken> list2h = ToSequentialTokenHashSet(list2);

        // Check only the items in the shortest list.
        foreach (IToken iToken in list1)
          {
          ISequentialToken token = iToken as ISequentialToken;
          if (token != null)
            {
            if (list2h.Contains(Previous(token)) || list2h.Contains(Next(token)))
              {
              return true;
              }
            }
          }
        }
      return false;
      }

    public Boolean IsLikelyEndOfSentenceDoubleQuote(ISequentialToken token)
      {
      if (token != null && StringHelper.IsDoubleQuoteClose(token.Text))
        {
        ISequentialToken previous = Previous(token, true);
        if (previous != null && previous.Text == ".")
          {
          // Go back further to find the matching double quote (the open one).
          Boolean foundLikelyMatch = false;
          // Only the nearest opening double quote in the sentence is compared; a mismatch there
          // ends the search with false.
          for (ISequentialToken doubleQuote1 = Previous(previous, true); doubleQuote1 != null;
            doubleQuote1 = Previous(doubleQuote1, true))
            {
            if (StringHelper.IsDoubleQuoteOpen(doubleQuote1.Text))
              {
              if (StringHelper.IsMatchingQuotes(doubleQuote1.Text, token.Text))
                {
                foundLikelyMatch = true;
                }
              break;
              }
            }
          if (foundLikelyMatch)
            {
            return true;
            }
          }
        }
      return false;
      }

    public Boolean IsLikelyEndOfSentenceBracket(ISequentialToken token)
      {
      if (token != null && StringHelper.IsClosingBracket(token.Text))
        {
        ISequentialToken previous = Previous(token, true);
        if (previous != null && previous.Text == "." && token.HasWhiteSpaceBefore == false)
          {
          ISequentialToken check = Next(token);
          if (check == null)
            {
            return true;
            }
          // A lowercase word after the bracket means the sentence goes on.
          if (check.HasCategories("Lowercase", "Word"))
            {
            return false; // Don't split sentences at this point.
            }
          else
            {
            return true; // Go ahead and split the sentences at this point.
            }
          }
        }
      return false;
      }

    // This should be rare.
    public Boolean IsLikelyEndOfSentenceSoftReturn(ISequentialToken token)
      {
      // Follows the raw Next link, not the range-bounded Next.
      return token?.Next != null && token.Next.LineBreakBefore;
      }

    // Need some way to deal with "a." "b." "c." and something else kept track of.
    // Also "J." "Doe" (J is a SingleLetter last name).
    public Boolean IsLikelyEndofSentencePeriod(ISequentialToken period, HashSet<String> lastNames)
      {
      return IsTokenLikelyEndofSentencePeriod(null, period, lastNames);
      }

    /// <summary>
    /// A null list follows raw Next and Previous links. Returns true only when nothing shows the
    /// period to be inside a number, a run of punctuation, a set of initials or a name. The end of
    /// the list counts as the end of a sentence.
    /// </summary>
    public static Boolean IsTokenLikelyEndofSentencePeriod(TokenLinkedList tokenLinkedList,
      ISequentialToken period, HashSet<String> lastNames)
      {
      if (period != null && period.Text == ".")
        {
        ISequentialToken next = tokenLinkedList != null ? tokenLinkedList.Next(period) : period.Next;
        ISequentialToken previous = tokenLinkedList != null ? tokenLinkedList.Previous(period) : period.Previous;
        if (next == null)
          {
          // This should no longer happen.
          return true; // this is the end of the list, the default program condition is to assume that if we're missing data, then there must be a period.
          }
        else if (next.HasCategories("Lowercase", "Word"))
          {
          // Hyphenated words are also lowercase.
          }
        else if (period.HasWhiteSpaceBefore == false && previous != null && previous.HasCategory("MathNumber")
          && period.HasWhiteSpaceAfter == false && next.HasCategory("MathNumber"))
          {
          // Single periods may be within a MathNumber like: 23.3
          // Another example:  Calculate 3.2 tablespoons of honey.
          }
        else
          {
          // Commas (or other punctuation) found immediately after a period.
          // Example: tokens.IndexOf(".\",") != -1 vs tokens.IndexOf("\".") != -1
          if (next.HasWhiteSpaceBefore == false && StringHelper.IsPunctuation(next.Text))
            {
            // Added for name parsing; it could cause problems elsewhere.
            }
          // This was added to best deal with name parsing.  It could cause problems elsewhere.
          else if (next.HasWhiteSpaceBefore == false && next.HasCategory("SingleLetter"))
            {
            }
          else if (previous != null && lastNames != null)
            {
            // A single letter initial followed by a known last name.
            Boolean areWeProcessingNamesExample = previous.HasCategory("SingleLetter") && (lastNames.Contains(next.Text))
              && (previous.HasWhiteSpaceBefore || (previous.Previous != null)
              && previous.Previous.Text == ".");
            if (areWeProcessingNamesExample == false)
              {
              return true;
              }
            }
          else
            {
            return true;
            }
          }
        }
      return false;
      }

    public Int32 CountLines(ISequentialToken start, ISequentialToken end)
      {
      Int32 count = 0;
      // A null start counts from end. The count also runs to the end of the list when end is never
      // reached.
      ISequentialToken at = start ?? end;
      if (at != null)
        {
        ISequentialToken previous = at;
        count = 1;
        while (at != null)
          {
          // Use a TextIndex if the tokens aren't adjacent.
          if (previous.LineNumber != at.LineNumber)
            {
            ++count;
            }
          if (at == end)
            {
            break;
            }
          previous = at;
          at = Next(at);
          }
        }
      return count;
      }

    public Boolean IsWithinThisManyLinesOrTokens(ISequentialToken start, ISequentialToken end, Int32 lineLimit,
      Int32 tokenLimit)
      {
      Int32 lines = 0, tokenCount = 0;
      ISequentialToken at = start ?? end;
      if (at != null)
        {
        ISequentialToken previous = at;
        lines = 1;
        while (at != null)
          {
          ++tokenCount;
          // Use a TextIndex if the tokens aren't adjacent.
          if (previous.LineNumber != at.LineNumber)
            {
            ++lines;
            }
          // The walk ends early only when both limits are passed, and the result is true when
          // either limit is kept.
          if (at == end || (tokenCount > tokenLimit && lines > lineLimit))
            {
            break;
            }
          previous = at;
          at = Next(at);
          }
        }
      return lines <= lineLimit || tokenCount <= tokenLimit;
      }

    public Boolean IsEndOfLine(ISequentialToken token)
      {
      if (token != null)
        {
        ISequentialToken next = Next(token);
        if(next == null || next.LineNumber != token.LineNumber)
          {
          return true;
          }
        }
      return false;
      }

    public List<TokenLinkedList> GetAllLinesAsRanges()
      {
      List<TokenLinkedList> all = new List<TokenLinkedList>();
      ISequentialToken start = null, last = null;
      foreach (ISequentialToken token in this)
        {
        if (token != null)
          {
          if(start == null)
            {
            start = last = token;
            }
          else
            {
            // Each line becomes its own range sharing this list's master; the last line is added
            // after the loop.
            if(token.LineNumber != start.LineNumber)
              {
              TokenLinkedList range = this.Range(start, last);
              all.Add(range);
              start = token;
              }
            last = token;
            }
          }
        }
      if (start != null)
        {
        TokenLinkedList range = this.Range(start, last);
        all.Add(range);
        }
      return all;
      }

    public Boolean IsCapitalizedButLikelyStartOfSentence(ISequentialToken token)
      {
      if (token != null 
        && (token.HasCategory("Capitalized") || (token.HasCategory("SingleLetter")
        && token.HasCategory("Uppercase"))))
        {
        // A tab before the token counts as the start of a sentence.
        if (token.HasTabBefore)
          {
          return true;
          }

        ISequentialToken previous;
        previous = this.PreviousRestrictive(token);
        if (previous == null || previous.SentenceNumber != token.SentenceNumber)
          {
          return true;
          }
        else if (previous.Text == "." || previous.Text == "!" || previous.Text == "?")
          {
          return true;
          }
        // Ends with a period.
        else if (StringHelper.EndsWith(previous.Text, '.'))
          {
          return true;
          }
        // Preceded with a numbered list.
        else if (previous.HasCategory("NumberingList", "ListnumList"))
          {
          return true;
          }
        else if (previous.Text == ")")
          {
          // Look hard to see if the paren is immediately preceded by a numbered list.
          previous = this.PreviousRestrictive(previous);
          }
        // A numbering token right before, or before a ")", counts only when nothing comes before
        // it.
        if (previous != null && previous.HasCategory(StartOfSentenceNumbering))
          {
          previous = this.PreviousRestrictive(previous);
          if(previous == null)
            {
            return true;
            }
          }
        }
      return false;
      }

    public static readonly HashSet<String> StartOfSentenceNumbering = new HashSet<String>()
      {
      "NumberingList", "Numbering", "MathNumber", "RomanNumeral", "DotNumber", "SingleLetter",
      "DoubleLowercaseLetters", "MixedLettersAndDigits", "DigitFollowedByLettersAndDigits",
      "LetterFollowedByDigitsAndLetters"
      };

    private class TokenComparerTextIndex : IComparer<IToken>
      {
      public Int32 Compare(IToken first, IToken second)
        {
        return Token.TextIndexComparison(first, second);
        }
      }
    }
  }
