// Stand-in for the AldaNex sign-in service, for local runs and tests.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var root = builder.Environment.ContentRootPath;
var certs = Path.Combine(root, "certs");
var serverCert = X509Certificate2.CreateFromPemFile(Path.Combine(certs, "server.pem"), Path.Combine(certs, "server.key"));
var caCert = X509Certificate2.CreateFromPemFile(Path.Combine(certs, "ca.pem"), Path.Combine(certs, "ca.key"));
var users = JsonSerializer.Deserialize<UserFile>(File.ReadAllText(Path.Combine(root, "users.json"))).users;
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, o => o.UseHttps(serverCert)));
var app = builder.Build();

var tokens = new ConcurrentDictionary<string, Token>();

string RandomString() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

string NewToken(string kind, User user, string device = null)
{
    var value = RandomString();
    tokens[value] = new Token { Kind = kind, User = user, Device = device, Expires = DateTime.UtcNow.AddHours(1) };
    return value;
}

Token Find(string value, string kind) =>
    value != null && tokens.TryGetValue(value, out var t) && t.Kind == kind && !t.Revoked && t.Expires > DateTime.UtcNow ? t : null;

string HeaderBearer(HttpRequest req)
{
    var h = req.Headers.Authorization.ToString();
    return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : null;
}

async Task<JsonObject> Body(HttpRequest req)
{
    try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) as JsonObject; }
    catch (JsonException) { return null; }
}

string Str(JsonNode node, string name) => node?[name] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

IResult Status(int code, string type, string message) =>
    Results.Json(new { status = new { type, code, message, error = true } }, statusCode: code);

IResult Unauthorized(string message = "Invalid or expired token") => Status(401, "Unauthorized", message);

IResult Html(string title, string body) =>
    Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html; charset=utf-8");

// Right credentials; an OTP user's password is followed by exactly otp_digits digits.
User CheckLogin(string username, string password)
{
    var u = users.FirstOrDefault(x => string.Equals(x.username, username, StringComparison.OrdinalIgnoreCase));
    if (u == null || password == null) return null;
    if (!u.otp_required) return password == u.password ? u : null;
    var ok = password.Length == u.password.Length + u.otp_digits && password.StartsWith(u.password, StringComparison.Ordinal)
        && password.Substring(u.password.Length).All(char.IsAsciiDigit);
    return ok ? u : null;
}

string LoginForm(string error) =>
    "<div id=\"aldanex_login\">" + (error == null ? "" : $"<p class=\"error\">{WebUtility.HtmlEncode(error)}</p>") +
    "<form method=\"post\" action=\"/login\"><input type=\"text\" name=\"username\"/>" +
    "<input type=\"password\" name=\"password\"/><button type=\"submit\">Sign in</button></form></div>";

app.MapGet("/", () => Html("AldaNex Portal", "<p>Welcome to the AldaNex portal.</p>"));
app.MapGet("/password/change", () => Html("Change password", "<p>Change your AldaNex password here.</p>"));
app.MapGet("/support", () => Html("AldaNex Support", "<p>Contact support@aldanex.com.</p>"));
app.MapGet("/login", () => Html("AldaNex Sign in", LoginForm(null)));

app.MapPost("/login", async (HttpRequest req) =>
{
    var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
    var user = CheckLogin(form?["username"].ToString(), form?["password"].ToString());
    if (user == null) return Html("AldaNex Sign in", LoginForm("Invalid username or password"));
    return Html("AldaNex Signed in", $"<div id=\"token\" data-jwt=\"{NewToken("grant", user)}\"></div>");
});

app.MapPost("/api/v3/authenticate/desktop", async (HttpRequest req) =>
{
    var body = await Body(req);
    var user = CheckLogin(Str(body, "username"), Str(body, "password"));
    if (user == null) return Unauthorized("Invalid username or password");
    return Results.Json(new
    {
        status = new { type = "Success", code = 200, message = "OK", error = false },
        data = new
        {
            user.distinguished_name,
            user.userprincipalname,
            session = NewToken("grant", user),
            subdomain = Str(body, "subdomain"),
            user.firstname,
            user.lastname,
            user.username,
            user.samaccountname,
            user.otp_required,
            user.otp_digits,
        },
    });
});

app.MapPost("/api/v4/enroll", async (HttpRequest req) =>
{
    var body = await Body(req);
    var grant = Find(Str(body, "jwt") ?? HeaderBearer(req), "grant");
    if (grant == null) return Unauthorized();
    var device = Str(body?["device"], "identifier");
    if (string.IsNullOrEmpty(device)) return Status(400, "BadRequest", "device.identifier is required");
    return Results.Json(new
    {
        bearer = new
        {
            token_type = "bearer",
            refresh_token = RandomString(),
            expires_in = "3600",
            access_token = NewToken("bearer", grant.User, device),
            id_token = RandomString(),
        },
        jwt = NewToken("jwt", grant.User, device),
    });
});

