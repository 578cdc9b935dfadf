/*
 * Represents a token that can belong to a linked sequence, holding the owning collection and its
 * neighbouring tokens. The collection and link properties are marked to be ignored by data
 * contract serialization, so serialization leaves them out. Clear resets the token data and all
 * three links.
 */
#region Header
#region Namespaces
#region Directives
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion
#endregion
#endregion

namespace Symenex.NaturalLanguageProcessor
{
	#region Classes
	[DataContract(Namespace = "http://www.symenex.example/2015/shared")]
	public class SequentialToken
		: Token, ISequentialToken
	{
		#region Properties

		#region Public
		#region ISequentialToken
		[IgnoreDataMember]
		public ISequentialTokenCollection MasterCollection { get; set; } = null;

		[IgnoreDataMember]
		public bool IsAMemberOfACollection
		{
			// Membership depends only on MasterCollection; Next and Previous are not checked.
			get { return MasterCollection != null; }
		}

		[IgnoreDataMember]
		public virtual ISequentialToken Next
		{
			get;
			set;
		}

		[IgnoreDataMember]
		public virtual ISequentialToken Previous
		{
			get;
			set;
		}
		#endregion
		#endregion

		#region Protected

		#endregion
		#endregion

		#region Data Elements

		#region Public
		#region ISequentialToken

		#endregion

		/// <summary>
		/// Shared instance that IsEmpty reports as empty.
		/// </summary>
		public readonly static SequentialToken Empty = new SequentialToken();
		#endregion

		#region Constructors
		public SequentialToken() { }
		public SequentialToken(Token token)
		{
			// With a null token, the result is the same as the parameterless constructor.
			if (token != null)
			{
				token.CopyTo(this);
			}
		}
		#endregion
		#endregion

		#region Methods

		#region Public
		public override bool IsEmpty
		{
			get
			{
				return this == Empty || base.IsEmpty;
			}
		}

		public override void Clear()
		{
			base.Clear();

			// Only this token's links are cleared; its neighbours keep their references to it.
			MasterCollection = null;
			Next = null;
			Previous = null;
		}
		#endregion

		#region Protected

		#endregion

		#region Private

		#endregion

		#region Static
		/// <summary>
		/// Null sorts first: (null, t) gives -1 and (t, null) gives 1. The same reference,
		/// including two nulls, gives 0 without reading Id.
		/// </summary>
		public static int IdComparison(ISequentialToken firstToken, ISequentialToken secondToken)
		{
			if (firstToken == secondToken)
			{
				return 0;
			}
			else if (firstToken == null)
			{
				return -1;
			}
			else if (secondToken == null)
			{
				return 1;
			}

			return firstToken.Id.CompareTo(secondToken.Id);
		}
		#endregion
		#endregion
	}
	#endregion
}
