/*
 * Starts the updater: it parses the command-line arguments, creates the main view model from the
 * parsed options, gives it the list of update folders to check, and optionally sets a page to
 * navigate to and the auto-check setting read from a JSON file. It then shows the main window
 * bound to that view model. Argument errors end the process with exit code -1 before any window
 * exists. Unhandled UI-thread exceptions are shown in a message box, followed by the same
 * shutdown.
 */
using CommandLine;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Updater.Classes;
using Updater.ViewModels;

namespace Updater
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            System.Reflection.Assembly.LoadFrom("DevExpress.Xpf.Themes.Office2016White.v16.1.dll");// - не удалять
            base.OnStartup(e);
            this.DispatcherUnhandledException += OnDispatcherUnhandledException;
            // With EnableDashDash, a "--" argument ends option parsing, so later tokens are read
            // as values even if they start with dashes.
            var parser = new Parser(with => with.EnableDashDash = true);

            var res = parser.ParseArguments<CommandLineOptions>(e.Args);

            if (res.Errors.Any())
            {
                Application.Current.Shutdown(-1);
                return;
            }

            
            
            var options = res.Value;
            // The DevExpress POCO factory builds a runtime proxy of the view model, which adds
            // change notification to its properties.
            var vm = DevExpress.Mvvm.POCO.ViewModelSource.Create(() => new MainViewModel(options));

            List<string> urls;


            // The order sets the search order: the exact major.minor folder comes first (version
            // 2.5 gives ".../2.5/"), then the release folder, then the test folder, which is added
            // only with IsTest.
            urls = new List<string>
                {
                    $"{options.Address}/{options.Path}/{options.Version.Major}.{options.Version.Minor}/", //требуемая версия программы
                    $"{options.Address}/{options.Path}/{Config.NewReleasePath}/", //последняя официально опубликованная версия
                };
            if (options.IsTest)
            {
                urls.Add($"{options.Address}/{options.Path}/{Config.TestReleasePath}/"); //последняя тестовая версия
            }

            vm.GetUpdates(urls);
            

            // UpdateHistory is used only when it parses as an absolute URI; otherwise
            // NavigateAddress keeps its default.
            if (options.UpdateHistory != null && Uri.TryCreate(options.UpdateHistory, UriKind.Absolute, out var url))
            {
                vm.NavigateAddress = url;
            }

            if (options.AutoUpdateCheckPath != null)
            {
                // The settings panel stays visible only if the file reads and deserializes as
                // UpdateInfo. A missing file, bad JSON or a result that is not UpdateInfo (null
                // from the cast) throws, and the panel is hidden.
                try
                {
                    var toDeserialize = File.ReadAllText(options.AutoUpdateCheckPath);
                    var updatesModel = Serialization.DeserializeJson(toDeserialize, typeof(UpdateInfo)) as UpdateInfo;
                    vm.UpdateNotificationSettings = updatesModel.IsAutoCheckEnabled;
                }
                catch (Exception)
                {
                    vm.IsUpdateNotificationSettingsVisible = Visibility.Collapsed;
                }
            }
            else
            {
                vm.IsUpdateNotificationSettingsVisible = Visibility.Collapsed;
            }

            MainWindow = new MainWindow(vm);
            // Exceptions thrown while showing the window are reported in a message box here, so
            // the app does not shut down.
            try
            {
                MainWindow.Show();
            }
            catch (Exception exc)
            {
                MessageBox.Show($"{exc.Message} {exc.StackTrace} {exc.InnerException?.Message}");
            }
            
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs ex)
        {
            MessageBox.Show($"{ex.Exception.Message} {ex.Exception.StackTrace} {ex.Exception.InnerException?.Message}");
            Application.Current.Shutdown(-1);

        }


        private void OnAppStartup_UpdateThemeName(object sender, StartupEventArgs e)
        {
            ApplicationThemeHelper.UpdateApplicationThemeName();
        }
    }
}
