using System;
using System.Collections.Generic;
using System.IO;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Services.ImageCache
{
    /// <summary>The pane's images by id, read once from the add-in's Images folder and kept Base64-encoded.</summary>
    public static class ImageCacheManager
    {
        private static readonly Dictionary<string, string> cache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The Base64 text of the image file named by id; empty when there is no such image.</summary>
        public static string GetImageEncoding(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }
            lock (cache)
            {
                string encoded;
                if (!cache.TryGetValue(id, out encoded))
                {
                    encoded = string.Empty;
                    try
                    {
                        string path = Path.Combine(Path.GetDirectoryName(typeof(ImageCacheManager).Assembly.Location), "Images", Path.GetFileName(id));
                        if (File.Exists(path))
                        {
                            encoded = Convert.ToBase64String(File.ReadAllBytes(path));
                        }
                    }
                    catch (IOException ex)
                    {
                        AddInTrace.WriteException(ex);
                    }
                    cache[id] = encoded;
                }
                return encoded;
            }
        }
    }

    /// <summary>Times a block of work and writes its duration to the trace when disposed.</summary>
    public sealed class FunctionTimer : IDisposable
    {
        private readonly uint level;
        private readonly string name;
        private readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

        public FunctionTimer(uint level, string name)
        {
            this.level = level;
            this.name = name;
        }

        public void Dispose()
        {
            watch.Stop();
            AddInTrace.WriteInfo("FunctionTimer(" + level + ") " + name + ": " + watch.ElapsedMilliseconds + " ms", System.Diagnostics.TraceLevel.Verbose);
        }
    }
}