app.MapPost("/api/v3/revoke", (HttpRequest req) =>
{
    var t = Find(HeaderBearer(req), "bearer");
    if (t == null) return Unauthorized();
    t.Revoked = true;
    return Results.Json(new { revoked = true });
});

app.MapPost("/api/v3/wipe", (HttpRequest req) =>
{
    var t = Find(HeaderBearer(req), "bearer");
    if (t == null) return Unauthorized();
    t.Revoked = true;
    return Results.Json(new { wiped = true, identifier = t.Device });
});

app.MapGet("/api/v3/password/expiry", (HttpRequest req) =>
{
    var t = Find(HeaderBearer(req), "bearer");
    if (t == null) return Unauthorized();
    return Results.Json(new { neverExpires = false, days = t.User.password_expiry_days, statusValid = true });
});

app.MapGet("/api/v4/certificate", (string jwt, string identifier) =>
{
    var t = Find(jwt, "jwt");
    if (t == null || string.IsNullOrEmpty(identifier) || t.Device != identifier) return Unauthorized();
    using var rsa = RSA.Create(2048);
    var name = new X500DistinguishedNameBuilder();
    name.AddCommonName(t.User.username + "|AldaNexDesktop");
    var request = new CertificateRequest(name.Build(), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
    request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
    request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(caCert, true, false));
    var serial = RandomNumberGenerator.GetBytes(16);
    serial[0] &= 0x7f;
    var now = DateTimeOffset.UtcNow;
    var notBefore = now.AddMinutes(-5) < caCert.NotBefore ? new DateTimeOffset(caCert.NotBefore) : now.AddMinutes(-5);
    var notAfter = now.AddDays(365) > caCert.NotAfter ? new DateTimeOffset(caCert.NotAfter) : now.AddDays(365);
    using var cert = request.Create(caCert, notBefore, notAfter, serial);
    using var withKey = cert.CopyWithPrivateKey(rsa);
    var passphrase = RandomString();
    var pkcs12 = withKey.ExportPkcs12(Pkcs12ExportPbeParameters.Pkcs12TripleDesSha1, passphrase);
    return Results.Json(new { status = 200, errors = false, pkcs12 = Convert.ToBase64String(pkcs12), passphrase, message = "OK" });
});

app.MapPost("/api/v1/device/quickregister", async (HttpRequest req) =>
{
    var body = await Body(req);
    var token = Str(body, "token") ?? HeaderBearer(req);
    var install = users.SelectMany(u => u.install_tokens ?? new List<InstallToken>()).FirstOrDefault(i => token != null && i.token == token);
    if (install == null) return Unauthorized("Unknown install token");
    return Results.Json(new { subdomain = install.subdomain });
});

app.MapPost("/api/v1/device/register", async (HttpRequest req) =>
{
    var body = await Body(req);
    var grant = Find(Str(body, "jwt") ?? HeaderBearer(req), "grant");
    if (grant == null) return Unauthorized();
    var device = Str(body?["device"], "identifier");
    if (string.IsNullOrEmpty(device)) return Status(400, "BadRequest", "device.identifier is required");
    return Results.Json(new { registered = true, identifier = device, username = grant.User.username });
});

app.MapPost("/api/v4/update/available", async (HttpRequest req) =>
{
    var body = await Body(req);
    if (!Version.TryParse(Str(body, "version"), out var v)) return Status(400, "BadRequest", "Invalid version");
    var next = v.Revision >= 0 ? new Version(v.Major, v.Minor, v.Build + 1, v.Revision) : new Version(v.Major, v.Minor, Math.Max(v.Build, 0) + 1);
    // product_type "stale" lets tests see an answer the client must refuse (next_check not an hour ahead).
    var nextCheck = Str(body, "product_type") == "stale" ? DateTime.UtcNow : DateTime.UtcNow.AddDays(1);
    return Results.Json(new
    {
        available = true,
        version = next.ToString(),
        name = "AldaNex Desktop",
        download_url = $"https://dsl-us.aldanex.com/downloads/AldaNexDesktop-{next}.msi",
        next_check = nextCheck.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
    });
});

app.MapGet("/downloads/{file}", (string file) =>
    Results.Bytes(Encoding.UTF8.GetBytes($"AldaNex Desktop installer {file}"), "application/octet-stream", file));

app.Run();

record UserFile(List<User> users);
record InstallToken(string token, string subdomain);
record User(string username, string password, string firstname, string lastname, string samaccountname, string userprincipalname,
    string distinguished_name, bool otp_required, int otp_digits, int password_expiry_days, List<InstallToken> install_tokens);

class Token
{
    public string Kind, Device;
    public User User;
    public DateTime Expires;
    public bool Revoked;
}
