/*
 * Top-level view model that loads update information from several sources and chooses which
 * content view to show. GetUpdates starts one asynchronous config-file read per path. When all of
 * them finish, UpdatesInfoLoaded sets ContentViewModel to an error view, the list of updates or
 * the up-to-date view. The updates list view model is built once in the constructor and gets this
 * instance as its parent, which supplies its dialog and notification services. Setting the
 * notification flag writes it as JSON to the path given on the command line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Jalmenex.Updater;
using Updater.Classes;
using Updater.Properties;
using UpdaterClass = Jalmenex.Updater.LoaderOfUpdates;

namespace Updater.ViewModels
{
    [POCOViewModel(ImplementINotifyPropertyChanging = true)]
    public class MainViewModel : ISupportServices
    {
        private readonly CommandLineOptions _options;
        private IServiceContainer _serviceContainer;
        /// <summary>
        /// Shows the loading view until UpdatesInfoLoaded replaces it.
        /// </summary>
        public virtual object ContentViewModel { get; set; } =  ViewModelSource.Create<LoadingUpdatesInfoViewModel>();
        private readonly UpdatesViewModel _updatesViewModel;
        private bool _updateNotificationSettings;
        private readonly string _appName;


        public MainViewModel()
        {
            
        }

        public MainViewModel(CommandLineOptions options)
        {
            _options = options;
            _appName = _options.ApplicationName;
            _updatesViewModel = ViewModelSource.Create(()=> new UpdatesViewModel(_appName, _options.ProcessId, this));
        }

        public Uri NavigateAddress
        {
            get { return _updatesViewModel.NavigateAddress; }
            set { _updatesViewModel.NavigateAddress = value; }
        } 

        public void GetUpdates(IEnumerable<string> paths)
        {
            var tasks = new List<Task<UpdaterClass>>();
            foreach (var path in paths)
            {
                var updater = new UpdaterClass(path, "Update");
                // Each chain reads config.cfg, analyzes it only if the read succeeded, and then
                // returns the updater in every case. A failed read or a failed analysis therefore
                // still ends in a completed task carrying its updater.
                var task = Task.Factory.FromAsync(updater.BeginOpenFile, updater.EndOpenFile, "config.cfg", null)
                    .ContinueWith(t => updater.AnalyzeConfigFile(t.Result),TaskContinuationOptions.OnlyOnRanToCompletion)
                    .ContinueWith(t => updater);
                tasks.Add(task);
            }
            // UpdatesInfoLoaded runs once, after every chain has finished.
            Task.Factory.ContinueWhenAll(tasks.ToArray(), UpdatesInfoLoaded);
        }

        public void UpdatesInfoLoaded(Task<UpdaterClass>[] tasks)
        {
            // If no updater produced any executable parameters, for example because every config
            // read failed, this shows the error view, which can retry the same updaters.
            if (!tasks.Select(task => task.Result).Select(updater => updater.GetExecutableParameters()).Where(par => par.Any()).ToArray().Any())
            {
                ContentViewModel = ViewModelSource.Create(() => new UpdateInfoDownloadErrorViewModel(tasks.Select(task => task.Result), this));
                return;
            }
            foreach (var updater in tasks.Select(task => task.Result))
            {
                // Only updaters that report updates relative to this program's folder become
                // entries, and each entry's version comes from its first executable parameter.
                if (updater.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory))
                {
                    var setupParameter = updater.GetExecutableParameters();
                    var updateViewModel =
                        ViewModelSource.Create(
                            () =>
                                new UpdateViewModel(new Version(setupParameter.First().Version), updater));
                    _updatesViewModel.Updates.Add(updateViewModel);
                }
            }
            if (_updatesViewModel.Updates.Any())
            {
                ContentViewModel = _updatesViewModel;
                return;
            }
            // Reached when config data loaded but no updater found anything newer.
            ContentViewModel = new UpToDateViewModel();
        }

        public bool UpdateNotificationSettings
        {
            get { return _updateNotificationSettings; }
            // The value is always stored, but it is persisted only when a check path was given on
            // the command line; each change overwrites that file.
            set
            {
                _updateNotificationSettings = value;
                if (_options.AutoUpdateCheckPath == null)
                    return;

                var updateInfo = new UpdateInfo { IsAutoCheckEnabled = _updateNotificationSettings };
                var content = Serialization.SerializeJson(updateInfo, null);
                File.WriteAllText(_options.AutoUpdateCheckPath, content);

            }
        }

        public virtual Visibility IsUpdateNotificationSettingsVisible { get; set; }

        public IServiceContainer ServiceContainer
        {
            // Created on first access and reused afterwards.
            get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this)); }
        }

        protected IDialogService DialogService
        {
            get { return ServiceContainer.GetService<IDialogService>(ServiceSearchMode.PreferLocal); }
        }
        protected INotificationService NotificationService
        {
            get { return ServiceContainer.GetService<INotificationService>(ServiceSearchMode.PreferLocal); }
        }

       

    }
}
