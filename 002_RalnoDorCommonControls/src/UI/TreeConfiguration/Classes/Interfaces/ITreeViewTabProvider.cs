/*
 * Describes a tree-view tab that raises property change notifications. It carries a tag, a display
 * name, visibility, inner and outer image strings, arbitrary data and a notification-circle flag.
 */
using System.ComponentModel;

namespace RalnoDor.CommonControls.UI.TreeConfiguration.Classes.Interfaces
{
    public interface ITreeViewTabProvider : INotifyPropertyChanged
    {
        string TAG { get; set; }
        string DisplayName { get; set; }
        bool IsVisible { get; set; }
        string TabInnerImage { get; set; }
        string TabOutterImage { get; set; }
        object Data { get; set; }
        bool ShowNotificationCircle { get; set; }
    }
}
