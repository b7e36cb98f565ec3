/*
 * Base support for view models and their commands. OnPropertyChanged raises PropertyChanged either
 * by name or from a lambda that selects a property, and SelectionEvents resolves the shared
 * instance from the container each time it is read. Dispose follows the two-step pattern that
 * subclasses extend by overriding Dispose(bool). RelayCommand wraps an action and an optional
 * predicate as a WPF command, and its CanExecuteChanged subscribes to
 * CommandManager.RequerySuggested rather than being raised by the command.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using BuCoClient.EventHandlers;
using Unity;

namespace BuCoClient.ViewModels
{
    /// <summary>
    /// The base of the view models: property change notification, the application's selection events, and Dispose.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected SelectionEvents SelectionEvents
        {
            get { return App.Container.Resolve<SelectionEvents>(); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a subscriber removed after the null check from
            // turning the call into a null call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // For () => Host the body is a MemberExpression whose member name is "Host"; a body of
            // any other kind fails the cast.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class RelayCommand<T> : System.Windows.Input.ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run; otherwise the parameter is cast to T
            // before the predicate sees it.
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
