// Stand-in for Prism's application base, its container (DryIoc's Container as Prism.DryIoc uses it) and registration API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]

namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }
        event EventHandler IsActiveChanged;
    }

    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;
        public IContainerProvider Container { get; }
        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase() : this(null) { }

        protected PrismApplicationBase(IPlatformInitializer initializer)
        {
            // Only the event aggregator, navigation service and page dialog service are registered
            // before RegisterTypes; Prism registers more required services and also sets up
            // modules and the ViewModelLocator.
            var container = CreateContainerExtension();
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            container.Register(typeof(IPageDialogService), typeof(PageDialogService));
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            ModalPopped += (s, e) => PageUtilities.OnDevicePopped(e.Modal, PageUtilities.Top());
            NavigationService = Container.Resolve<INavigationService>();
            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected abstract void OnInitialized();
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() { }
        protected PrismApplication(IPlatformInitializer initializer) : base(initializer) { }
        /// <summary>
        /// Prism.DryIoc wraps DryIoc's container in a separate extension class; here Container is
        /// itself the extension, a small reflection-based registry rather than DryIoc.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() => new global::DryIoc.Container();
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        /// <summary>
        /// Pages go only into a static name table, keyed by class name by default; Prism also
        /// registers each page type with the container.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page =>
            PageNavigationRegistry.Pages[name ?? typeof(TView).Name] = typeof(TView);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            registry.RegisterForNavigation<TView>(name);
            ViewModelLocator.Registered[typeof(TView)] = typeof(TViewModel);
        }
    }
}

namespace DryIoc
{
    public class Container : Prism.Ioc.IContainerExtension
    {
        readonly Dictionary<Type, Func<(Type Type, object Instance)[], object>> factories = new Dictionary<Type, Func<(Type, object)[], object>>();

        public IContainerRegistry Register(Type from, Type to)
        {
            factories[from] = o => Create(to, o);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            object instance = null;
            factories[from] = o => instance ?? (instance = Create(to, o));
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            factories[type] = o => instance;
            return this;
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            foreach (var p in parameters)
                if (p.Type == type) return p.Instance;
            return factories.TryGetValue(type, out var factory) ? factory(parameters) : Create(type, parameters);
        }

        bool CanResolve(Type t, (Type Type, object Instance)[] o) =>
            o.Any(p => p.Type == t) || factories.ContainsKey(t) || (t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(BindableObject).IsAssignableFrom(t) && t.GetConstructors().Length > 0);

        object Create(Type type, (Type Type, object Instance)[] o)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException($"Unable to resolve {type.FullName}: nothing is registered for it.");
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType, o)))
                ?? throw new InvalidOperationException($"Unable to resolve {type.FullName}: no constructor with resolvable arguments.");
            try
            {
                return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType, o)).ToArray());
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
