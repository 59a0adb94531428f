namespace RalnoDor.Revit.NetworkLicense
{
    /// <summary>
    /// Id of this add-in's component in its package definition.
    /// </summary>
    public static class CurrentComponentId
    {
        public const string Id = "5c0d7b8e-3f41-4a9c-b2e6-8d17f04a6c35";
    }
}
