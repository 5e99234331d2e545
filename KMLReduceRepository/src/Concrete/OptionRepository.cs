using System;
using System.IO;
using KMLReduce.Repository.Core;
using KMLReduce.Types;

namespace KMLReduce.Repository.Concrete
{
    /// <summary>
    /// Holds the one saved Option, in Options.xml beside the program, so it serves all users.
    /// </summary>
    public class OptionRepository : XmlRepository<Option>
    {
        public OptionRepository() : base(Path.Combine(AppContext.BaseDirectory, "Options.xml"))
        {
        }

        /// <summary>
        /// Replaces the option held.
        /// </summary>
        public override void Add(Option item)
        {
            Items.Clear();
            Items.Add(item);
        }
    }
}
