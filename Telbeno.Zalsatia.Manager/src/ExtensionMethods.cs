using System;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Manager
{
    public static class ExtensionMethods
    {
        #region Word
        /// <summary>
        /// Creates a range of a document and sets the range start and end
        /// </summary>
        /// <param name="doc">Document object on which we need to create the range</param>
        /// <param name="storyType">Word story types to extend the document</param>
        /// <param name="start">The start position of the range</param>
        /// <param name="end">The end position of the range</param>
        /// <returns></returns>
        public static Range CreateRange(this _Document doc, WdStoryType storyType, int start, int end)
        {
            try
            {
                // A null document is logged like any other failure and gives null, so callers must
                // check the result rather than catch the exception.
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }
                //Parameterized constructor creates a range with the specified starting and ending character            
                //positions unless it falls off either end of the document range. In that case, it will be clipped.
                Range range = doc.StoryRanges[storyType];
                range.SetRange(start, end);
                return range;
            }
            catch (Exception oEx)
            {
                AddInTrace.WriteException(oEx);
                return null;
            }
        }
        #endregion Word

        /// <summary>"true"/"1"/"yes" in any case give true; anything else false.</summary>
        public static bool ToBool(this string value)
        {
            value = (value ?? string.Empty).Trim();
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1" || value.Equals("yes", StringComparison.OrdinalIgnoreCase);
        }

        public static bool Contains(this string source, string value, StringComparison comparison)
        {
            return source != null && source.IndexOf(value, comparison) >= 0;
        }

        public static void WaitWithPumping(this System.Threading.Tasks.Task task)
        {
            CommonFunctions.WaitWithPumping(task);
        }
    }
}
