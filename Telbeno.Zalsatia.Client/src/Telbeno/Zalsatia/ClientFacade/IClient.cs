using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.ClientFacade
{
    /// <summary>The Office add-in hosting the framework: its application type and version, and VSTO documents.</summary>
    public interface IClient
    {
        OfficeAppType AppType { get; }
        string OfficeVersion { get; }
        Microsoft.Office.Tools.Word.Document GetToolDocument(Microsoft.Office.Interop.Word.Document doc);
    }
}
