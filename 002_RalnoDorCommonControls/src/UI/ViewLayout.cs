/*
 * Layouts for item views, with the explicit values 0 to 2.
 */
namespace RalnoDor.CommonControls.UI
{
    public enum ViewLayout
    {
        Details = 0,
        Thumbnails = 1,
        MediumThumbnails = 2,
    }
}
