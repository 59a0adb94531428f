namespace RalnoDor.GeometryAnalyzer.Enums
{ /// <summary>
  /// determintes in middle of proximty search, what way will be more promising
  /// </summary>
    public enum SearchDirection
    {
        Undifiend, Left, Right
    }

}
