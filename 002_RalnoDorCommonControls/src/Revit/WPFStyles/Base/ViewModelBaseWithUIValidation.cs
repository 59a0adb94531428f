using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.Revit.WPFStyles.Base
{
    /// <summary>
    /// A view model that keeps the input errors its view finds (text that does not convert to the bound property,
    /// say): the view reports each error as it appears and goes.
    /// </summary>
    public class ViewModelBaseWithUIValidation : ViewModelBase
    {
        #region Fields

        protected readonly List<string> _uiErrors = new List<string>();

        #endregion Fields

        #region Properties

        public bool HasUIErrors => _uiErrors.Any();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Records or clears the input error of a bound property.
        /// </summary>
        public void SetUIValidationError(string propertyName, bool hasError)
        {
            _uiErrors.Remove(propertyName);
            if (hasError)
                _uiErrors.Add(propertyName);
            OnPropertyChanged(nameof(HasUIErrors));
        }

        #endregion Methods
    }
}
