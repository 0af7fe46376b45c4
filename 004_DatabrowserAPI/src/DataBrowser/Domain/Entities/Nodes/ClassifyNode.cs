/*
 * Maps a node's visibility and data-access settings to a NodeType. Access "all" gives Public or
 * Hidden, access "profiled" gives Profiled or ProfiledData, and access "registered" with
 * visibility "yes" gives RegisteredUsers.
 */
namespace DataBrowser.Domain.Entities.Nodes;

public static class ClassifyNode
{
    public static NodeType GetNodeType(NodeVisibilityEnum nodeVisibility, NodeDataAccessEnum nodeDataAccess)
    {
        if (nodeDataAccess == NodeDataAccessEnum.all)
        {
            if (nodeVisibility == NodeVisibilityEnum.yes)
                return NodeType.Public;
            if (nodeVisibility == NodeVisibilityEnum.no)
                return NodeType.Hidden;
        }

        if (nodeDataAccess == NodeDataAccessEnum.profiled)
        {
            if (nodeVisibility == NodeVisibilityEnum.profiled)
                return NodeType.Profiled;
            if (nodeVisibility == NodeVisibilityEnum.no)
                return NodeType.ProfiledData;
        }

        if (nodeDataAccess == NodeDataAccessEnum.registered && nodeVisibility == NodeVisibilityEnum.yes)
            return NodeType.RegisteredUsers;

        // Any other pairing falls through to None; for example, access "all" with profiled
        // visibility matches neither branch.
        return NodeType.None;
    }
}
