using System;
using System.Collections.Generic;
using System.Linq;
using KMLReduce.Repository.Concrete;
using KMLReduce.Types;
using KMLReduce.Repository.Interface;

namespace KMLReduce.Managers
{
    /// <summary>
    /// Keeps a single saved option set for the tool.
    /// </summary>
    public class OptionManager
    {
        #region Repository Implementation
        /// <summary>
        /// Static, so every OptionManager instance shares one store.
        /// </summary>
        private static readonly IRepository<Option> _repository = new OptionRepository();
                
        /// <summary>
        /// Sets the saved option in the repository for all users
        /// </summary>
        /// <param name="option">The option to save.</param>
        public void SetOption(Option option)
        {
            // Nothing is written until SaveChanges is called.
            _repository.Add(option);
        }

        /// <summary>
        /// Gets the Option from the repository.
        /// This should never be null.  If it is null, return a new option.
        /// </summary>
        /// <returns>The option contained in the repository</returns>
        public Option GetOption()
        {
            // Returns defaults when nothing is stored yet. Only the first stored entry is ever
            // used.
            Option option = new Option();
            List<Option> options = _repository.GetAll().ToList();

            if(options.Count > 0 ) // should never be null.
            {
                option = options[0];
            }
            return option;
        }

        public void SaveChanges()
        {
            _repository.SaveChanges();
        }
        
        #endregion
    }
}
