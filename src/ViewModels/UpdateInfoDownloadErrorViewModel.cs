/*
 * View model for the screen shown when no update information could be loaded. Retry repeats the
 * parent's loading chain on the same updaters and hands the results back to the parent's
 * UpdatesInfoLoaded. Cancel shuts the application down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Jalmenex.Updater;
using DevExpress.Mvvm.DataAnnotations;

namespace Updater.ViewModels
{
    [POCOViewModel]
    public class UpdateInfoDownloadErrorViewModel
    {
        private readonly MainViewModel _parentVm;
        private readonly IEnumerable<LoaderOfUpdates> _updaters;

        public UpdateInfoDownloadErrorViewModel(IEnumerable<LoaderOfUpdates> updaters, MainViewModel parentVm)
        {
            _updaters = updaters;
            _parentVm = parentVm;
        }

        public void Retry()
        {
            var tasks = new List<Task<LoaderOfUpdates>>();
            foreach (var updater in _updaters)
            {
                // This is the same read, analyze and return chain that MainViewModel uses, so a
                // failed read still yields the updater and the parent may show this view again.
                var task = Task.Factory.FromAsync(updater.BeginOpenFile, updater.EndOpenFile, "config.cfg", null)
                    .ContinueWith(t => updater.AnalyzeConfigFile(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion)
                    .ContinueWith(t => updater);
                tasks.Add(task);
            }
            Task.Factory.ContinueWhenAll(tasks.ToArray(), _parentVm.UpdatesInfoLoaded);
        }

        public void Cancel()
        {
            Application.Current.Shutdown();
        }
    }
}
