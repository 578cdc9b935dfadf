/*
 * Indexes tokens by text, text length, category and bookmark name, so that a lookup by such a key
 * returns every matching token. Each requested seed type, given as flags, gets its own
 * case-insensitive dictionary from key to token list, stored under that type.
 * GetMicroEngineSeedDictionary hands back the stored dictionary for a type. Calling
 * AddDocumentsSeed again replaces the dictionaries of the types it is given and leaves the other
 * types as they were.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common
{
	public class MicroEngineSeeds<T> where T : ISequentialTokenPlus
	{
		/// <summary>
		/// The outer key is the seed type, and the inner key is the string derived from the token.
		/// </summary>
		readonly Dictionary<EMicroEngineSeedType, Dictionary<string, List<T>>> _microEngineSeedsByDocumentOrderAndType;

		public MicroEngineSeeds(IEnumerable<T> tokens, EMicroEngineSeedType type)
		{
			_microEngineSeedsByDocumentOrderAndType = new Dictionary<EMicroEngineSeedType, Dictionary<string, List<T>>>();

			// Add documents Seed:
			AddDocumentsSeed(tokens, type);
		}

		public void AddDocumentsSeed(IEnumerable<T> tokens, EMicroEngineSeedType type)
		{
			Dictionary<string, List<T>> lTokenTextSeedDictionary = null;
			Dictionary<string, List<T>> lTokenTextLengthSeedDictionary = null;
			Dictionary<string, List<T>> lTokenCategoryTypeSeedDictionary = null;
			Dictionary<string, List<T>> lBookmarSeedDictionary = null;

			// Each flag is tested separately, so a combined type such as TokenText | Bookmark
			// builds both dictionaries in a single pass over the tokens.
			if((type & EMicroEngineSeedType.TokenText) == EMicroEngineSeedType.TokenText)
			{
				lTokenTextSeedDictionary = new Dictionary<string, List<T>>(StringComparer.CurrentCultureIgnoreCase);
				_microEngineSeedsByDocumentOrderAndType[EMicroEngineSeedType.TokenText] = lTokenTextSeedDictionary;
			}

			if((type & EMicroEngineSeedType.TokenTextLength) == EMicroEngineSeedType.TokenTextLength)
			{
				lTokenTextLengthSeedDictionary = new Dictionary<string, List<T>>(StringComparer.CurrentCultureIgnoreCase);
				_microEngineSeedsByDocumentOrderAndType[EMicroEngineSeedType.TokenTextLength] = lTokenTextLengthSeedDictionary;
			}

			if((type & EMicroEngineSeedType.TokenCategoryType) == EMicroEngineSeedType.TokenCategoryType)
			{
				lTokenCategoryTypeSeedDictionary = new Dictionary<string, List<T>>(StringComparer.CurrentCultureIgnoreCase);
				_microEngineSeedsByDocumentOrderAndType[EMicroEngineSeedType.TokenCategoryType] = lTokenCategoryTypeSeedDictionary;
			}

			if((type & EMicroEngineSeedType.Bookmark) == EMicroEngineSeedType.Bookmark)
			{
				lBookmarSeedDictionary = new Dictionary<string, List<T>>(StringComparer.CurrentCultureIgnoreCase);
				_microEngineSeedsByDocumentOrderAndType[EMicroEngineSeedType.Bookmark] = lBookmarSeedDictionary;
			}

			foreach(var lToken in tokens)
			{
				if((type & EMicroEngineSeedType.TokenText) == EMicroEngineSeedType.TokenText)
				{
					AddElement(lTokenTextSeedDictionary, lToken.Text, lToken);
				}

				if((type & EMicroEngineSeedType.TokenTextLength) == EMicroEngineSeedType.TokenTextLength)
				{
					// The length is written with the invariant culture, so a five-character token
					// such as "Court" is filed under "5".
					AddElement(lTokenTextLengthSeedDictionary, lToken.Text.Length.ToString(System.Globalization.CultureInfo.InvariantCulture), lToken);
				}

				if((type & EMicroEngineSeedType.TokenCategoryType) == EMicroEngineSeedType.TokenCategoryType)
				{
					// Tokens without categories are filed under "None"; other tokens appear once
					// under each of their categories.
					if(lToken.CategoriesCount==0)
					{
						AddElement(lTokenCategoryTypeSeedDictionary, "None", lToken);
					}
					else
					{
						foreach(var lCategory in lToken.Categories)
						{
							AddElement(lTokenCategoryTypeSeedDictionary, lCategory, lToken);
						}
					}
				}

				if((type & EMicroEngineSeedType.Bookmark) == EMicroEngineSeedType.Bookmark)
				{
					AddElement(lBookmarSeedDictionary, lToken.Bookmarks, lToken);
				}
			}
		}

		private void AddElement(Dictionary<string, List<T>> seedDictionary, string text, T sequentialToken)
		{
			// Null or empty keys and null tokens are skipped. A token added twice under one key,
			// for example through two bookmarks with the same name, appears twice in that list.
			if(string.IsNullOrEmpty(text) || sequentialToken == null)
			{
				return;
			}

			if(!seedDictionary.TryGetValue(text, out var esDictionaryElements))
			{
				esDictionaryElements = new List<T>();
				seedDictionary.Add(text, esDictionaryElements);
			}

			esDictionaryElements.Add(sequentialToken);
		}

		private void AddElement(Dictionary<string, List<T>> seedDictionary, Dictionary<string, Bookmark> bookmarks, T sequentialToken)
		{
			if(bookmarks == null || sequentialToken == null)
			{
				return;
			}

			foreach (var bMark in bookmarks.Values)
			{
				AddElement(seedDictionary, bMark.Name, sequentialToken);

				//I want the raw name to have a seed, too. It is quite possible that in a Pattern or Search Rule, someone wants
				//to find a certain bookmark, and they would want to use the beginning of the bookmark from the Decrypted Bookmark tab.
				if (bMark.Decrypted && bMark.RawName != null)
				{
					// A decrypted bookmark's raw name is indexed as a second key, so both the name
					// and the raw name find the token.
					AddElement(seedDictionary, bMark.RawName, sequentialToken);
				}
			}
		}

		
		public Dictionary<string, List<T>> GetMicroEngineSeedDictionary(int documentOrder, EMicroEngineSeedType type)
		{
			if (!_microEngineSeedsByDocumentOrderAndType.ContainsKey(type))
			{
				// Unseeded types yield a fresh empty dictionary, not null. It is not stored, so
				// adding to it changes nothing here.
				return new Dictionary<string, List<T>>();
			}
			else
			{
				// Returns the stored dictionary itself, so changes made by the caller alter the
				// index.
				return _microEngineSeedsByDocumentOrderAndType[type];
			}
		}
	}
}
