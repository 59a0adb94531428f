// Run-time stand-in of WPF's PresentationCore (System.Windows.Media) for Mono: an image the ribbon shows, decoded from
// the stream it is given. Only the members the add-in calls.
using System.IO;

namespace System.Windows.Media
{
    public abstract class ImageSource : Freezable
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        Default = 0,
        OnDemand = 0,
        OnLoad = 1,
        None = 2
    }

    public class BitmapImage : ImageSource
    {
        public BitmapCacheOption CacheOption { get; set; }

        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
            if (IsFrozen)
                throw new InvalidOperationException("The image is frozen.");
        }

        /// <summary>
        /// Decodes the stream, so a stream that holds no image fails here.
        /// </summary>
        public void EndInit()
        {
            System.Drawing.Image.FromStream(StreamSource).Dispose();
        }
    }
}
