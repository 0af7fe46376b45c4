using Microsoft.Extensions.Logging;

namespace DataBrowser.Domain.Entities.Nodes {
  /// <summary>
  /// Values follow declaration order (no = 0, yes = 1, profiled = 2); reordering the members
  /// changes them.
  /// </summary>
  public enum NodeVisibilityEnum {
    no,
    yes,
    profiled
  }

  public enum NodeDataAccessEnum {
    all,
    registered,
    profiled
  }

  /// <summary>
  /// Node type.
  /// </summary>
  public enum NodeType {
    Public,
    Hidden,
    Profiled,
    RegisteredUsers,
    ProfiledData, // For data with profiles
    None
  }
}
