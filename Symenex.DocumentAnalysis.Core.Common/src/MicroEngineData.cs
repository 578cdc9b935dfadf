/*
 * Stores per-engine data in two levels, engine name and then data descriptor, on top of a
 * dictionary keyed by engine name. Add creates the inner dictionary on first use, and Get reads
 * through GetEngineData. Both readers return null instead of throwing when either level is
 * missing.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Common
{
	public class MicroEngineData : Dictionary<string, Dictionary<string, object>>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public MicroEngineData()
		{
		}

		/// <summary>
		/// Returns false and stores nothing when either name is null or empty or the value is null.
		/// A later Add with the same pair replaces the earlier value.
		/// </summary>
		public bool Add(string engineName, string dataDescriptor, object microEngineData)
		{
			var successfullyCompleted = false;

			try
			{
				if (!string.IsNullOrEmpty(engineName) && !string.IsNullOrEmpty(dataDescriptor) && null != microEngineData)
				{
					Dictionary<string, object> descriptorDictionary;
					if (!TryGetValue(engineName, out descriptorDictionary))
					{
						descriptorDictionary = new Dictionary<string, object>();
						// This two-argument call resolves to the base dictionary Add, which
						// registers the new inner dictionary under the engine name.
						Add(engineName, descriptorDictionary);
					}

					descriptorDictionary[dataDescriptor] = microEngineData;

					successfullyCompleted = true;
				}
			}
			catch { }

			return successfullyCompleted;
		}

		public virtual Dictionary<string, object> GetEngineData(string engineName)
		{
			try
			{
				Dictionary<string, object> descriptorDictionary;

				if (!string.IsNullOrEmpty(engineName) && TryGetValue(engineName, out descriptorDictionary))
				{
					return descriptorDictionary;
				}
			}
			catch { }

			return null;
		}


		public virtual object Get(string engineName, string dataDescriptor)
		{
			try
			{
				if (!string.IsNullOrEmpty(engineName) && !string.IsNullOrEmpty(dataDescriptor))
				{
					var descriptorDictionary = GetEngineData(engineName);

					object metadata;
					// Because Add never stores null, a null return here means the engine or the
					// descriptor is absent.
					if (null != descriptorDictionary && descriptorDictionary.TryGetValue(dataDescriptor, out metadata))
					{
						return metadata;
					}
				}
			}
			catch { }

			return null;
		}
	}
}
