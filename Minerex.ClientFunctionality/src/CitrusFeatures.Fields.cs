using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;

namespace Minerex.ClientFunctionality
{
    public partial class CitrusFeatures
    {
        private IZalsatiaAPI _zalsatiaApi;
        private CitrusHandlers handlers;
    }

    public partial class FindDocumentCites
    {
        private IZalsatiaAPI _zalsatiaApi;
        private WordAbstractDoc wDoc;
    }
}
