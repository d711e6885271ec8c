/*
 * Two small view models: a notification whose header, message and positive flag (default true) are
 * set only in its constructor, and an empty class marked for DevExpress POCO proxy generation.
 */
using DevExpress.Mvvm.DataAnnotations;

namespace Updater.ViewModels
{
    public class NotificationViewModel
    {
        public string Message { get; private set; }
        public string Header { get; private set; }
        public bool IsPositive { get; }

        public NotificationViewModel(string header, string message, bool isPositive = true)
        {
            Message = message;
            Header = header;
            IsPositive = isPositive;
        }
    }

    [POCOViewModel]
    public class LoadingUpdatesInfoViewModel
    {
        public LoadingUpdatesInfoViewModel()
        {
        }
    }
 }
