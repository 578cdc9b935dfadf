using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>What the add-in offers other code (macros, handlers) on a document.</summary>
    public interface IZalsatiaAPI
    {
        void SetDocumentCiteFormat(string newciteFormat, _Document documentHandle);
        void UndoAnalysis(_Document document);
        bool IsBackgroundToggledOn(_Document document);
    }

    /// <summary>The add-in's ribbon.</summary>
    public interface IRibbon
    {
    }

    /// <summary>The platforms the add-in runs on.</summary>
    public enum PlatformType
    {
    }

    /// <summary>Messages shared by the add-in's screens.</summary>
    public static class CommonMessages
    {
    }

    /// <summary>A document (or selection) to put in the clause bank or a work folder.</summary>
    public class ClauseBankUpload
    {
        public string DocFullName { get; set; }
        public string DocContent { get; set; }
        public string FileID { get; set; }
        public string ETag { get; set; }
        public string FolderId { get; set; }
        public string FileTitle { get; set; }
    }
}
