/*
 * Store for a single item of type T: put, get, delete, check presence.
 */
namespace Belrorix.Licensing.Client.Stores
{
    public interface IStore<T>
    {
        void Put(T item);
        T Get();
        void Delete();
        bool Exists();
    }
}
