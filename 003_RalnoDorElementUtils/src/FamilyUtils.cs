namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Families loaded into documents.
    /// </summary>
    public static class FamilyUtils
    {
        /// <summary>
        /// How loading a family or a family type ended.
        /// </summary>
        public enum LoadFamilyResult
        {
            Unknown,
            Loaded,
            AlreadyExists,
            AlreadyExistsOrRevitFailed,
            FileNotFound,
            ErrorInvalidOperationException
        }
    }
}
