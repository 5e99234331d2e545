/*
 * Checks that OptionManager keeps a single option: two SetOption calls before one SaveChanges
 * leave only the second in the options file. A fresh OptionRepository reads it back, and its
 * Single() throws on zero or two items.
 */
using System.Linq;
using KMLReduce.Managers;
using KMLReduce.Repository.Concrete;
using KMLReduce.Types;
using Xunit;

namespace KMLReduce.Tests
{
    /// <summary>
    /// Tests that save options share one options file, so they run in one collection.
    /// </summary>
    [CollectionDefinition("Options", DisableParallelization = true)]
    public class OptionsCollection
    {
    }

    [Collection("Options")]
    public class OptionManagerTests
    {
        [Fact]
        public void SavedOptionIsReadBackAndASecondReplacesTheFirst()
        {
            OptionManager manager = new OptionManager();
            manager.SetOption(new Option { Tolerance = 3.5, MinimumReducedPolygons = 4 });
            manager.SetOption(new Option { Tolerance = 7.25, MinimumReducedPolygons = 6 });
            manager.SaveChanges();

            Option stored = new OptionRepository().GetAll().Single();
            Assert.Equal(7.25, stored.Tolerance);
            Assert.Equal(6, stored.MinimumReducedPolygons);
            // The manager itself also returns the second option after saving.
            Assert.Equal(7.25, manager.GetOption().Tolerance);
        }
    }
}
