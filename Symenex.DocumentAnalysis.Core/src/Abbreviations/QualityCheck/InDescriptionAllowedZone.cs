/*
 * Rule that tells whether an abbreviation occurrence sits in a position where it is accepted
 * without a finding, judged from its first non-null token. The checks run in a fixed order and the
 * first match wins, storing its kind in FoundInZone. FoundInZone is reset to None on each call and
 * stays None when the result is false. Callers share one instance, so FoundInZone must be read
 * straight after Validate.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    using static Symenex.DocumentAnalysis.Core.Common.Shared;
    class InDescriptionAllowedZone : IQCRule<ISubject>
    {
        internal enum ZoneKind
        {
            None,
            StartOfSentence,
            StartOfBulletedList,
            Heading,
            TableHeading,
            UnitOfMeasurePrecededByCardinalNumber,     //the abbreviation is a unit of measure preceded by a cardinal number
            InvalidZone
        }

        internal ZoneKind FoundInZone { get; private set; }
        public string FailureMessage { get; private set; }

        public bool Validate(ISubject instanceTokens)
        {
            FoundInZone = ZoneKind.None;
            if (instanceTokens != null)
            {
                // Null entries in Tokens are skipped; an occurrence with no non-null token is
                // outside every zone.
                IToken token = instanceTokens.Tokens.FirstOrDefault(t => t != null); 
                if (token != null)
                {
                    // Tested first, so a first-word token is reported as StartOfSentence even when
                    // it also lies in a heading.
                    if (token.WordNumber == 1)
                    {
                        FoundInZone = ZoneKind.StartOfSentence;
                        return true;
                    }
                    else if (token.WordNumber == 2)
                    {
                        // The second word counts as a list start only when the token before it
                        // carries the NumberingList category.
                        ISequentialToken sPrev = token as ISequentialToken;
                        ISequentialToken prevToken = sPrev?.Previous;
                        if (prevToken != null && prevToken.HasCategory("NumberingList"))
                        {
                            FoundInZone = ZoneKind.StartOfBulletedList;
                            return true;
                        }
                    }
                    if (SubjectHelpers.IsLikelyInHeading(token as ISequentialTokenPlus))
                    {
                        // A heading outside a table always passes; inside a table only row 0
                        // counts, so a heading-like cell in a lower row falls through to the unit
                        // check.
                        TableCell tCell = Table.GetTableCell(token);
                        if (tCell == null)
                        {
                            FoundInZone = ZoneKind.Heading;
                            return true;
                        }
                        else
                        {
                            if (tCell.Row == 0)
                            {
                                FoundInZone = ZoneKind.TableHeading;
                                return true;
                            }
                        }
                    }

                    // Example: for '5 mm' tokenized with '5' as CardinalNumber and 'mm' as
                    // MeasurementUnit, the unit passes; 'mm' with no number before it fails.
                    if (token.HasCategory("CommonTermUnitName", "MeasurementUnit"))
                    {
                        ISequentialToken seqToken = token as ISequentialToken;
                        ISequentialToken prev = seqToken?.Previous;
                        if (prev != null && prev.HasCategory("CardinalNumber"))
                        {
                            FoundInZone = ZoneKind.UnitOfMeasurePrecededByCardinalNumber;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
