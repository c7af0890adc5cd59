// Stand-in for the Jira Service Management and ConnectWise Manage REST servers, which cannot be had
// here. It serves only the endpoints that src/Services/JsmApiService.cs and ConnectWiseApiService.cs
// call, computing each answer from the records in data.json, and checks the same Basic auth pairs.
// stubs/start.sh runs it on https://127.0.0.1:443. Not part of the program.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

// Answers are built per request from the parsed data.json, and no handler changes it, so nothing
// carries over between calls. The Jira group's filter answers 401 for any Authorization header
// other than the exact precomputed Basic string. The ConnectWise group does the same and also
// answers 403 when no clientId header is sent.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(builder.Environment.ContentRootPath, "data.json")),
    documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!;

// Jira Service Management: start/limit pages for the service desk API, a bare array for users.
var jsm = data["jsm"]!;
var jsmAuth = Basic($"{jsm["email"]}:{jsm["apiToken"]}");
var jira = app.MapGroup("/rest").AddEndpointFilter(async (context, next) =>
    context.HttpContext.Request.Headers.Authorization == jsmAuth ? await next(context) : Results.Unauthorized());

jira.MapGet("/servicedeskapi/servicedesk", (int? start, int? limit) => JsmPage(All(jsm, "serviceDesks"), start, limit));

jira.MapGet("/servicedeskapi/servicedesk/{id}/requesttype", (string id, int? start, int? limit) =>
    All(jsm, "serviceDesks").Any(desk => (string?)desk["id"] == id)
        ? JsmPage(All(jsm, "requestTypes").Where(type => (string?)type["serviceDeskId"] == id), start, limit)
        : Results.NotFound());

jira.MapGet("/api/3/user/assignable/search", (string project, int? startAt, int? maxResults) =>
    Results.Json(All(jsm, "users")
        .Where(user => user["projects"]!.AsArray().Any(key => (string?)key == project))
        .Skip(startAt ?? 0).Take(maxResults ?? 50).ToList()));

// ConnectWise Manage: page/pageSize pages as bare arrays; a clientId header is required.
var cw = data["connectWise"]!;
var cwAuth = Basic($"{cw["companyId"]}+{cw["publicKey"]}:{cw["privateKey"]}");
var manage = app.MapGroup("/v4_6_release/apis/3.0").AddEndpointFilter(async (context, next) =>
{
    var headers = context.HttpContext.Request.Headers;
    if (headers.Authorization != cwAuth) return Results.Unauthorized();
    if (!headers.ContainsKey("clientId")) return Results.StatusCode(StatusCodes.Status403Forbidden);
    return await next(context);
});

manage.MapGet("/system/info", () => Results.Json(new { version = (string?)cw["version"], isCloud = true }));

manage.MapGet("/service/boards", (int? page, int? pageSize) => CwPage(All(cw, "boards"), page, pageSize));

manage.MapGet("/service/boards/{id:int}/{list}", (int id, string list, int? page, int? pageSize) =>
    list is "types" or "subtypes" or "items" or "statuses" && All(cw, "boards").Any(board => (int?)board["id"] == id)
        ? CwPage(All(cw, list).Where(record => (int?)record["board"]?["id"] == id), page, pageSize)
        : Results.NotFound());

manage.MapGet("/service/priorities", (int? page, int? pageSize) => CwPage(All(cw, "priorities"), page, pageSize));

manage.MapGet("/company/companies", (string? conditions, int? page, int? pageSize) =>
{
    if (conditions is null) return CwPage(All(cw, "companies"), page, pageSize);
    // Only one whole-string name like '%…%' condition is recognised, and anything else gets a 400.
    // ConnectWise Manage's conditions parameter accepts many fields and operators, combined with
    // and/or.
    var like = Regex.Match(conditions, "^name like '%(.*)%'$");
    if (!like.Success) return Results.BadRequest(new { message = $"Unsupported conditions: {conditions}" });
    // The service escapes backslash and quote with a backslash; undo that before matching.
    var part = Regex.Replace(like.Groups[1].Value, @"\\(.)", "$1");
    return CwPage(All(cw, "companies").Where(company =>
        ((string?)company["name"] ?? "").Contains(part, StringComparison.OrdinalIgnoreCase)), page, pageSize);
});

manage.MapGet("/system/members", (string? conditions, int? page, int? pageSize) =>
{
    if (conditions is null) return CwPage(All(cw, "members"), page, pageSize);
    var flag = Regex.Match(conditions, "^(\\w+)=(true|false)$");
    if (!flag.Success) return Results.BadRequest(new { message = $"Unsupported conditions: {conditions}" });
    var wanted = flag.Groups[2].Value == "true";
    return CwPage(All(cw, "members").Where(member => (bool?)member[flag.Groups[1].Value] == wanted), page, pageSize);
});

app.Run();

static string Basic(string pair) => "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(pair));

static IEnumerable<JsonNode> All(JsonNode section, string name) => section[name]!.AsArray().Select(node => node!);

static IResult JsmPage(IEnumerable<JsonNode> records, int? start, int? limit)
{
    var all = records.ToList();
    var from = start ?? 0;
    var size = limit ?? 50;
    var values = all.Skip(from).Take(size).ToList();
    return Results.Json(new { size = values.Count, start = from, limit = size, isLastPage = from + values.Count >= all.Count, values });
}

static IResult CwPage(IEnumerable<JsonNode> records, int? page, int? pageSize)
{
    var size = Math.Clamp(pageSize ?? 25, 1, 1000);
    return Results.Json(records.Skip((Math.Max(page ?? 1, 1) - 1) * size).Take(size).ToList());
}
