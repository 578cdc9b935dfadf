/*
 * Maps each Reference to the linked-list node that holds it and refuses duplicates, so the first
 * node recorded for a reference is the one kept.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region Using Directives

		using System.Collections.Generic;

	#endregion

	public class ReferenceToClusterElementMap<T> : Dictionary<Reference, LinkedListNode<T>>
	{
		#region Methods

		/// <summary>
		/// Returns false for a null argument, a key already present, or any exception from the base
		/// dictionary. In each of these cases the existing entry is left unchanged.
		/// </summary>
		public virtual bool Add(Reference reference, LinkedListNode<T> clusterElement)
		{
			var result = false;
			try
			{
				if ((reference != null) && (clusterElement != null))
				{
					if (!ContainsKey(reference))
					{
						base.Add(reference, clusterElement);
						result = true;
					}
				}
			}
			catch
			{ }
			return result;
		}

		/// <summary>
		/// A null reference or a missing key gives null instead of throwing.
		/// </summary>
		public LinkedListNode<T> Get(Reference reference)
		{
			LinkedListNode<T> result;
			if ((reference != null) && TryGetValue(reference, out result))
			{
				return result;
			}
			return null;
		}

		#endregion
	}
}
