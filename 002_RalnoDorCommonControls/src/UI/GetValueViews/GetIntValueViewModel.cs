/*
 * Holds an integer for a dialog and exposes OK and Cancel commands that ask the view to close with
 * a true or false result, and OK is enabled only while no UI validation errors are recorded.
 */
using RalnoDor.Revit.WPFStyles.Base;
using System.Linq;

namespace RalnoDor.CommonControls.UI.GetValueViews
{
    public class GetIntValueViewModel : ViewModelBaseWithUIValidation
    {
        public RelayCommand OkCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value); }
        }

        #region Fields
        int _number = 2;
        #endregion

        #region Constructors
        public GetIntValueViewModel(int initialValue)
        {
            _number = initialValue;
            InitializeCommands();
            // Any property change, not just Number, re-queries whether OK can run, so the button
            // follows the validation error set as the user edits.
            this.PropertyChanged += (s, e) =>
            {
                this.OkCommand.OnCanExecuteChanged();
            };
        }
        #endregion

        #region Private Methods
        void InitializeCommands()
        {
            OkCommand = new RelayCommand(ExecuteOkCommand, CanExecuteOkCommand);
            CancelCommand = new RelayCommand(ExecuteCancelCommand);
        }

        bool CanExecuteOkCommand(object obj)
        {
            // An empty error collection enables OK, and a single recorded error disables it.
            return !_uiErrors.Any();
        }

        void ExecuteOkCommand(object obj)
        {
            CloseView(true);
        }

        void ExecuteCancelCommand(object obj)
        {
            CloseView(false);
        }
        #endregion
    }
}
