using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Common.Model;
using RalnoDor.Revit.WPFStyles.Base;

namespace RalnoDor.CommonControls.UI.GetValueViews
{
    /// <summary>
    /// Picking one item of a list: the list shows the items whose text holds the filter text; OK needs a chosen item.
    /// </summary>
    public class SelectItemViewModel<T> : ViewModelBase
    {
        #region Fields

        private readonly List<DisplayModel<T>> _allItems;
        private string _filterText = string.Empty;
        private DisplayModel<T> _selectedItem;

        #endregion Fields

        #region Constructors

        public SelectItemViewModel(List<DisplayModel<T>> items)
        {
            _allItems = items ?? new List<DisplayModel<T>>();
            OkCommand = new RelayCommand(x => CloseView(true), x => SelectedItem != null);
            CancelCommand = new RelayCommand(x => CloseView(false));
        }

        #endregion Constructors

        #region Properties

        public RelayCommand OkCommand { get; }

        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// The items shown: those whose text holds the filter text, in any case.
        /// </summary>
        public List<DisplayModel<T>> Items => _allItems.Where(x => (x.DisplayName ?? string.Empty).IndexOf(_filterText, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();

        public string FilterText
        {
            get => _filterText;
            set
            {
                if (SetProperty(ref _filterText, value ?? string.Empty))
                    OnPropertyChanged(nameof(Items));
            }
        }

        public DisplayModel<T> SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value))
                    OkCommand.OnCanExecuteChanged();
            }
        }

        #endregion Properties
    }
}
