/*
 * Stand-in for the lab's web service (the WELVEVEL API that DrasaRa.Api.Sandbox reaches at
 * http://dev.studio.example/api) and for the main menu's test script, neither of which can be had
 * here. The game reaches it through http_proxy=http://127.0.0.1:PORT; it listens on loopback only.
 *
 *   POST /api/users/authenticate   form username, password (SHA-256 hex), gameId: a user resource
 *                                  with a token, or 401 and an error resource
 *   GET  /api/users/current        Authorization: Bearer TOKEN: that token's user, or 401
 *   POST /api/PATH                 stores the body at DATA/PATH: a general resource (201)
 *   GET  any other path            a short plain text (the test script)
 *
 * Options: --port N or --urls http://127.0.0.1:N (default 5080), --data FOLDER (default ./data),
 * --users FILE (default users.txt beside the program).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;

const string ApiType = "application/vnd.api+json";

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
int port = ReadPort(builder.Configuration);
if (port < 0) {
	Console.Error.WriteLine("ApiServer listens on loopback only: give --port N or --urls http://127.0.0.1:N");
	return 2;
}
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
string dataRoot = Path.TrimEndingDirectorySeparator(Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(builder.Environment.ContentRootPath, "data")));
Dictionary<string, User> users = ReadUsers(builder.Configuration["users"] ?? Path.Combine(AppContext.BaseDirectory, "users.txt"));
ConcurrentDictionary<string, User> tokens = new ConcurrentDictionary<string, User>();
WebApplication app = builder.Build();
Console.WriteLine("ApiServer: " + users.Count + " user(s), data folder " + dataRoot);

app.MapPost("/api/users/authenticate", async (HttpContext context) => {
	string name = "";
	User user = null;
	if (context.Request.HasFormContentType) {
		IFormCollection form = await context.Request.ReadFormAsync();
		name = form["username"].ToString();
		if (users.TryGetValue(name, out User known) && string.Equals(known.PasswordHash, form["password"].ToString(), StringComparison.OrdinalIgnoreCase))
			user = known;
	}
	Console.WriteLine("ApiServer: sign-in of '" + name + "' " + (user == null ? "refused" : "accepted"));
	if (user == null)
		return Error(401, "Unknown user name or password.");
	string token = Guid.NewGuid().ToString("N");
	tokens[token] = user;
	return UserAnswer(user, token);
});

app.MapGet("/api/users/current", (HttpContext context) => {
	string authorization = context.Request.Headers.Authorization.ToString();
	string token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : "";
	return tokens.TryGetValue(token, out User user) ? UserAnswer(user, token) : Error(401, "No signed-in session.");
});

app.MapPost("/api/{**path}", async (HttpContext context, string path) => {
	string file = Path.GetFullPath(Path.Combine(dataRoot, path ?? ""));
	if (!file.StartsWith(dataRoot + Path.DirectorySeparatorChar) || path.EndsWith("/") || Directory.Exists(file))
		return Error(400, "The path '" + path + "' is not a file inside the data folder.");
	Directory.CreateDirectory(Path.GetDirectoryName(file));
	using (MemoryStream body = new MemoryStream()) {
		await context.Request.Body.CopyToAsync(body);
		await File.WriteAllBytesAsync(file, body.ToArray());
		Console.WriteLine("ApiServer: stored " + body.Length + " bytes at " + path);
		string detail = "Stored " + body.Length + " bytes at /" + path + ".";
		return Results.Json(new {
			id = path, detail,
			attributes = new { mediaType = "application/vnd.api+json;type=general", path = "/" + path, size = body.Length }
		}, statusCode: 201, contentType: ApiType);
	}
});

app.MapGet("/{**rest}", (HttpContext context) => {
	Console.WriteLine("ApiServer: test request " + context.Request.Path);
	return Results.Text("Web service stand-in reached: the test request worked.", "text/plain");
});

app.Run();
return 0;

IResult UserAnswer(User user, string token) {
	return Results.Json(new {
		id = user.Id, detail = "Signed in as " + user.Name + ".",
		attributes = new { mediaType = "application/vnd.api+json;type=user", displayName = user.DisplayName, token, username = user.Name }
	}, contentType: ApiType);
}

IResult Error(int code, string detail) {
	return Results.Json(new {
		detail,
		errors = new[] { new { status = code.ToString(), title = ReasonPhrases.GetReasonPhrase(code), detail } },
		attributes = new { mediaType = "application/vnd.api+json;type=error" }
	}, statusCode: code, contentType: ApiType);
}

static int ReadPort(IConfiguration configuration) {
	if (configuration["port"] != null)
		return int.TryParse(configuration["port"], out int given) && given >= 0 ? given : -1;
	string urls = configuration["urls"];
	if (string.IsNullOrEmpty(urls))
		return 5080;
	bool ok = Uri.TryCreate(urls.Split(';')[0], UriKind.Absolute, out Uri uri)
		&& (uri.IsLoopback || (IPAddress.TryParse(uri.Host.Trim('[', ']'), out IPAddress address) && IPAddress.IsLoopback(address)));
	return ok ? uri.Port : -1;
}

static Dictionary<string, User> ReadUsers(string file) {
	Dictionary<string, User> users = new Dictionary<string, User>();
	foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))) {
		string[] parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 3)
			users[parts[0]] = new User((users.Count + 1).ToString(), parts[0], parts[1], parts[2]);
	}
	return users;
}

record User(string Id, string Name, string PasswordHash, string DisplayName);
