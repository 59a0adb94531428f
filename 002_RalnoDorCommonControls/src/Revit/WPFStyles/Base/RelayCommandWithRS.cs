using System;
using System.Windows.Input;

namespace RalnoDor.Revit.WPFStyles.Base
{
    /// <summary>
    /// A RelayCommand whose check WPF asks again whenever it suggests a requery (CommandManager.RequerySuggested), such
    /// as after input.
    /// </summary>
    public class RelayCommandWithRS : RelayCommand, ICommand
    {
        #region Constructors

        public RelayCommandWithRS(Action<object> execute, Func<object, bool> canExecute = null) : base(execute, canExecute)
        {
        }

        #endregion Constructors

        #region Events

        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion Events
    }
}
