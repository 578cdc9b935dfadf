using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Symenex.DocumentAnalysis.AnalysisClient.Extensions
{
    public static class HttpClientExtensions
    {
        public static async Task<MemoryStream> ContentBuffered(this HttpResponseMessage response)
        {
            // Dissagregated to force Dispose() on the stream.
            MemoryStream streamCopy = new MemoryStream();
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            {
                // Copy to another memory stream because the stream name was causing 
                // oversized memory
                await stream.CopyToAsync(streamCopy);
            }
            streamCopy.Position = 0;
            return streamCopy;
        }
    }
}
