/*
 * Runs CommandLineOptions through a parser configured with EnableDashDash and checks the results
 * for a full command line, for a missing or malformed option, and for a version that does not
 * parse.
 */
using System.Linq;
using CommandLine;
using Updater.Classes;
using Xunit;

namespace Updater.Tests
{
    public class CommandLineOptionsTests
    {
        // App.OnStartup's own parser settings.
        private static ParserResult<CommandLineOptions> Parse(string commandLine)
        {
            var parser = new Parser(with => with.EnableDashDash = true);
            // Splitting on single spaces means no argument in these test lines may contain a
            // space.
            return parser.ParseArguments<CommandLineOptions>(commandLine.Split(' '));
        }

        [Fact]
        public void FullCommandLineGivesEveryOption()
        {
            var result = Parse("-n App -a http://updates.test -p apps/app -i 42 -v 2.5.3 -t -h http://updates.test/history -c check.json");

            Assert.Empty(result.Errors);
            var options = result.Value;
            Assert.Equal("App", options.ApplicationName);
            Assert.Equal("http://updates.test", options.Address);
            Assert.Equal("apps/app", options.Path);
            Assert.Equal(42, options.ProcessId);
            // Only Major and Minor are compared, so for 2.5.3 the test does not depend on whether
            // the build part is kept.
            Assert.Equal("2.5", $"{options.Version.Major}.{options.Version.Minor}");
            Assert.True(options.IsTest);
            Assert.Equal("http://updates.test/history", options.UpdateHistory);
            Assert.Equal("check.json", options.AutoUpdateCheckPath);
        }

        /// <summary>
        /// The first line stops after -p, and the second gives -i the text "first", which is not an
        /// integer.
        /// </summary>
        [Theory]
        [InlineData("-n App -a http://updates.test -p apps/app")]
        [InlineData("-n App -a http://updates.test -p apps/app -i first")]
        public void MissingOrMalformedOptionGivesErrors(string commandLine)
        {
            // App exits with -1 on any error, before any request or window.
            Assert.True(Parse(commandLine).Errors.Any());
        }

        [Fact]
        public void VersionThatDoesNotParseGivesOnePointZero()
        {
            // The first update folder App asks is then {address}/{path}/1.0/.
            Assert.Equal(new System.Version(1, 0), Parse("-n App -a http://updates.test -p apps/app -i 42 -v two").Value.Version);
        }
    }
}
