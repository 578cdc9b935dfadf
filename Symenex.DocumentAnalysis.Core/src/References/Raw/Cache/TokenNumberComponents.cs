/*
 * Holds the ordered pieces of one reference number and compares two such sequences position by
 * position. HasCompatibleComponents and HasCompatibleLengths check shape only: equal counts, then
 * matching types or matching text lengths at each position. GetPlacement pairs components by index
 * and feeds each TokenNumberComponent.GetPlacement result into a ComparisonState. It then applies
 * rules for the extra components of whichever sequence is longer and returns the combined result.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	public class TokenNumberComponents : List<TokenNumberComponent>
    {
		/// <summary>
		/// Components without a token are skipped, so only tokenized components can supply the
		/// category.
		/// </summary>
		public bool HasCategory(string category)
		{
			foreach (var component in this)
			{
				if ((component.Token != null) &&
					(component.Token.HasCategory(category) == true))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Requires equal counts and the same Type at every index. Two empty lists count as
		/// compatible, and a null argument never does.
		/// </summary>
		public bool HasCompatibleComponents(TokenNumberComponents thatNumberComponents)
		{
			if ((thatNumberComponents != null) && (Count == thatNumberComponents.Count))
			{
				for (int index = 0; index < thatNumberComponents.Count; index++)
				{
					if (thatNumberComponents[index].Type != this[index].Type)
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Lengths are compared only where both components are non-empty Text. Example: components
		/// ["a", 10] and ["b", 2] pass, while ["a", 1] and ["aa", 1] fail.
		/// </summary>
		public bool HasCompatibleLengths(TokenNumberComponents thatNumberComponents)
		{
			if ((thatNumberComponents != null) && (Count == thatNumberComponents.Count))
			{
				for (int index = 0; index < thatNumberComponents.Count; index++)
				{
					if ((thatNumberComponents[index].Type == TokenNumberComponent.NumberType.Text) &&
						(this[index].Type == TokenNumberComponent.NumberType.Text) && 
						(string.IsNullOrEmpty(thatNumberComponents[index].Text) == false) &&
						(string.IsNullOrEmpty(this[index].Text) == false))
					{
						if (thatNumberComponents[index].Text.Length != this[index].Text.Length)
						{
							return false;
						}
					}
				}

				return true;
			}

			return false;
		}

		public TextComparison.ComparisonResult GetPlacement(TokenNumberComponents thatNumberComponents, string category)
		{
			ComparisonState comparison = new ComparisonState();

			if (thatNumberComponents != null)
			{
				int count = Count < thatNumberComponents.Count ? Count : thatNumberComponents.Count;
				bool isMismatch = false;

				// Dot numbers of different lengths skip the component-by-component comparison
				// entirely.
				if ((string.IsNullOrEmpty(category) == false)&&
					(category == "DotNumber")&&
					(Count != thatNumberComponents.Count))
				{
					isMismatch = true;                    
                }

				if (isMismatch == false)
				{
					for (int index = 0; index < count; index++)
					{
						TokenNumberComponent currentComponent = this[index];
						TokenNumberComponent thatComponent = thatNumberComponents[index];

						var componentComparison = currentComponent.GetPlacement(thatComponent);

						// The first incompatible pair invalidates the result and ends the loop, so
						// later components are never inspected.
						if (componentComparison == TextComparison.ComparisonResult.Incompatible)
						{
							comparison.InvalidateResult();
							break;
						}
						else
						{
							comparison.ProcessResult(componentComparison);
							// IsSequential is overwritten on every pass, so after the loop it
							// reflects only the last compared pair.
							comparison.IsSequential = TextComparison.IsSequential(componentComparison);
						}
					}
				}

				if (comparison.OverallResult != TextComparison.ComparisonResult.Incompatible)
				{
                    if (Count > count)
                    {
                        if (comparison.OverallResult == TextComparison.ComparisonResult.Equal)
                        {
                            // This check enables long numbers to be compared to shorter numbers (1 VS 1.1.1)
							comparison.ProcessResult(TextComparison.ComparisonResult.Preceding);
							comparison.IsOverlapping = true;  
                            comparison.IsSequential = true;
                        }
                        // Each extra component of this longer sequence must be a starting value,
                        // or the whole result is invalidated.
                        for (int index = count; index < Count; index++)
						{
							if (this[index].IsStartingValue() == false)
							{
								comparison.InvalidateResult();
								break;
							}
						}
					}
					else if (thatNumberComponents.Count > count)
					{
                        if(comparison.OverallResult == TextComparison.ComparisonResult.Equal)
                        {
                            // This check enables shorter numbers to be compared to longer numbers (1.1.1 VS 1)
							comparison.ProcessResult(TextComparison.ComparisonResult.Following);
							comparison.IsOverlapping = true;                     
                            comparison.IsSequential = true;
                        }                  

						// Each extra component of the other sequence must be a starting value. It
						// also adds Following when the result so far is a following rollover and
						// that component is not itself a rollover value.
						for (int index = count; index < thatNumberComponents.Count; index++)
						{
                            // Need to check if the previous limit was rolled over
							if(TextComparison.IsFollowingRollover(comparison.OverallResult) &&
							  !thatNumberComponents[index].IsRolloverValue())
							{
								comparison.ProcessResult(TextComparison.ComparisonResult.Following);
                            }

							if (thatNumberComponents[index].IsStartingValue() == false)
							{
								comparison.InvalidateResult();
								break;
							}
						}
					}
				}
			}

			return comparison.GetOverallResult(true);
		}
	}
}
