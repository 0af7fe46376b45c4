/*
 * Checks two domain rules. The first is which NodeType each pairing of visibility and data access
 * gives; unlisted pairings, such as no visibility with registered access, give None. The second is
 * that an SDMX key built from agency, id and version splits back into those three parts in order.
 */
using Databrowser.API.INF.Domain.Utils;
using DataBrowser.Domain.Entities.Nodes;

namespace Tests.Common;

public class DomainRulesTests
{
    [Theory]
    [InlineData(NodeVisibilityEnum.yes, NodeDataAccessEnum.all, NodeType.Public)]
    [InlineData(NodeVisibilityEnum.no, NodeDataAccessEnum.all, NodeType.Hidden)]
    [InlineData(NodeVisibilityEnum.profiled, NodeDataAccessEnum.profiled, NodeType.Profiled)]
    [InlineData(NodeVisibilityEnum.no, NodeDataAccessEnum.profiled, NodeType.ProfiledData)]
    [InlineData(NodeVisibilityEnum.yes, NodeDataAccessEnum.registered, NodeType.RegisteredUsers)]
    [InlineData(NodeVisibilityEnum.no, NodeDataAccessEnum.registered, NodeType.None)]
    [InlineData(NodeVisibilityEnum.profiled, NodeDataAccessEnum.all, NodeType.None)]
    public void ClassifyNodeGivesTheTypeOfEachPairing(NodeVisibilityEnum visibility, NodeDataAccessEnum access, NodeType expected)
    {
        Assert.Equal(expected, ClassifyNode.GetNodeType(visibility, access));
    }

    [Fact]
    public void SdmxKeySplitsBackIntoItsParts()
    {
        Assert.Equal(new[] { "AG", "DF_POP", "1.0" }, ParserUtils.KeyFromModel(ParserUtils.KeyFromSdmx("AG", "DF_POP", "1.0")));
    }
}
