/*
 * Base class for file-backed stores. Each subclass fixes one file path under a storage directory
 * and supplies Put and Get, while the existence checks and deletion are shared here.
 */
using System;
using System.IO;

namespace Belrorix.Licensing.Client.Stores
{
  internal abstract class Store<T> : IStore<T>
  {
    protected readonly string StoragePath;

    public abstract void Put(T item);

    public abstract T Get();

    protected Store(string storageDirectory, string filename) =>
      StoragePath = Path.Combine(storageDirectory, filename);

    public void Delete()
    {
      if (!File.Exists(StoragePath))
        return;
      try
      {
        // Clearing attributes such as read-only lets the delete go through. If access is still
        // denied, the file is silently left in place; other IO errors propagate.
        File.SetAttributes(StoragePath, FileAttributes.Normal);
        File.Delete(StoragePath);
      }
      catch (UnauthorizedAccessException) { }
    }

    public bool Exists() => File.Exists(StoragePath);

    protected bool DirectoryExists() => Directory.Exists(Path.GetDirectoryName(StoragePath));
  }
}
