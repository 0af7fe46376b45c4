namespace DatabrowserAPI.INF.Http {

  /// <summary>
  /// Authorization type.
  /// </summary>
  public enum AuthType {
    /// <summary>
    /// Values follow declaration order (Bearer = 0, Basic = 1, None = 2); reordering the members
    /// changes them.
    /// </summary>
    Bearer,
    Basic,
    None
  }
}
