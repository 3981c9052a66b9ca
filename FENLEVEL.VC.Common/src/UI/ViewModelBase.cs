/*
 * Base for view models of windows: Owner is the window the view model serves (its commands close
 * it), and GetCommand hands out one command per name, built on first request and cached. A
 * command's CanExecuteChanged is raised whenever one of the properties named with it changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace FENLEVEL.VC.Common.UI
{
    public class ViewModelBase : ViewModelCore
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        /// <summary>
        /// Held as object so that a view model can be used where WPF is not loaded.
        /// </summary>
        private object _owner;

        public Window Owner
        {
            get => (Window)_owner;
            set => _owner = value;
        }

        protected ICommand GetCommand(string name, Action execute)
        {
            return GetCommand(name, execute, () => true);
        }

        protected ICommand GetCommand(string name, Action execute, Func<bool> canExecute)
        {
            return GetCommand(name, execute, canExecute, new string[0]);
        }

        protected ICommand GetCommand(string name, Action execute, Func<bool> canExecute, params string[] canExecuteDependsOn)
        {
            return _getCommand(name, x => execute(), canExecute, canExecuteDependsOn);
        }

        /// <summary>
        /// The command's parameter is handed to execute.
        /// </summary>
        protected ICommand GetCommand(string name, Action<object> execute, Func<bool> canExecute)
        {
            return _getCommand(name, execute, canExecute, new string[0]);
        }

        private ICommand _getCommand(string name, Action<object> execute, Func<bool> canExecute, string[] canExecuteDependsOn)
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(name, out var command))
                    _commands[name] = command = new DelegateCommand(this, execute, canExecute, canExecuteDependsOn);
                return command;
            }
        }

        private class DelegateCommand : ICommand
        {
            private readonly Action<object> _execute;
            private readonly Func<bool> _canExecute;
            private readonly string[] _dependsOn;

            public DelegateCommand(INotifyPropertyChanged owner, Action<object> execute, Func<bool> canExecute, string[] dependsOn)
            {
                _execute = execute;
                _canExecute = canExecute;
                _dependsOn = dependsOn;
                if (_dependsOn.Length > 0)
                    owner.PropertyChanged += _ownerPropertyChanged;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

            public void Execute(object parameter) => _execute(parameter);

            private void _ownerPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (_dependsOn.Contains(e.PropertyName))
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
