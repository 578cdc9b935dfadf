using System.Collections.ObjectModel;
using System.Linq;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>What an analysis of a window's document found: citations, entities, and how the text maps to Word.</summary>
    public class Context
    {
        public Collection<ICitation> Citations { get; private set; }
        public Collection<Entity> Entities { get; private set; }
        public Collection<RangeOffsetBinder> CitationRangeOffsets { get; private set; }
        public Collection<RangeOffsetBinder> EntitiesRangeOffsets { get; private set; }
        public Collection<CiteContext> CiteContexts { get; private set; }

        public int CitationCount
        {
            get { return Citations == null ? 0 : Citations.Count; }
        }

        public void SetCitationCollection(Collection<ICitation> citations)
        {
            Citations = citations;
        }

        public void SetEntityCollection(Collection<Entity> entities)
        {
            Entities = entities;
        }

        public void InitCitationRangeOffsets(Collection<RangeOffsetBinder> offsets)
        {
            CitationRangeOffsets = offsets;
        }

        public void InitEntitiesRangeOffsets(Collection<RangeOffsetBinder> offsets)
        {
            EntitiesRangeOffsets = offsets;
        }

        public void InitCiteContexts(Collection<CiteContext> citeContexts)
        {
            CiteContexts = citeContexts;
        }
    }

    /// <summary>The text of a window's document as sent for analysis (CustomXml) and where each span came from.</summary>
    public class TelbenoDocument
    {
        public TelbenoDocument()
        {
            RangeOffsets = new Collection<RangeOffsetBinder>();
        }

        public string CustomXml { get; set; }

        public Collection<RangeOffsetBinder> RangeOffsets { get; private set; }

        /// <summary>The story of the span that holds <paramref name="offset"/>, or null when none does.</summary>
        public StoryType GetStoryType(int offset)
        {
            RangeOffsetBinder binder = RangeOffsets.FirstOrDefault(p => p.OffsetStart <= offset && offset <= p.OffsetEnd);
            return binder == null ? null : new StoryType { WordStoryType = binder.WordStoryType, Start = binder.RangeStart, End = binder.RangeEnd };
        }
    }

    /// <summary>Sent when an analysis finished.</summary>
    public class AnalyzeEventArgs : System.EventArgs
    {
        public Context Context { get; set; }
        public bool IsDTCitation { get; set; }
    }
}
