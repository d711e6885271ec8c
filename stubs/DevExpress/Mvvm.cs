// Stand-in for DevExpress.Mvvm 16.1, which no registry serves: the members that Updater calls.
// The real ViewModelSource generates a bindable subclass of a POCO view model (change
// notification, and an XxxCommand for each public method); this one returns the view model
// itself, so nothing is generated and RaisePropertyChanged does nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DevExpress.Mvvm
{
    public enum ServiceSearchMode
    {
        PreferLocal
    }

    public interface IServiceContainer
    {
        void RegisterService(object service);
        T GetService<T>(ServiceSearchMode searchMode) where T : class;
    }

    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    /// <summary>
    /// Holds the services that the views attached to its owner register.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        private readonly List<object> _services = new List<object>();

        public ServiceContainer(object owner)
        {
        }

        public void RegisterService(object service)
        {
            _services.Remove(service);
            _services.Add(service);
        }

        /// <summary>
        /// The service of that type registered last.
        /// </summary>
        public T GetService<T>(ServiceSearchMode searchMode) where T : class
        {
            return _services.OfType<T>().LastOrDefault();
        }
    }

    public class UICommand
    {
    }

    public interface IDialogService
    {
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel);
    }

    public interface INotification
    {
        Task ShowAsync();
    }

    public interface INotificationService
    {
        INotification CreateCustomNotification(object viewModel);
    }

    public interface ICurrentWindowService
    {
        void Close();
    }
}

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class POCOViewModelAttribute : Attribute
    {
        public bool ImplementINotifyPropertyChanging { get; set; }
    }
}

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        public static T Create<T>() where T : class, new()
        {
            return new T();
        }

        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class
        {
            return constructorExpression.Compile()();
        }
    }

    public static class POCOViewModelExtensions
    {
        // A POCO view model that isn't ISupportServices carries its own container.
        private static readonly ConditionalWeakTable<object, IServiceContainer> Containers =
            new ConditionalWeakTable<object, IServiceContainer>();

        public static T GetService<T>(this object viewModel) where T : class
        {
            return GetServiceContainer(viewModel).GetService<T>(ServiceSearchMode.PreferLocal);
        }

        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> propertyExpression)
        {
        }

        internal static IServiceContainer GetServiceContainer(object viewModel)
        {
            return (viewModel as ISupportServices)?.ServiceContainer ?? Containers.GetValue(viewModel, o => new ServiceContainer(o));
        }
    }
}
