// A stand-in for the core service that the back end's 004 calls (VerifyAuthorization and
// CoreService/*Operations) reach; it is not the core service. What it answers:
// - Verify/Token/: 200 when the bearer token is one of appsettings.json's Tokens and holds every
//   requested Authorization on every requested NodeId (node id 0 in the settings is the general node,
//   which a null NodeId asks for); 401 for an unknown or missing token, 403 for a missing grant.
// - The password calls (PrivateData/Delete, Auth/.../PrivateData, LoggedUsers, GeoInfo/Cache/Clear)
//   and any call whose body is an object holding Authorization (CommonOperations.SendAuthOperation):
//   401 unless that Authorization is appsettings.json's Password.
// - Every ServiceOperations path, any method: 200 with a JSON echo of the request (Method, Path,
//   UserLang, AuthScheme, Token, Body). Any other path: 404 with {"Message": ["..."]}.
// Start: dotnet run --project stubs/CoreService -- --urls http://127.0.0.1:PORT
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var app = builder.Build();

string password = app.Configuration["Password"];
var tokens = app.Configuration.GetSection("Tokens").Get<Dictionary<string, Dictionary<string, int[]>>>() ?? new();

app.Map("Verify/Token", async context =>
{
    JsonNode body = await ReadBody(context.Request);
    string token = BearerToken(context.Request);
    if (token == null || !tokens.TryGetValue(token, out var grants))
    {
        await Answer(context, 401, "Unknown or missing token");
        return;
    }
    foreach (JsonObject request in (body as JsonArray ?? new JsonArray()).OfType<JsonObject>())
    {
        string permission = (string)request["Authorization"];
        int nodeId = (int?)request["NodeId"] ?? 0;
        if (permission == null || !grants.TryGetValue(permission, out int[] nodeIds) || !nodeIds.Contains(nodeId))
        {
            await Answer(context, 403, $"The token does not hold {permission} on node {nodeId}");
            return;
        }
    }
    await Echo(context, body);
});

string[] passwordPaths = ["PrivateData/Delete/{nodeId}", "Auth/{nodeId}/PrivateData/{userId}/{**datasetId}", "LoggedUsers", "GeoInfo/Cache/Clear"];
string[] otherPaths = ["Nodes/{nodeId}/Datasets/{datasetId}/Data", "Nodes/{nodeId}/Codelist/{id}/{agencyId}/{version}", "Nodes/{nodeId}",
    "MemoryCache/Clear/CatalogTree/NodesCode/{nodeCode}/false", "Wake"];
foreach (string path in passwordPaths.Concat(otherPaths))
{
    bool passwordCall = passwordPaths.Contains(path);
    app.Map(path, async context =>
    {
        JsonNode body = await ReadBody(context.Request);
        var bodyObject = body as JsonObject;
        if ((passwordCall || bodyObject?.ContainsKey("Authorization") == true) && (string)bodyObject?["Authorization"] != password)
            await Answer(context, 401, "Wrong password");
        else
            await Echo(context, body);
    });
}

app.MapFallback("{**path}", context => Answer(context, 404, $"No core service operation at {context.Request.Path}"));

app.Run();

static async Task<JsonNode> ReadBody(HttpRequest request)
{
    string text = await new StreamReader(request.Body).ReadToEndAsync();
    try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
    catch (JsonException) { return JsonValue.Create(text); }
}

static string BearerToken(HttpRequest request) =>
    AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header) && header.Scheme == "Bearer" ? header.Parameter : null;

static Task Answer(HttpContext context, int status, string message)
{
    context.Response.StatusCode = status;
    return context.Response.WriteAsJsonAsync(new { Message = new[] { message } }, JsonSerializerOptions.Default);
}

static Task Echo(HttpContext context, JsonNode body)
{
    AuthenticationHeaderValue.TryParse(context.Request.Headers.Authorization, out var header);
    return context.Response.WriteAsJsonAsync(new
    {
        Method = context.Request.Method,
        Path = context.Request.Path.Value,
        UserLang = context.Request.Headers["UserLang"].ToString(),
        AuthScheme = header?.Scheme,
        Token = header?.Parameter,
        Body = body
    }, JsonSerializerOptions.Default);
}
