/*
 * Describes a view model that offers configurations of type T and tracks the current one. It
 * exposes OK and Close commands, a Close event carrying a boolean, and methods for loading and
 * closing the view.
 */
using RalnoDor.Revit.WPFStyles.Base;
using System.Collections.Generic;

namespace RalnoDor.CommonControls.UI.RepositoriesUI.RepositoryManager.ViewModels
{
    public interface IConfigurationSelectionViewModel<T>
    {
        List<T> AvailableConfigurations { get; set; }
        T CurrentConfig { get; set; }
        event System.Action<bool> Close;

        RelayCommandWithRS OkCommand { get; }
        RelayCommandWithRS CloseCommand { get; }

        void ViewLoaded();
        bool CanClose(object parameter);
        void CloseView(bool result);
    }
}
