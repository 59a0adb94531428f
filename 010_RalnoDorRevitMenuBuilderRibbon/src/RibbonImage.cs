/*
 * Carries the converted large and small WPF images that MenuBuilder.GetRibbonImages fills and the
 * button builders apply; the Bitmap properties stay unset there.
 */
using System.Windows.Media.Imaging;
using System.Drawing;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    public class RibbonImage
    {
        public Bitmap LargeBitmap { get; set; }

        public Bitmap SmallBitmap { get; set; }

        public BitmapImage LargeImageOutput { get; set; } 

        public BitmapImage SmallImageOutput { get; set; }
    }
}
