using System.Collections.Generic;

namespace KMLReduce.Repository.Interface
{
    /// <summary>
    /// A store of items that are kept until SaveChanges writes them.
    /// </summary>
    public interface IRepository<T>
    {
        void Add(T item);
        IEnumerable<T> GetAll();
        void SaveChanges();
    }
}
