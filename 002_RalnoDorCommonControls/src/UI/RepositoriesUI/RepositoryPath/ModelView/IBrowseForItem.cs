/*
 * Returns a browsed path, given the previous path.
 */
namespace RalnoDor.CommonControls.UI.RepositoriesUI.RepositoryPath.ModelView
{
    public interface IBrowseForItem
    {
        string Browse(string previousPath);
    }
}
