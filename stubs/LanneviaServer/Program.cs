// Stands in for the Lannevia ITSM server (its REST API below /LanneviaAPI) and for the Zoho CRM insert-records
// call that sign-up makes (below /crm). Records, accounts and files are kept in memory; the business-object
// definitions and first records are the app's own data files (src/Resources/Json), the accounts, DEMO group
// and team, gallery folders and one-step actions are seed.json beside this file.
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using LanneviaServer;
using Microsoft.AspNetCore.Http.Json;

var projectDirectory = typeof(Store).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDirectory").Value;
var store = new Store(Path.Combine(projectDirectory, "..", "..", "src", "Resources", "Json"), Path.Combine(projectDirectory, "seed.json"));

var builder = WebApplication.CreateBuilder(args);
builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);
builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
var app = builder.Build();
var gate = new SemaphoreSlim(1);

// Errors as { hasError, errorCode, errorMessage }; one request at a time on the store; bearer token on every
// API call but serviceinfo.
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try
    {
        var path = context.Request.Path;
        if (path.StartsWithSegments("/LanneviaAPI/api") && !path.StartsWithSegments("/LanneviaAPI/api/V1/serviceinfo"))
        {
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : string.Empty;
            if (!store.Sessions.TryGetValue(token, out var session) || session.Expires < DateTime.UtcNow)
            {
                throw new ApiError(401, "Unauthorized", "Authorization has been denied for this request.");
            }
        }

        await next();
    }
    catch (ApiError e)
    {
        context.Response.StatusCode = e.Status;
        await context.Response.WriteAsJsonAsync(new { hasError = true, errorCode = e.Code, errorMessage = e.Message });
    }
    catch (BadHttpRequestException e)
    {
        context.Response.StatusCode = 400;
        await context.Response.WriteAsJsonAsync(new { hasError = true, errorCode = "BadRequest", errorMessage = e.Message });
    }
    catch (Exception e) when (!context.Response.HasStarted)
    {
        context.Response.StatusCode = 500;
        await context.Response.WriteAsJsonAsync(new { hasError = true, errorCode = "ServerError", errorMessage = e.Message });
    }
    finally
    {
        gate.Release();
    }
});

var api = app.MapGroup("/LanneviaAPI");

// OAuth token: password grant (an account of a staff client; the anonymous client needs none) or refresh.
api.MapPost("/token", async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    IResult Refuse(string error, string description) => Results.Json(new Dictionary<string, string> { ["error"] = error, ["error_description"] = description }, statusCode: 400);

    string clientId = form["client_id"].ToString(), userName = null;
    if (!store.Clients.TryGetValue(clientId, out var clientType))
    {
        return Refuse("invalid_client_id", $"Client '{clientId}' is not known.");
    }

    if (form["grant_type"] == "password")
    {
        if (clientType != "anonymous")
        {
            var account = store.Accounts.Find(a => string.Equals(a.LoginId, form["username"], StringComparison.OrdinalIgnoreCase));
            if (account == null || account.Password != form["password"])
            {
                return Refuse("invalid_grant", "The user name or password is incorrect.");
            }

            userName = account.LoginId;
        }
    }
    else if (form["grant_type"] == "refresh_token")
    {
        var old = store.Sessions.FirstOrDefault(s => s.Value.Refresh == form["refresh_token"] && s.Value.ClientId == clientId);
        if (old.Key == null)
        {
            return Refuse("invalid_grant", "The refresh token is invalid.");
        }

        store.Sessions.Remove(old.Key);
        userName = old.Value.UserName;
    }
    else
    {
        return Refuse("unsupported_grant_type", $"Grant type '{form["grant_type"]}' is not supported.");
    }

    string accessToken = Store.NewId(), refreshToken = Store.NewId();
    var issued = DateTime.UtcNow;
    store.Sessions[accessToken] = (clientId, userName, issued.AddMinutes(20), refreshToken);
    return Results.Json(new Dictionary<string, object>
    {
        ["access_token"] = accessToken,
        ["token_type"] = "bearer",
        ["expires_in"] = 1199,
        ["refresh_token"] = refreshToken,
        ["as:client_id"] = clientId,
        ["username"] = userName ?? string.Empty,
        [".issued"] = issued.ToString("R"),
        [".expires"] = issued.AddMinutes(20).ToString("R")
    });
});

api.MapGet("/api/V1/serviceinfo", () => new
{
    apiVersion = "10.1.0",
    csmCulture = store.Culture.Name,
    csmVersion = "10.1.0",
    systemDateTime = DateTime.Now,
    timeZone = TimeZoneInfo.Local.Id,
    systemUtcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString()
});

api.MapDelete("/api/V1/logout", (HttpRequest request) =>
{
    store.Sessions.Remove(request.Headers.Authorization.ToString()[7..].Trim());
    return Results.Ok();
});

Routes.Map(api, store);

// Zoho CRM insert records: keeps each sent record under its module with a new id.
app.MapPost("/crm/v2/{module}", (string module, JsonObject body) =>
{
    if (body["data"] is not JsonArray data || data.Count == 0)
    {
        return Results.Json(new { data = new[] { new { code = "INVALID_DATA", message = "No records in data.", status = "error" } } }, statusCode: 400);
    }

    var kept = store.Zoho.TryGetValue(module, out var list) ? list : store.Zoho[module] = new List<JsonObject>();
    var answers = data.Select(item =>
    {
        var record = item.DeepClone().AsObject();
        record["id"] = (3652397000000000000L + store.Zoho.Values.Sum(l => l.Count) + 1).ToString();
        kept.Add(record);
        return new { code = "SUCCESS", details = new { id = (string)record["id"] }, message = "record added", status = "success" };
    }).ToList();
    return Results.Json(new { data = answers }, statusCode: 201);
});

// A module with no records gives 200 with an empty data list here, while Zoho CRM answers 204 with
// no body.
app.MapGet("/crm/v2/{module}", (string module) => new { data = store.Zoho.GetValueOrDefault(module) ?? new List<JsonObject>() });

app.Run();
