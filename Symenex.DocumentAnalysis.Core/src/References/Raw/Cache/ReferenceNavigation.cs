/*
 * Holds the directions a reference text gives for reaching its target: how far to look, which way,
 * whether the target is a child, and a set of keywords. The Set methods never store None and can
 * be told to fill only empty values. This lets UpdateDirections merge another navigation without
 * overwriting what is already known. HasNoDirections, HasIncompleteDirections and
 * HasSufficientDirections grade how much has been set.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region Using Directives

		using System;
		using System.Collections.Generic;
		using System.Diagnostics;
		using Symenex.Common;
		using Symenex.NaturalLanguageProcessor;

	#endregion

	[DebuggerDisplay("{ReferenceDistance} {ReferenceDirection} {ReferenceRelationship} {ReferenceKeywords}")]
	public class ReferenceNavigation
	{
		#region Variables

			/// <summary>
			/// The values run from narrowest to widest scope. IncrementSearchDistance depends on
			/// this order, because it adds one to the value.
			/// </summary>
			public enum Distance
			{
				None,
				Specified,
				TermDefinition,
				Sentence,
				Paragraph,
				Page,
				Document,
			}

			public enum Direction
			{
				None,
				CurrentLocation,
				Above,
				Below,
			}

			public enum Relationship
			{
				None,
				Child,
			}

			private HashSet<string> _referenceKeywords;

		#endregion

		#region Constructors

			public ReferenceNavigation()
			{ }

		/// <summary>
		/// Copies only distance and direction. Relationship, keywords and the two Ignore flags keep
		/// their defaults.
		/// </summary>
		public ReferenceNavigation(ReferenceNavigation navigation)
		{
			if (navigation == null)
			{
				throw new ArgumentNullException("navigation");
			}

			SetDistance(navigation.ReferenceDistance, false);
			SetDirection(navigation.ReferenceDirection, false);
		}

		/// <summary>
		/// Passing None leaves the distance at its default, which is also None.
		/// </summary>
		public ReferenceNavigation(Distance distance)
		{
			SetDistance(distance, false);
		}

		public ReferenceNavigation(Direction direction)
		{
			SetDirection(direction, false);
		}

		#endregion

		#region Properties

			public Distance				ReferenceDistance { get; set; }
			public Direction			ReferenceDirection { get; set; }
			public bool					IgnoreDirection { get; set; }
			public bool					IgnoreDistance { get; set; }

			/// <summary>
			/// The set is created on first read, so after assigning null the next read starts a
			/// fresh empty set.
			/// </summary>
			public HashSet<string>		ReferenceKeywords
			{
            	get { return _referenceKeywords ?? (_referenceKeywords = new HashSet<string>()); }
            	set	{ _referenceKeywords = value; }
			}

			public Relationship			ReferenceRelationship { get; set; }

		#endregion

		#region Methods

		#region Set Methods

		/// <summary>
		/// None is never stored. With setOnlyIfNoneExists, an existing value is kept, so Page stays
		/// Page when Sentence is offered. Returns true whenever an assignment happens, even if the
		/// new value equals the old one.
		/// </summary>
		public bool SetDistance(Distance distance, bool setOnlyIfNoneExists)
		{
			if (distance != Distance.None)
			{
				if (!setOnlyIfNoneExists || (ReferenceDistance == Distance.None))
				{
					ReferenceDistance = distance;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same rules as SetDistance, applied to the direction.
		/// </summary>
		public bool SetDirection(Direction direction, bool setOnlyIfNoneExists)
		{
			if (direction != Direction.None)
			{
				if (!setOnlyIfNoneExists || (ReferenceDirection == Direction.None))
				{
					ReferenceDirection = direction;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same rules as SetDistance, applied to the relationship.
		/// </summary>
		public bool SetRelationship(Relationship relationship, bool setOnlyIfNoneExists)
		{
			if (relationship != Relationship.None)
			{
				if (!setOnlyIfNoneExists || (ReferenceRelationship == Relationship.None))
				{
					ReferenceRelationship = relationship;
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Keyword Methods

		/// <summary>
		/// The keyword is stored in the form NaturalWordHelper.RemovePluralAndPossessive returns.
		/// Null or empty input is ignored.
		/// </summary>
		public void AddKeyword(string keyword)
		{
			if (!string.IsNullOrEmpty(keyword))
			{
				ReferenceKeywords.Add(NaturalWordHelper.RemovePluralAndPossessive(keyword));
			}
		}

		/// <summary>
		/// Unlike AddKeyword, these entries skip the plural and possessive step. Filtering is left
		/// to AddAllNotNullOrWhitespace.
		/// </summary>
		public void AddKeywords(HashSet<string> keywords)
		{
			if (keywords != null)
			{
				ReferenceKeywords.AddAllNotNullOrWhitespace(keywords);
			}
		}

		#endregion

		#region Navigation

		public bool HasNoDirections()
		{
			if ((ReferenceDistance == Distance.None) && (ReferenceDirection == Direction.None) &&
				(ReferenceRelationship == Relationship.None))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Relationship is not checked here, so Child with no distance still counts as incomplete.
		/// </summary>
		public bool HasIncompleteDirections()
		{
			if ((ReferenceDistance == Distance.None) || (ReferenceDirection == Direction.None))
			{
				return true;
			}
			return false;
		}

		public bool HasSufficientDirections()
		{
			// Only the direction is required in order to have sufficient direction explanation
			if (ReferenceDirection != Direction.None)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keywords are merged first and never affect the result. If the other navigation has any
		/// of distance, direction or relationship, each is offered through the Set methods, which
		/// skip None. Example: this has Page and no direction, the other has Sentence and Above,
		/// and updateOnlyIfNoneExists is true. Distance stays Page, direction becomes Above, and
		/// the result is true.
		/// </summary>
		public bool UpdateDirections(ReferenceNavigation navigation, bool updateOnlyIfNoneExists = false)
		{
			var result = false;

			if (navigation != null)
			{
				UpdateKeywords(navigation);

				if (!navigation.HasNoDirections())
				{
					if (SetDistance(navigation.ReferenceDistance, updateOnlyIfNoneExists))
					{
						result = true;
					}
					if (SetDirection(navigation.ReferenceDirection, updateOnlyIfNoneExists))
					{
						result = true;
					}
					if (SetRelationship(navigation.ReferenceRelationship, updateOnlyIfNoneExists))
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// navigation must not be null. Its keywords go through AddKeywords, so they are not passed
		/// through RemovePluralAndPossessive.
		/// </summary>
		public void UpdateKeywords(ReferenceNavigation navigation)
		{
			if (navigation.ReferenceKeywords.Count > 0)
			{
				AddKeywords(navigation.ReferenceKeywords);
			}
		}

		/// <summary>
		/// Moves one step outward; Document, the widest distance, stays Document. For example, Page
		/// becomes Document.
		/// </summary>
		public static Distance IncrementSearchDistance(Distance currentDistance)
		{
			// None also moves up one step and becomes Specified.
			if (currentDistance < Distance.Document)
			{
				return currentDistance + 1;
			}
			return currentDistance;
		}

		#endregion

		#endregion
	}
}
