/*
 * A contract for a host that navigates between WPF pages, notifies or warns the user, and exits.
 */
using System.Windows.Controls;

namespace RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools.Forms.Common
{
    public interface IDisplayState
    {
        void Navigate(Page page);

        void NotifyUser(object message);

        bool Warn(object message);

        void Exit();
    }
}
