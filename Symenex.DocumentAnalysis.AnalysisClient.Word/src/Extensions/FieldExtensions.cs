/*
 * Computes the document span a Word field covers and reads its result text, retrying a null result
 * read with the hidden flag cleared and then restoring it.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions
{
	using System;
	using Microsoft.Office.Interop.Word;

	public static class FieldExtensions
	{
		public static Range GetRange(this Field field)
		{
			var range = field.Code.Duplicate;
			// The span runs from one character before the code to one past the result, or past the
			// code when there is no readable result.
			range.SetRange(field.GetRangeStart(), field.GetRangeEnd());
			return range;
		}

		public static int GetRangeStart(this Field field) => field.Code.Start - 1;
		public static int GetRangeEnd(this Field field)
		{
			int resultRangeEnd;
			// Cold fields have no result, so the end is taken from the code.
			if(field.Kind == WdFieldKind.wdFieldKindCold)
				resultRangeEnd = field.Code.End + 1;
			else if(field.Result.Text == null)
			{
				if(field.Result.Font.Hidden == -1)
				{
					field.Result.Font.Hidden = 0;

					string resultText;
					try { resultText = field.Result.Text; }
					finally { field.Result.Font.Hidden = -1; }
					// If the result is still null once unhidden, the code end is used instead.
					resultRangeEnd = (resultText == null ? field.Code.End : field.Result.End) + 1;
				}
				else
					resultRangeEnd = field.Code.End + 1;
			}
			else
				resultRangeEnd = field.Result.End + 1;
			return resultRangeEnd;
		}
		public static string GetResultTextSafe(this Field field, bool bIncludeHidden) {
			var st = string.Empty;
			if(field.Kind != WdFieldKind.wdFieldKindCold) {
				st = field.Result.Text;
				if(st == null) {
					// The value -1 is Word's true, so only results marked hidden are unhidden for
					// the retry.
					if (bIncludeHidden && field.Result.Font.Hidden == -1) {
						field.Result.Font.Hidden = 0;
						try {
							st = field.Result.Text ?? string.Empty;
						} catch (Exception) {
							st = string.Empty;
						} finally {
							field.Result.Font.Hidden = -1;
						}
					} else {
						st = string.Empty;
					}
				}
			}
			return st;
		}
		public static bool HaveResult(this Field field) {
			var b = false;
			if (field.Kind != WdFieldKind.wdFieldKindCold)
				b = field.Result != null && field.Result.End - field.Result.Start > 0;
			return b;
		}
	}
}
