/*
 * Builds a temporary update folder holding Description.txt and checks that an update added to
 * UpdatesViewModel becomes selected, enables installing and receives its description from that
 * folder.
 */
using System;
using System.IO;
using System.Threading;
using Jalmenex.Updater;
using Updater.ViewModels;
using Xunit;

namespace Updater.Tests
{
    public class UpdatesViewModelTests
    {
        [Fact]
        public void UpdateAddedIsSelectedAndGetsItsDescription()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "2.6");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Description.txt"), "Fixed the download.");
            // A plain SynchronizationContext posts to the thread pool, so work posted back from
            // background loading runs without a UI thread.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

            var updates = new UpdatesViewModel("App", 0, null);
            Assert.Equal("Доступные версии App", updates.UpdatesTitle);
            Assert.False(updates.CanInstallUpdates());

            // new Uri(folder).AbsoluteUri gives a file URL, and the trailing slash lets a file
            // name be appended to it.
            var update = new UpdateViewModel(new Version(2, 6), new LoaderOfUpdates(new Uri(folder).AbsoluteUri + "/", "Update"));
            updates.Updates.Add(update);

            Assert.Same(update, updates.SelectedUpdate);
            Assert.True(updates.CanInstallUpdates());
            // The description still loading belongs to the update it was asked for.
            updates.SelectedUpdate = null;
            Assert.True(SpinWait.SpinUntil(() => update.Description != null, TimeSpan.FromSeconds(10)));
            Assert.Equal("Fixed the download.", update.Description);
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }
}
