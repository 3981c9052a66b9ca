/*
 * ICommand built from caller-supplied delegates for executing and for checking whether the command
 * can execute. Handlers added to CanExecuteChanged are attached to two sources at once. One is
 * CommandManager.RequerySuggested, WPF's general requery signal. The other is a private event,
 * fired when a watched object raises PropertyChanged for one of the named properties.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.ComponentModel;

namespace CDACommon.ViewModel
{
    public class CommandRelay : ICommand
    {
        readonly Action<object> _executeMethod;
        readonly Func<object, bool> _canExecuteMethod;
        readonly IEnumerable<string> _watchedProperties;

        public CommandRelay(Action<object> executeMethod, Func<object, bool> canExecuteMethod, INotifyPropertyChanged watchedObject = null, params string[] watchedProperties)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
            _watchedProperties = watchedProperties;

            // The watched object is subscribed only when it is given together with at least one
            // property name. The subscription is never removed, so the watched object keeps a
            // reference to this command.
            if (watchedObject != null && watchedProperties.Length > 0)
            {
                watchedObject.PropertyChanged += _watchedObject_PropertyChanged;
            }
        }

        private void _watchedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var prop in _watchedProperties)
            {
                // Names are compared exactly. The event fires once per matching change even if a
                // name is listed twice.
                if (prop == e.PropertyName)
                {
                    _canExecuteChanged?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A null can-execute delegate makes the command always executable.
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        private event EventHandler _canExecuteChanged;
        public event EventHandler CanExecuteChanged
        {
            // Adding and removing both touch the two events, so removing a handler detaches it
            // from both.
            add
            {
                CommandManager.RequerySuggested += value;
                _canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                _canExecuteChanged -= value;
            }
        }

        public void Execute(object parameter)
        {
            // Runs the action without consulting CanExecute.
            _executeMethod(parameter);
        }
    }
}
