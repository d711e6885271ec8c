/*
 * Checks that the auto-check setting survives a JSON round trip through Serialization, written to
 * a temporary file and read back, and that text which is not JSON makes DeserializeJson throw.
 */
using System;
using System.IO;
using Updater.Classes;
using Xunit;

namespace Updater.Tests
{
    public class CheckPathTests
    {
        [Fact]
        public void SettingWrittenAsMainViewModelDoesIsReadBackAsAppDoes()
        {
            // GetTempFileName creates an empty file, and the finally block deletes it even when an
            // assertion fails.
            var path = Path.GetTempFileName();
            try
            {
                // MainViewModel.UpdateNotificationSettings
                File.WriteAllText(path, Serialization.SerializeJson(new UpdateInfo { IsAutoCheckEnabled = true }, null));

                // App.OnStartup
                var updatesModel = Serialization.DeserializeJson(File.ReadAllText(path), typeof(UpdateInfo)) as UpdateInfo;
                Assert.True(updatesModel.IsAutoCheckEnabled);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileThatIsNotJsonThrows()
        {
            // App catches it and hides the toggle.
            Assert.ThrowsAny<Exception>(() => Serialization.DeserializeJson("IsAutoCheckEnabled", typeof(UpdateInfo)));
        }
    }
}
