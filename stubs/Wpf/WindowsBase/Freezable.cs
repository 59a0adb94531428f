// Run-time stand-in of WPF's WindowsBase (System.Windows) for Mono: an object that can be made read-only.
namespace System.Windows
{
    public abstract class Freezable
    {
        public bool IsFrozen { get; private set; }

        public void Freeze()
        {
            IsFrozen = true;
        }
    }
}
