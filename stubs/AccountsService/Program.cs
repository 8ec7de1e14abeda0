// Stand-in for the accounts web service that LoginPage signs in and registers with; not the real
// service. It serves the two calls LoginPage makes, POST /api/register.js and POST /api/login.js,
// keeps the accounts in memory only (they are gone when it stops), and listens where --urls says.
using System.Collections.Concurrent;

var app = WebApplication.CreateBuilder(args).Build();

// Keyed by email; an email has at most one account.
var accounts = new ConcurrentDictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

app.MapPost("/api/register.js", (Credentials credentials) =>
{
    if (string.IsNullOrWhiteSpace(credentials.Email) || string.IsNullOrEmpty(credentials.Password))
        return Results.BadRequest(new { error = "Email and password are required." });

    var account = new Account(Guid.NewGuid().ToString(), credentials.Email, credentials.Password);
    if (!accounts.TryAdd(credentials.Email, account))
        return Results.Conflict(new { error = "This email is already registered." });

    return Results.Ok(new { success = true });
});

app.MapPost("/api/login.js", (Credentials credentials) =>
{
    if (credentials.Email != null
        && accounts.TryGetValue(credentials.Email, out var account)
        && account.Password == credentials.Password)
    {
        return Results.Ok(new { success = true, user = new { id = account.Id, email = account.Email } });
    }

    return Results.Json(new { error = "Invalid email or password." }, statusCode: StatusCodes.Status401Unauthorized);
});

app.Run();

record Credentials(string? Email, string? Password);

record Account(string Id, string Email, string Password);
