using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisService;
using Symenex.DocumentAnalysis.Core;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.DocumentAnalysis.DataLayer.Implementations;
using Xunit;

namespace Program.Tests
{
    // Cross references and numbering (Symenex.DocumentAnalysis.Core MicroEngineReferences) through Symenex.DocumentAnalysis.AnalysisService's service on a Word XML document with
    // typed section numbers "1." "2." "3." "5." and references to them ("Section 2", "Sections 2 and 3", "Section 9").
    public class EngineReferencesTests
    {
        private static readonly SoftResponse Result = EngineTests.Analyze(
            Path.Combine(Path.GetDirectoryName(typeof(EngineReferencesTests).Assembly.Location), "Data", "Engine", "References", "refs.xml"), DocumentType.Xml);

        // (paragraph, offset) of the first token of each source phrase of a result.
        private static List<(int, int)> Places(MicroEngineResult x) =>
            (x.Sources ?? new List<MicroEnginePhrase>()).Select(s => (SequentialTokenPlus)Result.GetToken(s.TokenIds[0])).Select(t => (t.StoryLineNumber, t.ParagraphCharacterOffset)).ToList();

        private static List<MicroEngineResult> Group(string group) =>
            (Result.Lists ?? new List<MicroEngineResult>()).Concat(Result.Issues ?? new List<MicroEngineResult>()).Where(x => x.GroupName == group).ToList();

        // A reference made of the tokens of Result with these ids, e.g. 21, 22 for the heading "1." of "1. Definitions".
        private static Reference Ref(params int[] ids) =>
            new Reference(Result.Documents.Single().Tokens.Where(t => ids.Contains(t.Id)).Cast<ISequentialTokenPlus>().ToList(), null);

        [Fact]
        public void CrossReferences_AreJoinedToTheirSection_AndAMissingSectionIsFlagged()
        {
            // Each found target (its heading first) with the references that point to it, in document order.
            var found = Group("Cross references").Select(Places).ToList();
            Assert.Contains(new List<(int, int)> { (3, 0), (2, 14), (4, 46), (6, 26) }, found); // "2. Services" <- Section 2, Sections 2, Section 2
            Assert.Contains(new List<(int, int)> { (1, 0), (2, 56) }, found);                    // "1. Definitions" <- Section 1
            Assert.Contains(new List<(int, int)> { (5, 0), (4, 61) }, found);                    // "3. Term" <- "and 3"
            var missing = Group("Cross references not found").Single();
            Assert.Equal("Section 9", missing.Title);
            Assert.Equal(new List<(int, int)> { (4, 79) }, Places(missing));
        }

        [Fact]
        public void Numbering_GapInTheSectionNumbersIsReported()
        {
            var gap = Group("Skipped numbers").Single(); // 1. 2. 3. then 5.
            Assert.Equal("5", gap.Title);
            Assert.Equal(new List<(int, int)> { (7, 0) }, Places(gap));
        }

        // The directional search widens its distance one step at a time; the widest, Document, stays the widest.
        [Fact]
        public void SearchDistance_StopsWideningAtDocument()
        {
            Assert.Equal(ReferenceNavigation.Distance.Document, ReferenceNavigation.IncrementSearchDistance(ReferenceNavigation.Distance.Document));
        }

        [Fact]
        public void CentredArticleHeading_TakesOnlyTheTitleLineBelowIt_NotTheBodyAfterIt()
        {
            // "ARTICLE 1" and "Definitions" centred on their own lines, then the body paragraph.
            var r = EngineTests.Analyze(Path.Combine(Path.GetDirectoryName(typeof(EngineReferencesTests).Assembly.Location), "Data", "Engine", "References", "centred.xml"), DocumentType.Xml);
            var hierarchy = (r.Lists ?? new List<MicroEngineResult>()).Where(x => x.GroupName == "References hierarchy").Select(x => (x.Title, x.Message)).ToList();
            Assert.Equal(new List<(string, string)> { ("ARTICLE 1", "Definitions"), ("ARTICLE 2", "Services") }, hierarchy);
        }

        // Below keeps the targets from the position of the reference to find on: "3." comes after both "1." and "2.", so none.
        [Fact]
        public void FilterReferenceTargets_BelowTheLastTarget_KeepsNone()
        {
            var targets = new ReferencesById { Ref(21, 22), Ref(103, 104) };
            Assert.Empty(new ReferencesManager().FilterReferenceTargets(targets, Ref(205, 206), ReferenceNavigation.Direction.Below));
        }

        // Checking whether a format exists at a level filters a copy: the root's map of formats by level keeps both headings.
        [Fact]
        public void FormatExistsAtLevel_LeavesTheRootsMapAsItWas()
        {
            var root = ReferenceNode.CreateRootReferenceNode(null);
            var first = new ReferenceNode(Ref(21, 22));
            var second = new ReferenceNode(Ref(103, 104));
            root.AddChild(first);
            root.AddChild(second);
            root.MapReferencesToNodes();
            second.FormatExistsAtLevel(first, second.LevelForHierarchy, false, true);
            Assert.Equal(2, root.GetNodesWithFormat("Integer.").Get(second.LevelForHierarchy).Count);
        }

        // "1." is stored under "Integer", its format without the trailing period, and removed from there.
        [Fact]
        public void ReferencesByFormat_RemovesAReferenceWhoseFormatEndsWithAPeriod()
        {
            var byFormat = new ReferencesByFormat(StringComparer.Ordinal);
            var heading = Ref(21, 22);
            byFormat.Add(heading);
            Assert.True(byFormat.Remove(heading));
            Assert.Null(byFormat.Get("Integer"));
        }
    }
}
