/*
 * Tab header color states numbered 1 to 5, so the default value 0 names none of them.
 */
namespace RalnoDor.CommonControls.UI.TreeConfiguration.Classes
{
    public enum CustomTabControlHeaderColor
    {
        Standart = 0x1,
        Empty = 0x2,
        Ready = 0x3,
        Set = 0x4,
        NewItem = 0x5
    }
}
