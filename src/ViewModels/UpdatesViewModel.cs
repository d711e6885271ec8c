/*
 * View model for the list of available updates and their installation. Adding an update selects
 * it, and selecting an update loads its description text once if it has none. InstallUpdates
 * closes the target process, opens a progress dialog on the UI scheduler, starts a five-minute
 * timeout and runs the selected loader. Whichever comes first, the loader's AllTasksCompleted
 * event or the timeout, closes the window and then either reports an error or starts the
 * downloaded executable and exits. The shared token source makes the later of the two do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Jalmenex.Updater;
using Updater.Classes;
using Updater.Properties;
using Application = System.Windows.Application;

namespace Updater.ViewModels
{
    [POCOViewModel]
    public class UpdatesViewModel : IHost
    {
        public Uri NavigateAddress { get; set; } = new Uri("http://www.vendor.example");
        private readonly int _processId;
        private UpdateViewModel _selectedUpdate;
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Captured in the constructor so the dialog task runs on the creating thread.
        /// </summary>
        private readonly TaskScheduler _taskScheduler;

        public UpdatesViewModel(string appName, int processId, object parentVm)
        {
            _processId = processId;
            ParentViewModel = parentVm;
            Updates = new ObservableCollection<UpdateViewModel>();
            Updates.CollectionChanged += UpdatesOnCollectionChanged;
            UpdatesTitle = $"{Resources.AvailableVersions} {appName}";
            // Construction must happen on a thread with a synchronization context, such as the UI
            // thread, because FromCurrentSynchronizationContext throws otherwise.
            _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        /// <summary>
        /// Dialog and notification services are resolved through the parent view model, while the
        /// window service is looked up on this instance.
        /// </summary>
        protected IDialogService DialogService
        {
            get { return ParentViewModel.GetService<IDialogService>(); }
        }

        protected ICurrentWindowService CurrentWindowService
        {
            get { return this.GetService<ICurrentWindowService>(); }
        }

        protected INotificationService NotificationService
        {
            get { return ParentViewModel.GetService<INotificationService>(); }
        }

        public ObservableCollection<UpdateViewModel> Updates { get; set; }
        public string UpdatesTitle { get; set; }

        public UpdateViewModel SelectedUpdate
        {
            get { return _selectedUpdate; }
            set
            {
                _selectedUpdate = value;
                this.RaisePropertyChanged(vm => vm.SelectedUpdate);
                if (_selectedUpdate == null)
                    return;
                // The local copy ties the callback to this update even if the selection changes
                // before the file arrives. A description that is already present is not fetched
                // again.
                var update = _selectedUpdate;
                if (update.Description == null)
                    LoaderOfUpdates.LoadFileAsync(update.UpdatePath, Config.DescriptionFileName, stream => DescriptionFileLoadResult(update, stream),
                        DescriptionFileLoadError);
            }
        }

        private void DescriptionFileLoadError(Exception exception)
        {

        }

        /// <summary>
        /// Reads the whole stream as text and disposes of it together with the reader.
        /// </summary>
        private void DescriptionFileLoadResult(UpdateViewModel update, Stream stream)
        {
            using (var sr = new StreamReader(stream))
            {
                update.Description = sr.ReadToEnd();
            }
        }

        private void UpdatesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first added item is selected, and removals leave the selection unchanged.
            if (e.NewItems?.Count > 0)
                SelectedUpdate = e.NewItems[0] as UpdateViewModel;
        }

        public void InstallUpdates()
        {

            try
            {
                // Asks the target program to close its main window and kills it if it has not
                // exited within five seconds. Errors, such as an id with no running process, are
                // written to the console and installation continues.
                using (var prc = Process.GetProcessById(_processId))
                {
                    prc.CloseMainWindow();
                    if (!prc.WaitForExit(5000))
                        prc.Kill();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // A new token source is created for each install; cancelling it marks completion and
            // stops the timeout branch.
            _tokenSource = new CancellationTokenSource();
            _selectedUpdate.Updater.AllTasksCompleted += UpdaterOnAllTasksCompleted;
            // The dialog is shown from the UI scheduler captured at construction, with this view
            // model as its content.
            new Task(() => DialogService.ShowDialog((IEnumerable<UICommand>)null, null, this), _tokenSource.Token,
                TaskCreationOptions.None).Start(_taskScheduler);
            // The timeout watcher runs on the default scheduler, apart from the UI thread.
            new Task(TimeoutHandling, _tokenSource.Token).Start();
            _selectedUpdate.Updater.Run(AppDomain.CurrentDomain.BaseDirectory, this);
        }

        private void TimeoutHandling()
        {
            // Waits up to five minutes for the completion handler to cancel the token.
            SpinWait.SpinUntil(() => _tokenSource.IsCancellationRequested, TimeSpan.FromMinutes(5));
            if (_tokenSource.Token.IsCancellationRequested)
                return;
            // Unsubscribes so that a later completion event is not handled.
            _selectedUpdate.Updater.AllTasksCompleted -= UpdaterOnAllTasksCompleted;
            // Closing the window and showing the notification must happen on the UI thread, so
            // they go through Dispatcher.Invoke; the message is the first executable parameter's
            // Error.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                CurrentWindowService.Close();
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.DownloadErrorTitle,
                    _selectedUpdate.Updater.GetExecutableParameters().First().Error, false)).ShowAsync();
            }));
        }

        private void UpdaterOnAllTasksCompleted(object sender, ListEventArgs<Parameter> listEventArgs)
        {
            // Once cancelled, a repeated event does nothing.
            if (_tokenSource.IsCancellationRequested)
                return;
            _selectedUpdate.Updater.AllTasksCompleted -= UpdaterOnAllTasksCompleted;
            _tokenSource.Cancel();
            CurrentWindowService.Close();
            var fileName = _selectedUpdate.Updater.GetExecutableParameters().First().Name;
            // A non-blank error on the first executable parameter stops the install and is shown
            // to the user. Otherwise that file is started with its arguments, where null means
            // none, and the updater exits.
            if (!string.IsNullOrWhiteSpace(_selectedUpdate.Updater.GetExecutableParameters().First().Error))
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.DownloadErrorTitle,
                    _selectedUpdate.Updater.GetExecutableParameters().First().Error, false)).ShowAsync();
                return;
            }
            Process.Start(fileName, _selectedUpdate.Updater.GetExecutableParameters().First().CommandArguments ?? "");
            Application.Current.Shutdown();
        }

        public bool CanInstallUpdates()
        {
            return SelectedUpdate != null;
        }

        public void Navigate()
        {
            // Opens the address through the shell, which hands it to the default handler for the
            // URI.
            Process.Start(new ProcessStartInfo(NavigateAddress.AbsoluteUri));
        }

        public void SetText(string text)
        {
            
        }

        /// <summary>
        /// Set in the constructor and used to resolve the dialog and notification services.
        /// </summary>
        public object ParentViewModel { get; set; }
    }
}
