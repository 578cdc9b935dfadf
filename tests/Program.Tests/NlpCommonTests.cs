using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.NaturalLanguageProcessor;
using Xunit;

namespace Program.Tests
{
    public class NlpCommonTests
    {
        // Straight quotes are ambiguous (Both): they open or close depending on the stack.
        [Theory]
        [InlineData("( a )", null)]
        [InlineData("\" a \"", null)]
        [InlineData("( ' )", ")")]
        [InlineData("a )", ")")]
        [InlineData("( a", "(")]
        [InlineData("\u201C a \"", "\"")]
        public void FirstUnpairedEnclosingPunctuation(string text, string expected)
        {
            var tokens = text.Split(' ').Select(t => new Token(t)).ToList();
            Assert.Equal(expected, Token.GetFirstUnpairedEnclosingPunctuation(null, 1, tokens)?.Text);
        }

        // Only compounds of "man" change it to "men"; a regular noun ending in those letters takes an s.
        [Theory]
        [InlineData("chairman", "chairmen")]
        [InlineData("human", "humans")]
        [InlineData("German", "Germans")]
        public void NounsEndingInManArePluralized(string singular, string plural)
        {
            Assert.Equal(plural, StringPluralization.Pluralize(singular, out _));
        }

        // A plural in "oes" singularizes back to the word Pluralize made it from: "es" goes after an "o", only "s" after an "oe".
        [Theory]
        [InlineData("potato", "potatoes")]
        [InlineData("shoe", "shoes")]
        public void PluralsEndingInOesAreSingularized(string singular, string plural)
        {
            Assert.Equal(plural, StringPluralization.Pluralize(singular, out _));
            Assert.Equal(singular, plural.Singularize());
        }

        // Entries merged from another dictionary, case variants chained under one key included, are its own: adding to
        // or removing from one dictionary leaves the other as it was.
        [Fact]
        public void MergedDictionaryDoesNotShareChains()
        {
            var source = new MicroDictionary<MicroDictionaryEntry> { Comparison = System.StringComparison.Ordinal };
            source.Add("Bank", null, "Organization");
            source.Add("BANK", null, "Acronym");
            var target = new MicroDictionary<MicroDictionaryEntry> { Comparison = System.StringComparison.Ordinal };
            target.Merge(source);
            target.Add("bank", null);
            target.Remove("Bank");

            Assert.Equal(new[] { "Bank", "BANK" }, source.Select(e => e.Text));
            Assert.Equal(new[] { "BANK", "bank" }, target.Select(e => e.Text));
            Assert.Contains("Acronym", target.Get("BANK").Categories);
        }

        [Fact]
        public void ShapeSettingsForRequestDropsUnparsableAndEmptyEntries()
        {
            var settings = new SettingsResponse
            {
                DictionaryEntries = new List<DictionarySetting>
                {
                    new DictionarySetting { Category = "CompanyName", ResourceType = "Ignore", ResourceName = "Acme" },
                    new DictionarySetting { Category = "NoSuchGroup", ResourceType = "Ignore", ResourceName = "X" },
                },
                DefinedTermSettings = new List<DefinedTermSetting>(),
                MasterLists = new List<MasterListSetting>
                {
                    new MasterListSetting { Id = 1, Abbreviations = new List<MasterListValueSetting>() },
                    new MasterListSetting { Id = 2, Abbreviations = new List<MasterListValueSetting> { new MasterListValueSetting { AbbreviatedForm = "LLC", LoaRule = "bogus", ExpandRule = "" } } },
                },
            };
            var shaped = DataShaperHelper.ShapeSettingsForRequest(settings);
            Assert.Equal("Acme", Assert.Single(shaped.DictionaryAddendums).Value);
            var list = Assert.Single(shaped.MasterLists);
            Assert.Equal(2, list.Id);
            Assert.Equal(ELoaRule.QualityCheckRuleDependent, Assert.Single(list.Abbreviations).LoaRule);
        }
    }
}
