/*
 * Offers a list of display items and returns a chosen value of type T.
 */
using System.Collections.Generic;
using RalnoDor.Common.Model;

namespace RalnoDor.CommonControls.UI.GetValueViews
{
    public interface ISimpleListSelectionProvider<T>
    {
        List<DisplayModel<T>> AvailableItems { get; set; }
        T Provide();
    }

}
