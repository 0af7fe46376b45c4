/*
 * Runs the News API in-process with WebApplicationFactory and drives its /News endpoints over
 * HTTP. Each test instance gets a fresh folder and factory and bearer tokens minted by
 * CoreServiceFixture. Tests create items through Create (always as the manager) and send requests
 * through Send, which adds the token, the UserLang header and a JSON body. Json requires a 200
 * response before parsing. The assertions cover status codes, per-language JSON, node permissions,
 * filtering and ordering of latest items, the Excel export, and the error middleware.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using News.API.Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Tests.CoreService;

namespace Tests.NewsAPI;

/// <summary>
/// The News API in a test host with its own temporary storage folder, asking the stand-in core service
/// (on a loopback port) for the callers' "ManageNews" grants.
/// </summary>
[Collection(CoreServiceCollection.Name)]
public sealed class NewsApiTests : IDisposable
{
    /// <summary>
    /// Date part only, in UTC, so NewsDate values and the start/end windows fall on whole-day
    /// boundaries.
    /// </summary>
    private static readonly DateTime Today = DateTime.UtcNow.Date;
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own folder and
    /// starts with an empty news store.
    /// </summary>
    private readonly string _storage = Directory.CreateTempSubdirectory().FullName;
    private readonly WebApplicationFactory<News.API.Program> _factory;
    private readonly HttpClient _client;
    // Grants of ManageNews: the manager on nodes 1, 2 and 3, the limited caller on 1 and 2 only.
    private readonly string _manager, _limited;

    public NewsApiTests(CoreServiceFixture core)
    {
        _manager = core.Token("ManageNews", [1, 2, 3]);
        _limited = core.Token("ManageNews", [1, 2], 3);
        // Points the app at the temporary folder and at the core service's URL, and turns on
        // Swagger, which the last test fetches.
        _factory = new WebApplicationFactory<News.API.Program>().WithWebHostBuilder(builder =>
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["StorageDirectory"] = _storage,
                ["AuthServiceConfig:Url"] = core.Url,
                ["SWAGGER"] = "true"
            })));
        _client = _factory.CreateClient();
    }

    /// <summary>
    /// Builds an anonymous object in the API's JSON shape. The "it" title carries a " (it)" suffix
    /// so a test can tell which language came back; for example, News("read") gives en "read" and
    /// it "read (it)". Id 0 is for creation, and daysAgo moves NewsDate back from Today.
    /// </summary>
    private static object News(string title, int id = 0, int daysAgo = 0, bool sticky = false, bool visible = true,
        DateTime? start = null, DateTime? end = null, string type = "event") => new
    {
        Id = id,
        Title = new Dictionary<string, string> { ["en"] = title, ["it"] = $"{title} (it)" },
        SubTitle = new Dictionary<string, string> { ["en"] = "sub", ["it"] = "sotto" },
        Body = new Dictionary<string, string> { ["en"] = "body", ["it"] = "testo" },
        NewsDate = Today.AddDays(-daysAgo),
        NewsType = type,
        StartDate = start,
        EndDate = end,
        Visible = visible,
        Sticky = sticky
    };

    /// <summary>
    /// A null token sends the request anonymously. A null lang omits UserLang, which is the header
    /// that picks the language for list, latest and export.
    /// </summary>
    private Task<HttpResponseMessage> Send(HttpMethod method, string url, string token, object body = null, string lang = null)
    {
        var request = new HttpRequestMessage(method, url);
        if (token != null)
            request.Headers.Add("Authorization", $"Bearer {token}");
        if (lang != null)
            request.Headers.Add("UserLang", lang);
        if (body != null)
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        return _client.SendAsync(request);
    }

    private async Task<int> Create(string nodeIds, object news)
    {
        HttpResponseMessage response = await Send(HttpMethod.Post, $"/News?nodeIds={nodeIds}", _manager, news);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The create response body is the new id as plain text.
        return int.Parse(await response.Content.ReadAsStringAsync());
    }

    private async Task<JToken> Json(HttpMethod method, string url, string token = null, string lang = null)
    {
        HttpResponseMessage response = await Send(method, url, token, lang: lang);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Reads the single-language shape, where Title is one string rather than a per-language
    /// dictionary.
    /// </summary>
    private static string[] Titles(JToken list) => list.Select(n => (string)n["Title"]).ToArray();

    [Fact]
    public async Task Create_ReturnsTheNewIdOnlyWithPermissionOnEveryNodeAndWithNodes()
    {
        Assert.True(await Create("1,2", News("first")) > 0);
        // The limited caller lacks node 3, so asking for nodes 1 and 3 returns 401 even though
        // node 1 is granted.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Post, "/News?nodeIds=1,3", _limited, News("x"))).StatusCode);
        // Leaving out nodeIds altogether is a 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/News", _manager, News("x"))).StatusCode);
    }

    [Fact]
    public async Task ReadOne_GivesEveryLanguageAndNodes_RefusesBadIdsAndCallersWithoutPermission()
    {
        // The nodes are given out of order, so the Nodes assertion below sorts them before
        // comparing.
        int id = await Create("2,1", News("read"));
        int onNode3 = await Create("3", News("other"));

        JToken news = await Json(HttpMethod.Get, $"/News/{id}", _manager);
        Assert.Equal("read (it)", (string)news["Title"]["it"]);
        Assert.Equal("read", (string)news["Title"]["en"]);
        Assert.Equal("testo", (string)news["Body"]["it"]);
        Assert.Equal([1, 2], news["Nodes"].Select(n => (int)n).Order());
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Get, "/News/0", _manager)).StatusCode);
        // Both id 0 and an id that does not exist return 400, not 404.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Get, "/News/999", _manager)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Get, $"/News/{onNode3}", _limited)).StatusCode);
    }

    [Fact]
    public async Task ListAll_GivesTheCallersItemsInItsLanguageOrderedById()
    {
        int first = await Create("1", News("one"));
        // This item is absent from the limited caller's list even though node 2 is granted. The
        // listing keeps only items whose every node the caller holds.
        await Create("2,3", News("hidden from limited"));
        int third = await Create("2", News("three"));

        // With UserLang "it", Title and SubTitle come back as the Italian strings, ordered by id.
        JToken list = await Json(HttpMethod.Get, "/News/all/", _limited, "it");

        Assert.Equal([first, third], list.Select(n => (int)n["Id"]));
        Assert.Equal(["one (it)", "three (it)"], Titles(list));
        Assert.Equal("sotto", (string)list[0]["SubTitle"]);
    }

    [Fact]
    public async Task Latest_GivesVisibleItemsInTheirDates_StickyFirstThenNewest_AtMostN()
    {
        // This item's window runs from five days ago up to today, so it is still current today.
        await Create("3", News("older", daysAgo: 3, start: Today.AddDays(-5), end: Today));
        await Create("3", News("newer", daysAgo: 1, start: Today));
        await Create("3", News("sticky", daysAgo: 9, sticky: true));
        // Ended yesterday, and "future" below starts tomorrow, so neither is inside its dates
        // today; "invisible" and the node-2 item are dropped as well.
        await Create("3", News("expired", end: Today.AddDays(-1)));
        await Create("3", News("future", start: Today.AddDays(1)));
        await Create("3", News("invisible", visible: false));
        await Create("2", News("other node"));

        // "sticky" comes first even though it is the oldest (9 days), followed by newest NewsDate
        // first: "newer" (1 day) before "older" (3 days).
        Assert.Equal(["sticky", "newer", "older"], Titles(await Json(HttpMethod.Get, "/News/latest/3", lang: "en")));
        // n=2 cuts the list after ordering, which drops "older".
        Assert.Equal(["sticky", "newer"], Titles(await Json(HttpMethod.Get, "/News/latest/3?n=2", lang: "en")));
        // Anonymous callers can read latest, and node 1 has no items, so the result is an empty
        // array.
        Assert.Empty(await Json(HttpMethod.Get, "/News/latest/1"));
    }

    [Fact]
    public async Task Update_ReplacesTheItemAndItsNodes_UnknownIdIs400()
    {
        int id = await Create("1,2", News("before", sticky: true));

        // PUT takes the id from the body and replaces the node set with 2 and 3. Sticky comes back
        // false, which shows the whole item is replaced, not merged.
        HttpResponseMessage response = await Send(HttpMethod.Put, "/News?nodeIds=2,3", _manager, News("after", id));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);

        JToken news = await Json(HttpMethod.Get, $"/News/{id}", _manager);
        Assert.Equal("after", (string)news["Title"]["en"]);
        Assert.False((bool)news["Sticky"]);
        Assert.Equal([2, 3], news["Nodes"].Select(n => (int)n).Order());
        // Updating the unknown id 999 returns 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Put, "/News?nodeIds=1", _manager, News("x", 999))).StatusCode);
    }

    [Fact]
    public async Task Delete_RemovesTheItemAndItsLinks()
    {
        int id = await Create("1,2", News("gone"));
        int kept = await Create("1", News("kept"));

        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, $"/News/{id}", _manager)).StatusCode);

        using IServiceScope scope = _factory.Services.CreateScope();
        // Reads the app's own context from a new scope to confirm that the link rows went too;
        // only kept's link to node 1 remains.
        NewsDBContext db = scope.ServiceProvider.GetRequiredService<NewsDBContext>();
        Assert.Equal([kept], db.NewsEntities.Select(n => n.Id));
        Assert.Equal([kept], db.NewsNodes.Select(n => n.NewsEntityId));
    }

    [Fact]
    public async Task Export_GivesAnXlsxOfTheLatestItemsWithTranslatedType_OtherFormatIs400()
    {
        await Create("3", News("old", daysAgo: 2, type: "data-updates"));
        await Create("3", News("new", type: "event"));
        await Create("3", News("expired", end: Today.AddDays(-1)));
        // Keys name the exporter's columns and values give their header text; the header row comes
        // out in the order Data, Titolo, Sottotitolo, Tipo, Testo.
        var translations = new Dictionary<string, string>
            { ["newsDate"] = "Data", ["title"] = "Titolo", ["subTitle"] = "Sottotitolo", ["newsType"] = "Tipo", ["body"] = "Testo" };

        // No token is sent, and "it" selects the Italian text for the cells and for the translated
        // type.
        HttpResponseMessage response = await Send(HttpMethod.Post, "/News/export/3/excel", null, translations, "it");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var sheet = new XSSFWorkbook(await response.Content.ReadAsStreamAsync()).GetSheet("News");
        string[] Row(int i) => sheet.GetRow(i).Cells.Select(c => c.StringCellValue).ToArray();

        // LastRowNum is zero-based, so 2 means the header plus two data rows: the expired item is
        // left out, as it is in latest.
        Assert.Equal(2, sheet.LastRowNum);
        Assert.Equal(["Data", "Titolo", "Sottotitolo", "Tipo", "Testo"], Row(0));
        // The newest item comes first. The date uses a two-digit day and an unpadded month, and
        // type "event" becomes "Evento".
        Assert.Equal([Today.ToString("dd/M/yyyy"), "new (it)", "sotto", "Evento", "testo"], Row(1));
        // The older item's type "data-updates" is translated as "Aggiornamenti Dati".
        Assert.Equal(("old (it)", "Aggiornamenti Dati"), (Row(2)[1], Row(2)[3]));
        // Only the excel format is accepted; csv is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/News/export/3/csv", null, translations, "it")).StatusCode);
    }

    [Fact]
    public async Task Errors_ComeBackThroughTheMiddlewareAndTheServiceKeepsServing_SwaggerIsServed()
    {
        // Translations lacking the exporter's columns.
        HttpResponseMessage response = await Send(HttpMethod.Post, "/News/export/1/excel", null, new Dictionary<string, string>());

        // The empty translations make the export fail. The middleware answers with 500 and a JSON
        // body whose Message array holds a non-empty text.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.NotEmpty((string)JObject.Parse(await response.Content.ReadAsStringAsync())["Message"][0]);
        // A following request still gets a 200, with an empty list because nothing was created.
        Assert.Empty(await Json(HttpMethod.Get, "/News/all/", _manager));
        // The Swagger document is served at this path, enabled by the SWAGGER setting, and lists
        // the latest route.
        Assert.Contains("/News/latest/{nodeId}", (await Json(HttpMethod.Get, "/swagger/swagger/swagger.json"))["paths"].ToString());
    }

    public void Dispose()
    {
        _client.Dispose();
        _factory.Dispose();
        // The client and factory go first so the app releases its files before the folder is
        // deleted recursively.
        Directory.Delete(_storage, true);
    }
}
