// Stands in for the app's API server: serves the calls of the app's Refit interfaces (IDeviceApi,
// IContentApi, INotificationApi, IProfileApi) on a loopback address. Replies are JSON written with
// Newtonsoft in PascalCase, as the app reads them; every call but opening a session needs the
// X-Session-Token header of a live session.
//   dotnet run --project stubs/BackEnd -- --urls http://127.0.0.1:5080
// Optional: each setting of Data/server.json, e.g. --MinimumAppVersion=X --LatestAppVersion=Y
// --TimeToChangeImageMinutes=Z, overrides it.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using BackEnd;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

const string TokenHeader = "X-Session-Token";

var builder = WebApplication.CreateBuilder(args);
var store = new Store(Path.Combine(AppContext.BaseDirectory, "Data"), builder.Configuration);
var app = builder.Build();

app.MapPost("/api/sessions", (HttpContext context) =>
    Reply(context, async () => Json(200, store.OpenSession(await Body<DeviceSessionRequest>(context)))));

app.MapGet("/api/content", (HttpContext context) =>
    Reply(context, async () =>
    {
        Member(context);
        return Json(200, new ContentResponse { Content = store.Content() });
    }));

app.MapGet("/api/notifications", (HttpContext context, int pageSize, string continuation = null) =>
    Reply(context, async () => Json(200, new NotificationListResponse { Results = store.Page(Member(context), pageSize, continuation) })));

app.MapGet("/api/notifications/unread", (HttpContext context) =>
    Reply(context, async () => Json(200, new UnreadNotificationsResponse { UnreadNotificationsStatus = store.Unread(Member(context)) })));

app.MapGet("/api/notifications/{notificationId:guid}", (HttpContext context, Guid notificationId) =>
    Reply(context, async () => Json(200, new NotificationResponse { Notification = store.Detail(Member(context), notificationId) })));

app.MapPost("/api/notifications/{notificationId:guid}/read", (HttpContext context, Guid notificationId) =>
    Reply(context, async () =>
    {
        store.MarkRead(Member(context), notificationId);
        return Results.NoContent();
    }));

app.MapDelete("/api/notifications/{notificationId:guid}", (HttpContext context, Guid notificationId) =>
    Reply(context, async () =>
    {
        store.Delete(Member(context), notificationId);
        return Results.NoContent();
    }));

app.MapPost("/api/chat/viewed", (HttpContext context) =>
    Reply(context, async () =>
    {
        store.ChatViewed(Member(context));
        return Results.NoContent();
    }));

app.MapGet("/api/profile/settings", (HttpContext context) =>
    Reply(context, async () => Json(200, new ProfileSettingsResponse { Settings = store.GetSettings(Member(context)) })));

app.MapPut("/api/profile/settings", (HttpContext context) =>
    Reply(context, async () =>
    {
        var member = Member(context);
        store.UpdateSettings(member, (await Body<ProfileSettingsResponse>(context))?.Settings);
        return Results.NoContent();
    }));

// Not a call of the app: the server's own sending of a push to a member, a new notification on
// the server, answered with the push's data.
app.MapPost("/admin/notifications", (HttpContext context) =>
    Reply(context, async () => Json(200, store.Send(await Body<NewNotification>(context)))));

app.Run();

Member Member(HttpContext context) => store.Authenticate(context.Request.Headers[TokenHeader].ToString());

static async Task Reply(HttpContext context, Func<Task<IResult>> handler)
{
    IResult result;
    try
    {
        result = await handler();
    }
    catch (ApiError error)
    {
        result = Json(error.Status, new FailedResponse { ErrorMessage = error.Message });
    }

    await result.ExecuteAsync(context);
}

static async Task<T> Body<T>(HttpContext context)
{
    using var reader = new StreamReader(context.Request.Body, Encoding.UTF8);
    try
    {
        return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
    }
    catch (JsonException e)
    {
        throw new ApiError(400, $"Malformed request body: {e.Message}");
    }
}

static IResult Json(int status, object body)
    => Results.Text(JsonConvert.SerializeObject(body), "application/json", Encoding.UTF8, status);
