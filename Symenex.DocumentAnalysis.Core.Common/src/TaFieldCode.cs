/*
 * Turns a document field into an immutable record of a long form, a short form and a numeric
 * category, read from switch codes in the field's instruction text. Filtering happens only in
 * FromField; the constructor accepts any values.
 */
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.NaturalLanguageProcessor;
using System;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class TaFieldCode
    {
        /// <summary>
        /// Returns null for non-TA fields and for TA fields with neither an 'l' nor an 's' code;
        /// field must be non-null.
        /// </summary>
        public static TaFieldCode FromField(Field field)
        {
            TaFieldCode taFieldCode = null;

            if (field.FieldCode == EFieldCode.TA)
            {
                var codes = FieldCodeHelper.GetCodesFromFieldString(field.InstrText);

                var category = 0;
                // A missing or non-numeric 'c' gives category 0. For example, 'l' = " Acme " with
                // 'c' = "x" yields LongForm "Acme", ShortForm null and Category 0.
                if (codes.TryGetValue('c', out string stringCategory))
                {
                    if (!int.TryParse(stringCategory, out category))
                    {
                        category = 0;
                    }
                }

                codes.TryGetValue('l', out string longForm);
                codes.TryGetValue('s', out string shortForm);

                if (shortForm != null || longForm != null)
                {
                    taFieldCode = new TaFieldCode(field, longForm?.Trim(), shortForm?.Trim(), category);
                }
            }
            return taFieldCode;
        }

        public TaFieldCode(Field fieldCode, string longForm, string shortForm, int category)
        {
            this.FieldCode = fieldCode;
            this.Category = category;
            this.ShortForm = shortForm;
            this.LongForm = longForm;
        }

        public Field FieldCode { get; }
        public string ShortForm { get; }
        public string LongForm { get; }
        public int Category { get; }
    }
}
