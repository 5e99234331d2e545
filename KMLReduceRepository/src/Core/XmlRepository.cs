using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using KMLReduce.Repository.Interface;

namespace KMLReduce.Repository.Core
{
    /// <summary>
    /// Keeps its items in a list that is read from an XML file when created, if the file is there,
    /// and written back to it on SaveChanges.
    /// </summary>
    public class XmlRepository<T> : IRepository<T>
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<T>));
        private readonly String filePath;
        protected List<T> Items = new List<T>();

        public XmlRepository(String filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    Items = (List<T>)serializer.Deserialize(stream);
                }
            }
        }

        public virtual void Add(T item)
        {
            Items.Add(item);
        }

        public IEnumerable<T> GetAll()
        {
            return Items;
        }

        public void SaveChanges()
        {
            using (FileStream stream = File.Create(filePath))
            {
                serializer.Serialize(stream, Items);
            }
        }
    }
}
