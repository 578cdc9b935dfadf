using System.Collections.Generic;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.ClientProxy.TokenizationHelper
{
    /// <summary>
    /// Reads the cites the document services found: the DtCite part of an ErrdDtResponse, or a
    /// plain serialized list of DocToolsCite.
    /// </summary>
    public static class CiteTokenReader
    {
        public static List<DocToolsCite> ReadCites(string citesXml)
        {
            return (List<DocToolsCite>)CommonFunctions.DataContractDeserializeObject(citesXml, typeof(List<DocToolsCite>)) ?? new List<DocToolsCite>();
        }

        public static ErrdDtResponse ReadResponse(string output)
        {
            return (ErrdDtResponse)CommonFunctions.DataContractDeserializeObject(output, typeof(ErrdDtResponse)) ?? new ErrdDtResponse();
        }
    }
}
