// Stand-in for Prism.Core/Prism.Forms MVVM parts: BindableBase, DelegateCommand, the event aggregator and ViewModelLocator.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Prism.Navigation;
using NavXaml = Prism.Navigation.Xaml.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireChanged);

        internal static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        static void OnAutowireChanged(BindableObject view, object oldValue, object newValue)
        {
            var container = PrismApplicationBase.Current?.Container;
            if ((bool?)newValue != true || container == null) return;
            var viewType = view.GetType();
            if (!Registered.TryGetValue(viewType, out var vmType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                vmType = viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            }
            if (vmType == null) return;
            view.BindingContext = view is Page page
                ? container.Resolve(vmType, (typeof(INavigationService), NavXaml.GetNavigationService(page)), (typeof(IPageDialogService), new PageDialogService(page)))
                : container.Resolve(vmType);
        }
    }
}

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// This raises the event on the calling thread, whereas Prism posts it to the
        /// synchronization context captured when the command was made. ObservesProperty and
        /// ObservesCanExecute are also absent here.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            canExecute = canExecuteMethod;
        }

        public override bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;
        public override void Execute(object parameter) => execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;

        /// <summary>
        /// Any T is accepted here, whereas Prism's constructor throws for a value type that is not
        /// nullable; with such a T, Execute throws on the cast when the parameter is null.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            canExecute = canExecuteMethod;
        }

        public override bool CanExecute(object parameter) => canExecute?.Invoke((T)parameter) ?? true;
        public override void Execute(object parameter) => execute((T)parameter);
    }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public abstract class EventBase { }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var e))
                    events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        /// <summary>
        /// Subscribers are held by strong references and called synchronously on the publishing
        /// thread, in subscription order. Prism's Subscribe instead returns a token, keeps weak
        /// references by default and supports thread options and filters.
        /// </summary>
        public void Subscribe(Action<TPayload> action) { lock (subscribers) subscribers.Add(action); }

        public void Unsubscribe(Action<TPayload> action) { lock (subscribers) subscribers.Remove(action); }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (subscribers) current = subscribers.ToArray();
            foreach (var action in current) action(payload);
        }
    }
}
