// Stand-in for DevExpress.Xpf 16.1, which no registry serves: the window, the theme helper and
// the services that Updater's views declare, done with plain WPF. Each service, once attached
// to an element, registers itself in the service container of that element's DataContext.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public static class ApplicationThemeHelper
    {
        /// <summary>
        /// There is no theme engine here: does nothing.
        /// </summary>
        public static void UpdateApplicationThemeName()
        {
        }
    }

    /// <summary>
    /// Shows a modal window holding ViewTemplate's content, the view model its DataContext.
    /// </summary>
    public class DialogService : ServiceBase, IDialogService
    {
        public DataTemplate ViewTemplate { get; set; }

        public UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel)
        {
            CreateWindow(ViewTemplate, viewModel, title).ShowDialog();
            return null;
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    public abstract class ServiceBase
    {
        protected FrameworkElement AssociatedObject { get; private set; }

        internal void Attach(FrameworkElement element)
        {
            AssociatedObject = element;
            Register(element.DataContext);
            element.DataContextChanged += (sender, e) => Register(e.NewValue);
        }

        protected Window CreateWindow(DataTemplate template, object viewModel, string title)
        {
            return new Window
            {
                Title = title,
                Content = viewModel,
                ContentTemplate = template,
                Owner = Window.GetWindow(AssociatedObject),
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
        }

        private void Register(object viewModel)
        {
            if (viewModel != null)
                POCOViewModelExtensions.GetServiceContainer(viewModel).RegisterService(this);
        }
    }

    /// <summary>
    /// Shows CustomNotificationTemplate's content for the notification's view model in a window.
    /// </summary>
    public class NotificationService : ServiceBase, INotificationService
    {
        public DataTemplate CustomNotificationTemplate { get; set; }

        public INotification CreateCustomNotification(object viewModel)
        {
            return new Notification(CreateWindow(CustomNotificationTemplate, viewModel, null));
        }

        private class Notification : INotification
        {
            private readonly Window _window;

            public Notification(Window window)
            {
                _window = window;
            }

            public Task ShowAsync()
            {
                _window.Show();
                return Task.FromResult(0);
            }
        }
    }

    /// <summary>
    /// Closes the window that holds its element.
    /// </summary>
    public class CurrentWindowService : ServiceBase, ICurrentWindowService
    {
        public void Close()
        {
            Window.GetWindow(AssociatedObject)?.Close();
        }
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    public static class Interaction
    {
        // Registered under another name, so that XAML fills the collection through GetBehaviors.
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
                element.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection((FrameworkElement)element));
            return behaviors;
        }
    }

    /// <summary>
    /// Attaches each service added to it to its element.
    /// </summary>
    public class BehaviorCollection : Collection<ServiceBase>
    {
        private readonly FrameworkElement _element;

        public BehaviorCollection(FrameworkElement element)
        {
            _element = element;
        }

        protected override void InsertItem(int index, ServiceBase item)
        {
            base.InsertItem(index, item);
            item.Attach(_element);
        }
    }
}
