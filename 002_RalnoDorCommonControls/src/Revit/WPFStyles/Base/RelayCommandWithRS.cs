using System;
using System.Windows.Input;

namespace RalnoDor.Revit.WPFStyles.Base
{
    /// <summary>
    /// A command whose check WPF asks again whenever it suggests a requery (CommandManager.RequerySuggested), such
    /// as after input.
    /// </summary>
    public class RelayCommandWithRS : ICommand
    {
        #region Fields

        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        #endregion Fields

        #region Constructors

        public RelayCommandWithRS(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        #endregion Constructors

        #region Events

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion Events

        #region Methods

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion Methods
    }
}
