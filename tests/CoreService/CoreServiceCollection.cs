namespace Tests.CoreService;

/// <summary>
/// Test classes marked [Collection(CoreServiceCollection.Name)] share one running stand-in core service.
/// </summary>
[CollectionDefinition(Name)]
public class CoreServiceCollection : ICollectionFixture<CoreServiceFixture>
{
    public const string Name = "CoreService";
}
