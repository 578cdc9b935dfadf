/*
 * Plain data holders with no logic or validation. FullDocCiteListResult carries one cited
 * document's URL, ids, cited text, filter, single-document flag and content map, plus a list of
 * CiteRange pairs, each holding an integer Start and End.
 */
using System.Collections.Generic;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;

namespace Telbeno.ZALSATIA.Manager.Client
{
    public class FullDocCiteListResult
    {
        public int Id { get; set; }
        public string DocumentUrl { get; set; }
        public string DocIDValue { get; set; }
        public string CitedTextValue { get; set; }
        public List<CiteRange> RangeList { get; set; }
        public string LCAUrl { get; set; }
        public string CustomFilter { get; set; }
        public bool IsSingleDoc { get; set; }
        public Dictionary<string, string> fullDocContentList { get; set; }

    }

    public class CiteRange
    {
        public int Start { get; set; }
        public int End { get; set; }
    }
}
