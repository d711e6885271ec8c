/*
 * Checks, by reflection over the static string properties of Resources, that there are exactly 16
 * and that none is null or empty.
 */
using System.Linq;
using Updater.Properties;
using Xunit;

namespace Updater.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryStringIsInUpdaterExe()
        {
            var names = typeof(Resources).GetProperties().Where(p => p.PropertyType == typeof(string)).ToList();

            Assert.Equal(16, names.Count);
            Assert.All(names, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
        }
    }
}
