/*
 * Holds one analyzed document: its token list, per-engine data kept through MicroEngineDataSet,
 * and TA field codes derived from RawFields. TaFieldCodes and ShortFormTaCodes are built lazily on
 * first read and then cached. ShortFormTaCodes reads TaFieldCodes, so RawFields must be filled
 * before either is touched. ReduceTokenContentForSerialization strips token fields before sending
 * and may set FontSizeDefault. InsertGuiTableEmptyCellsTokens turns stored table-cell tokens into
 * new T instances and re-sorts Tokens.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class MicroEngineDocument<T> where T : ITokenId, new()
	{
		private MicroEngineData _microEngineDataSet;
		public MicroEngineData MicroEngineDataSet
		{
			get
			{
				//This lazy is so that we don't have to unnecessarily create a MicroEngineDataSet
				//for each Document if it is not needed.
				return _microEngineDataSet ?? (_microEngineDataSet = new MicroEngineData());
			}
			set { _microEngineDataSet = value; }
		}

		/// <summary>
		/// Contains custom xml metadata from WordML document.
		/// </summary>
		/// <remarks>
		/// See http://msdn.microsoft.com/en-us/library/aa769615(v=office.11).aspx#featurecustomxmlpart
		/// </remarks>
		public Dictionary<string, Dictionary<string, List<string>>> CustomXml { get; set; }

		/// <summary>
		/// Temporary property that identifies the order as received by the server.  Response will also
		/// be in this order, but this property is used to guarantee order.
		/// </summary>
		[DataMember]
		public int Order { get; set; }


		/// <summary>
		/// Document unique identifier.
		/// </summary>
		[DataMember]
		public int Id { get; set; }

		/// <summary>
		/// The document's friendly name, such as "Document 1", or "Original Document".
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Zero means no default is known. ReduceTokenContentForSerialization fills it with the
		/// most common token font size and zeroes the matching token sizes, so a token FontSize of
		/// 0 then reads as this default.
		/// </summary>
		[DataMember]
		public int FontSizeDefault { get; set; }

		[DataMember]
		public List<T> Tokens { get; set; }

		[DataMember]
		public int AllTokensCount { get; set; }

		/// <summary>
		/// It is readonly and has no DataMember, so it is created with the document and is not
		/// written by data contract serialization.
		/// </summary>
		public readonly DocumentMatchSet Matches = new DocumentMatchSet();

		[IgnoreDataMember]
		public TokenLinkedList TokenLinkedList { get; set; }

		[IgnoreDataMember]
		public string WordOpenXml { get; set; }

		[IgnoreDataMember]
		public MicroEngineSeeds<ISequentialTokenPlus> Seeds { get; set; }

		[IgnoreDataMember]
		public Dictionary<int, ISequentialTokenPlus> GuiTableEmptyCellsTokens { get; set; }

		[IgnoreDataMember]
		public List<Field> RawFields { get; set; }

		private List<TaFieldCode> _taFieldCodes;
		[IgnoreDataMember]
		public List<TaFieldCode> TaFieldCodes
		{
			get
			{
				// Built once from RawFields; later changes to RawFields are not reflected, because
				// the list is cached.
				return _taFieldCodes ?? (_taFieldCodes = GetTaFieldCodes());
			}
		}


		private Dictionary<string, List<TaFieldCode>> _shortFormTaCodes;
		[IgnoreDataMember]
		public Dictionary<string, List<TaFieldCode>> ShortFormTaCodes
		{
			get
			{
				if(_shortFormTaCodes == null)
				{
					// Passing false groups the codes by ShortForm, and codes with a null short
					// form are left out.
					_shortFormTaCodes = GetTaFieldCodeDictionary(false);
				}

				return _shortFormTaCodes;
			}
		}

		private List<TaFieldCode> GetTaFieldCodes()
		{
			var result = new List<TaFieldCode>();

			foreach(Field rField in RawFields)
			{
				if(rField.FieldCode == EFieldCode.TA)
				{
					var tFieldCode = TaFieldCode.FromField(rField);

					if(tFieldCode != null)
					{
						result.Add(tFieldCode);
					}
				}
			}

			return result;
		}

		private Dictionary<string, List<TaFieldCode>> GetTaFieldCodeDictionary(bool useLongForm)
		{
			// Keys match ignoring case under the current culture, so short forms that differ only
			// in case share one list.
			var result = new Dictionary<string, List<TaFieldCode>>(System.StringComparer.CurrentCultureIgnoreCase);

			foreach(TaFieldCode tCode in TaFieldCodes)
			{
				var dictionaryKey = useLongForm ? tCode.LongForm : tCode.ShortForm;

				if(dictionaryKey != null)
				{
					var taList = default(List<TaFieldCode>);

					if(!result.TryGetValue(dictionaryKey, out taList))
					{
						taList = new List<TaFieldCode>();
						result[dictionaryKey] = taList;
					}

					taList.Add(tCode);
				}
			}

			return result;
		}

		/// <summary>
		/// gentle leaves numbering, bookmarks, Technique categories and font sizes untouched, and
		/// forWeb only matters when gentle is false. A non-null nullifyCategoriesUnlessContains
		/// clears the categories of each token that has none of its entries, and an empty set
		/// clears every token's categories.
		/// </summary>
		public void ReduceTokenContentForSerialization(bool gentle = false, HashSet<string> nullifyCategoriesUnlessContains = null, bool forWeb = false)
		{
			if(Tokens != null)
			{
				int[] lFontSizes = new int[100];
				bool lIsFontTagFound = false;
				// The default font size is computed only once: a document that already has
				// FontSizeDefault set keeps it, and so does a gentle pass.
				bool isComputeDefaultFontSize = FontSizeDefault == 0 && !gentle;

				foreach (var lToken in Tokens)
				{
					var token = lToken as IToken;

					if (token != null)
					{
						if (nullifyCategoriesUnlessContains != null)
						{
							if (nullifyCategoriesUnlessContains.Count == 0 || !token.HasCategory(nullifyCategoriesUnlessContains))
							{
								token.ClearCategories(false);
							}
						}

						var sequenceToken = lToken as ISequentialTokenPlus;

						if(sequenceToken != null)
						{
							// Empty strings, empty lists and Undefined underline are normalized to
							// null or None, so each token carries one form for "no value".
							if(sequenceToken.FontColor == string.Empty)
							{
								sequenceToken.FontColor = null;
							}

							if(sequenceToken.FontHighlight == string.Empty)
							{
								sequenceToken.FontHighlight = null;
							}

							if(sequenceToken.FontUnderlineStyle == EFontUnderlineStyle.Undefined)
							{
								sequenceToken.FontUnderlineStyle = EFontUnderlineStyle.None;
							}

							if(sequenceToken.Tabs!=null && sequenceToken.Tabs.Count==0)
							{
								sequenceToken.Tabs = null;
							}

							if(sequenceToken.FieldCodes!= null && sequenceToken.FieldCodes.Count==0)
							{
								sequenceToken.FieldCodes = null;
							}

							if (!gentle)
							{
								if (forWeb)
								{
									sequenceToken.Bookmarks = null;
								}

								// Only sizes 1 to 99 fit the 100-slot histogram, which is indexed
								// directly by size; other sizes are not counted.
								if (isComputeDefaultFontSize && sequenceToken.FontSize < 100 && sequenceToken.FontSize > 0)
								{
									lIsFontTagFound = true;

									lFontSizes[ sequenceToken.FontSize ]++;
								}

								// Cut down on JSON payload size
								sequenceToken.TextIndex = 0;
								sequenceToken.LineNumber = 0;
								sequenceToken.SentenceNumber = 0;
								sequenceToken.WordNumber = 0;
								sequenceToken.LineSentenceIndex = 0;

								sequenceToken.RemoveCategoriesThatStartWith("Technique", System.StringComparison.OrdinalIgnoreCase);
							}
						}
					}
				}

				// Calculate mode:
				if (lIsFontTagFound)
				{
					// Strict greater-than keeps the smallest size among ties, so 10 tokens at size
					// 22 and 10 at size 24 give 22. With 40 tokens at 22 and 12 at 24,
					// FontSizeDefault becomes 22 and those 40 tokens get FontSize 0.
					int lModeMax = 0;
					int lMode = 0;

					for (int i = 1; i < 100; i++)
					{
						int j = lFontSizes[ i ];

						if (j > lModeMax)
						{
							lModeMax = j;
							lMode = i;
						}
					}

					if (lMode > 0)
					{
						FontSizeDefault = lMode;

						// remove font size tags that are using default font size (this saves a lot of size)
						foreach (var lToken in Tokens)
						{
							var lSequenceToken = lToken as ISequentialTokenPlus;

							if (lSequenceToken != null)
							{
								if (lSequenceToken.FontSize == lMode)
								{
									lSequenceToken.FontSize = 0;
								}
							}
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Delegates to MicroEngineData.Add, so an empty name or descriptor or a null value returns
		/// false. Reading MicroEngineDataSet creates the store if it does not exist yet.
		/// </summary>
		public bool StoreEngineData(string microEngine, string dataDescriptor, object microEngineData)
		{
			return MicroEngineDataSet.Add(microEngine, dataDescriptor, microEngineData);
		}

		/// <summary>
		/// Returns null when either key is missing; the lazy getter creates an empty store on the
		/// first call.
		/// </summary>
		public object GetEngineData(string microEngine, string dataDescriptor)
		{
			return MicroEngineDataSet.Get(microEngine, dataDescriptor);
		}

		/// <summary>
		/// Each dictionary key becomes the new token's Id, and table cell, story type and text are
		/// copied from the stored token. If T does not implement ISequentialTokenPlus, nothing is
		/// added.
		/// </summary>
		public void InsertGuiTableEmptyCellsTokens()
		{
			if (GuiTableEmptyCellsTokens != null && GuiTableEmptyCellsTokens.Count > 0)
			{
				foreach (var tToken in GuiTableEmptyCellsTokens)
				{
					var token = new T();

					var sToken = token as ISequentialTokenPlus;

					if (sToken != null)
					{
						sToken.Id = tToken.Key;
						sToken.TableCell = tToken.Value.TableCell;
						sToken.StoryType = tToken.Value.StoryType;
						sToken.Text = tToken.Value.Text;

						Tokens.Add(token);
					}
				}

				if (GuiTableEmptyCellsTokens.Count > 0)
				{
					// Orders by DocumentId, then by Id, so the inserted tokens land at their Id
					// positions among the existing ones.
					Tokens.Sort((a, b) =>
					{
						if (a.DocumentId > b.DocumentId)
							return 1;
						if (a.DocumentId < b.DocumentId)
							return -1;
						if (a.Id > b.Id)
							return 1;
						if (a.Id < b.Id)
							return -1;
						return 0;
					});
				}
			}
		}

		public TaFieldCode AssociatedLongFormFieldCode(string authority)
		{
			var taFieldCode = default(TaFieldCode);
			var taFieldCodes = default(List<TaFieldCode>);

			// Looks up the short form ignoring case and returns the first code in that list that
			// has a long form, or null when none does.
			if(ShortFormTaCodes.TryGetValue(authority, out taFieldCodes))
				{
					foreach (var taFc in taFieldCodes)
					{
						if (taFc.LongForm != null)
						{
							taFieldCode = taFc;

							break;
						}
					}
				}

			return taFieldCode;
			}
		}
}
