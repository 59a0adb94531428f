/*
 * Builds a SelectItemWithListView around a SelectItemViewModel<T> and wires the view model's Close
 * event to the window's CloseView, and Show then runs the window modally. Show returns the view
 * model's SelectedItem.Value only when the dialog result is true, and a false or null result
 * yields default(T).
 */
using RalnoDor.Common.Model;

namespace RalnoDor.CommonControls.UI.GetValueViews
{
    public class SelectItemWithListViewShower<T>
    {
        SelectItemWithListView _window;
        public SelectItemWithListView Window
        {
            get
            {
                return _window;
            }

            set
            {
                _window = value;
            }
        }

        public SelectItemWithListViewShower(SelectItemViewModel<T> viewModel, string title, bool setLocationByMouse)
        {
            _window = new SelectItemWithListView(setLocationByMouse);
            _window.Title = title;
            _window.DataContext = viewModel;

            viewModel.Close += _window.CloseView;
        }

        public T Show()
        {
            if (_window.ShowDialog().GetValueOrDefault())
            {
                if (_window?.DataContext is SelectItemViewModel<T> selectedViewModel)
                {
                    return selectedViewModel.SelectedItem.Value;
                }
            }
            return default(T);
        }
    }
}
