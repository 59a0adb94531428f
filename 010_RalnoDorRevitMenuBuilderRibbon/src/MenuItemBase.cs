/*
 * Supplies the Name and Title that all item classes inherit; Name serves as the lookup key.
 */
namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    public class MenuItemBase
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public MenuItemBase()
        {
            
        }
    }
}
