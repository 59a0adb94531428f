using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalnoDor.Revit.WPFStyles.Base
{
    /// <summary>
    /// A view model that tells its view of changed properties and asks it to close with a result.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Asks the view to close: true for OK, false for Cancel.
        /// </summary>
        public event Action<bool> Close;

        #endregion Events

        #region Methods

        public void CloseView(bool result)
        {
            Close?.Invoke(result);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and tells of the change; false where the value is the same.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion Methods
    }
}
