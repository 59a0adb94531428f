namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Whether a repository may write: Read never writes, ReadWrite does.
    /// </summary>
    public enum RepositoryMode
    {
        Read,
        ReadWrite
    }
}
