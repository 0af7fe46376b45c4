/*
 * Sends the core-service calls of the authorization, data, node, cache, private-data and wake
 * operations over HTTP to the service that CoreServiceFixture runs. Each test checks the method,
 * path, UserLang header and bearer token in the JSON echo that the service returns. The fixture's
 * tokens and password drive the authorization and password cases, and an unused loopback URL
 * covers an unreachable service. The last tests check how HttpUtils turns error responses and
 * exceptions into messages.
 */
using System.Net.Http;
using System.Security.Authentication;
using Databrowser.API.INF.Authorization;
using Databrowser.API.INF.CoreService;
using Databrowser.API.INF.Domain.Constants;
using DatabrowserAPI.INF.Domain.Models;
using DatabrowserAPI.INF.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Testing;
using Newtonsoft.Json.Linq;

namespace Tests.CoreService;

/// <summary>
/// 004's core-service calls, sent for real to the stand-in core service.
/// </summary>
[Collection(CoreServiceCollection.Name)]
public class CoreServiceCallsTests(CoreServiceFixture core)
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each FakeLogger collects only that test's log
    /// records.
    /// </summary>
    private readonly FakeLogger _logger = new();

    /// <summary>
    /// Every bearer call sends UserLang IT, which Echo then compares with the expected language.
    /// </summary>
    private static HeaderDictionary Bearer(string token) => new() { ["Authorization"] = $"Bearer {token}", ["UserLang"] = "IT" };

    /// <summary>Parses the stand-in's echo and checks what it received.</summary>
    private static JObject Echo(string response, string request, string userLang, string token)
    {
        JObject echo = JObject.Parse(response);
        // The scheme must be Bearer exactly when a token is expected, and null when none is.
        Assert.Equal((request, userLang, token == null ? null : "Bearer", token),
            ($"{echo["Method"]} {echo["Path"]}", (string)echo["UserLang"], (string)echo["AuthScheme"], (string)echo["Token"]));
        return echo;
    }

    [Theory]
    [InlineData(new[] { 1, 2, 3 }, true)]
    [InlineData(new[] { 1, 2, 3 }, false)]
    [InlineData(new int[0], true)]
    [InlineData(new int[0], false)]
    public void IsAuthorized_OnlyWhenTheTokenHoldsThePermissionOnEveryNode(int[] nodeIds, bool tokenHoldsAll)
    {
        // No node id asks for the general node, 0 in the stand-in's settings.
        string token = tokenHoldsAll ? core.Token("ManageNews", [0, 1, 2, 3]) : core.Token("ManageNews", [1, 2], 0, 3);

        // The lacking token holds 1 and 2 but neither 3 nor 0, so it fails both for [1, 2, 3], on
        // node 3, and for the empty list, on node 0.
        Assert.Equal(tokenHoldsAll, VerifyAuthorization.IsAuthorized(nodeIds.ToList(), Bearer(token), _logger, "ManageNews", core.Url));
        // A refusal must leave a record containing FORBIDDEN, and a grant must leave none.
        Assert.Equal(tokenHoldsAll, _logger.Collector.GetSnapshot().All(record => !record.Message.Contains("FORBIDDEN")));
    }

    [Fact]
    public void IsAuthorized_IsFalseWithoutBearerHeaderAndSendsNothing()
    {
        Assert.False(VerifyAuthorization.IsAuthorized([1], new HeaderDictionary(), _logger, "ManageNews", core.Url));
        // The single record is Token not defined, with no further record from a request.
        Assert.Equal(["Token not defined"], _logger.Collector.GetSnapshot().Select(record => record.Message));
    }

    [Fact]
    public void IsAuthorized_IsFalseWhenTheServiceIsUnreachable()
    {
        string token = core.Token("ManageNews", [1]);
        Assert.False(VerifyAuthorization.IsAuthorized([1], Bearer(token), _logger, "ManageNews", CoreServiceFixture.UnusedUrl()));
        // The connection failure is logged under Exception : Send Request, and the call returns
        // false instead of throwing.
        Assert.Contains("Exception : Send Request", _logger.LatestRecord.Message);
    }

    [Fact]
    public void GetDataflowData_PostsTheFiltersInTheBody()
    {
        var filters = new List<FilterCriteria> { new() { Id = "FREQ", Type = FilterType.CodeValues, FilterValues = ["A"] } };
        JObject echo = Echo(DataOperations.GetDataflowData(core.Url, 3, "DF", filters, "tk", "IT", _logger), "POST /Nodes/3/Datasets/DF/Data/", "IT", "tk");
        // The filter's Type must arrive in the body as its name, CodeValues, not as a number.
        Assert.Equal(JArray.Parse("""[{"Id":"FREQ","Type":"CodeValues","FilterValues":["A"]}]"""), echo["Body"], JToken.EqualityComparer);
    }

    /// <summary>
    /// The id CL_FREQ+AG+1.0 must be split on + into the id, agency and version segments of the
    /// path.
    /// </summary>
    [Fact]
    public void GetCodelist_GetsThePathOfTheThreePartKey() =>
        Echo(DataOperations.GetCodelist(core.Url, "N1", "CL_FREQ+AG+1.0", "tk", "IT", _logger), "GET /Nodes/N1/Codelist/CL_FREQ/AG/1.0/", "IT", "tk");

    [Fact]
    public void GetNodeConfig_GetsTheNodePath() =>
        Echo(NodesOperations.GetNodeConfig(core.Url, 3, "tk", "IT", _logger), "GET /Nodes/3/", "IT", "tk");

    [Fact]
    public void ClearCatalogCache_PostsTheNodeCodeWithoutToken() =>
        Echo(CacheOperations.ClearCatalogCache(core.Url, "N1", "IT", _logger), "POST /MemoryCache/Clear/CatalogTree/NodesCode/N1/false/", "IT", null);

    /// <summary>
    /// Maps each case name to its call with the given password; any other name sends a PUT to node
    /// 3's config through SendAuthOperation with bearer token tk.
    /// </summary>
    private string Administer(string call, string password) => call switch
    {
        "ClearGeoInfoCache" => CacheOperations.ClearGeoInfoCache(core.Url, password, _logger),
        "LoggedUsers" => PrivateDataOperations.LoggedUsers(core.Url, password, _logger),
        "DeletePrivateData" => PrivateDataOperations.DeletePrivateData(core.Url, "N1", 7, ["DF"], password, "IT", _logger),
        "AuthPrivateData" => PrivateDataOperations.AuthPrivateData(core.Url, "N1", 7, "AG+DF+1.0", "tk", password, "IT", _logger),
        _ => CommonOperations.SendAuthOperation(core.Url, ServiceOperations.NodeConfig(3), HttpMethod.Put, "tk", AuthType.Bearer, password, "IT", _logger),
    };

    /// <summary>
    /// ClearGeoInfoCache and LoggedUsers take no language argument and are expected to arrive with
    /// UserLang EN.
    /// </summary>
    [Theory]
    [InlineData("ClearGeoInfoCache", "POST /GeoInfo/Cache/Clear/", "EN", null)]
    [InlineData("LoggedUsers", "POST /LoggedUsers/", "EN", null)]
    [InlineData("DeletePrivateData", "POST /PrivateData/Delete/N1/", "IT", null)]
    [InlineData("AuthPrivateData", "PUT /Auth/N1/PrivateData/7/AG+DF+1.0/", "IT", "tk")]
    [InlineData("SendAuthOperation", "PUT /Nodes/3/", "IT", "tk")]
    public void PasswordCalls_AnswerWithTheRightPasswordAndNullWithAWrongOne(string call, string request, string userLang, string? token)
    {
        JObject echo = Echo(Administer(call, core.Password), request, userLang, token);
        // The password travels in the body's Authorization field, which the service compares with
        // its own.
        Assert.Equal(core.Password, (string)echo["Body"]["Authorization"]);

        // With a wrong password the service answers 401; the call returns null and logs the
        // unauthorized error instead of throwing.
        Assert.Null(Administer(call, "wrong password"));
        Assert.EndsWith(": Authentication Error : UNAUTHORIZED", _logger.LatestRecord.Message);
    }

    [Fact]
    public async Task Wake_CompletesAgainstTheServiceAndThrowsWhenNothingListens()
    {
        await WakeOperations.Wake(core.Url);
        // Unlike IsAuthorized, Wake lets a connection failure surface as GenericRequestException.
        await Assert.ThrowsAsync<GenericRequestException>(() => WakeOperations.Wake(CoreServiceFixture.UnusedUrl()));
    }

    [Fact]
    public void SendRequest_RaisesNotFoundWithTheMessageOfA404JsonBody()
    {
        var error = Assert.Throws<NotFoundException>(() => HttpUtils.SendRequest(new Uri(core.Url + "/Unknown/"), HttpMethod.Get, null, null, AuthType.None, null));
        // The message is the 404 body's single Message entry, prefixed with " - ".
        Assert.Equal(" - No core service operation at /Unknown/", error.Message);
    }

    /// <summary>
    /// Each exception type puts its category label before the original message, shown here with the
    /// message m.
    /// </summary>
    [Theory]
    [InlineData(typeof(NotFoundException), "Not Found : m")]
    [InlineData(typeof(AuthenticationException), "Authentication Error : m")]
    [InlineData(typeof(MethodNotAllowedException), "Method not allowed : m")]
    [InlineData(typeof(InternalServerErrorException), "Internal Server Error : m")]
    [InlineData(typeof(ConflictException), "Conflict : m")]
    [InlineData(typeof(GenericRequestException), "Exception : m")]
    public void GetExceptionMessage_NamesTheCategory(Type exception, string message) =>
        Assert.Equal(message, HttpUtils.GetExceptionMessage((Exception)Activator.CreateInstance(exception, "m")));
}
