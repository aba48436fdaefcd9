// Stand-in of the app's backend: in-memory minimal API replacing the real server.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace StandInServer;

public record User(int IdUser, string Password, int IdUnit, int UserType, string Reference);
public record Item(string appearName, string resourceName, string group, int cost);
public class Profile { public int Coins; public string Actual = ""; public string Bought = ""; }

public static class Program
{
    public static void Main(string[] args)
    {
        var app = ServerApp.Build(args);
        app.Start();
        Console.WriteLine("Stand-in server listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }
}

public static class ServerApp
{
    const string DefaultBought = "Eyes_Blue;Eyes_Green;Eyes_Red;Eyes_Yellow;Eyes_White;Cheek_Basica;Face_0;Glasses_0;";
    static readonly JsonSerializerOptions Opts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly Lazy<Dictionary<string, User>> Users = new(LoadUsers);
    static readonly ConcurrentDictionary<string, int> Sessions = new();
    static readonly ConcurrentDictionary<string, Dictionary<string, string>> Robots = new();
    static readonly ConcurrentDictionary<string, Profile> Profiles = new(new Dictionary<string, Profile>
    {
        ["1001_7"] = new Profile { Coins = 40, Actual = "Eyes_Green;Cheek_Basica;Face_0;Glasses_0;", Bought = DefaultBought },
    });
    static readonly ConcurrentDictionary<string, byte[]> Audios = new(), Images = new();
    static readonly byte[] Placeholder = Media.Png(8, 8, 0, 0, 0, 0);
    static int nextCustId = 1000;

    public static readonly Item[] Catalogue =
    [
        new("Blue", "Blue", "Eyes", 0), new("Green", "Green", "Eyes", 0), new("Red", "Red", "Eyes", 0),
        new("Yellow", "Yellow", "Eyes", 0), new("White", "White", "Eyes", 0), new("Heart", "Heart", "Eyes", 30),
        new("Basica", "Basica", "Cheek", 0), new("Rosy", "Rosy", "Cheek", 20),
        new("None", "0", "Face", 0), new("Mustache", "Mustache", "Face", 15),
        new("None", "0", "Glasses", 0), new("Round", "Round", "Glasses", 25),
    ];

    /// <summary>Builds, maps, starts (blocking until listening) and returns the app.</summary>
    public static WebApplication Start(string url)
    {
        var app = Build([]);
        app.Urls.Clear();
        app.Urls.Add(url);
        app.StartAsync().Wait();
        return app;
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        Map(app);
        return app;
    }

    static IResult J(object o, int code = 200) =>
        Results.Text(JsonSerializer.Serialize(o, Opts), "application/json", Encoding.UTF8, code);

    static async Task<IFormCollection> Form(HttpRequest r) => r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;

    static Dictionary<string, User> LoadUsers()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "users.txt");
        if (!File.Exists(path)) path = Path.Combine(Path.GetDirectoryName(typeof(ServerApp).Assembly.Location)!, "users.txt");
        return File.ReadAllLines(path).Select(l => l.Trim().Split(';')).Where(p => p.Length >= 5)
            .Select(p => new User(int.Parse(p[0]), p[1], int.Parse(p[2]), int.Parse(p[3]), p[4]))
            .ToDictionary(u => u.IdUser.ToString());
    }

    /// <summary>Every part of a multipart body as raw bytes (file or field alike); url-encoded fields as UTF-8.</summary>
    static async Task<Dictionary<string, byte[]>> Parts(HttpRequest r)
    {
        var d = new Dictionary<string, byte[]>();
        if (!MediaTypeHeaderValue.TryParse(r.ContentType, out var mt)) return d;
        if (!mt.MediaType.Equals("multipart/form-data", StringComparison.OrdinalIgnoreCase))
        {
            foreach (var kv in await Form(r)) d[kv.Key] = Encoding.UTF8.GetBytes(kv.Value.ToString());
            return d;
        }
        var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(mt.Boundary).Value!, r.Body);
        for (var s = await reader.ReadNextSectionAsync(); s != null; s = await reader.ReadNextSectionAsync())
        {
            if (!ContentDispositionHeaderValue.TryParse(s.ContentDisposition, out var cd)) continue;
            var name = HeaderUtilities.RemoveQuotes(cd.Name).Value;
            if (string.IsNullOrEmpty(name)) continue;
            using var ms = new MemoryStream();
            await s.Body.CopyToAsync(ms);
            d[name] = ms.ToArray();
        }
        return d;
    }

    static void Map(WebApplication app)
    {
        app.MapPost("/api/users/authUser", async (HttpRequest req) =>
        {
            var f = await Form(req);
            string user = f["user"].ToString(), pass = f["password"].ToString();
            if (user == "" || pass == "") return J(new { status = 401, error = "Type your user and password", response = Array.Empty<object>() });
            if (!Users.Value.TryGetValue(user, out var u) || u.Password != pass)
                return J(new { status = 401, error = "Wrong user or password", response = Array.Empty<object>() });
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            Sessions[token] = u.IdUser;
            return J(new { status = 200, error = "", response = new[] { new {
                token, idUser = u.IdUser, idUnit = u.IdUnit, userType = u.UserType, reference = u.Reference, ipLocal = req.Host.Value } } });
        });

        Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object?>> guard = async (ctx, next) =>
            Sessions.ContainsKey(ctx.HttpContext.Request.Headers["token"].ToString()) ? await next(ctx) : J(new { status = "expired" });

        var robot = app.MapGroup("/api/robot");
        robot.AddEndpointFilter(guard);
        robot.MapPost("/registerLogin", async (HttpRequest req) =>
        {
            var f = await Form(req);
            var id = f["idUser"].ToString();
            if (id == "") return J(new { status = 400, error = "Missing idUser" });
            Robots[id] = new[] { "idUser", "idUnit", "userType", "senha", "db", "micro" }.ToDictionary(k => k, k => f[k].ToString());
            return J(new { status = 200, error = "" });
        });
        robot.MapPost("/registerMicro", async (HttpRequest req) =>
        {
            var f = await Form(req);
            var id = f["idUser"].ToString();
            if (id == "") return J(new { status = 400, error = "Missing idUser" });
            var r = Robots.GetOrAdd(id, _ => new() { ["idUser"] = id, ["idUnit"] = f["idUnit"].ToString() });
            lock (r) r["micro"] = f["micro"].ToString();
            return J(new { status = 200, error = "" });
        });
        robot.MapGet("/info/{idUser}", (string idUser) => Robots.TryGetValue(idUser, out var r)
            ? J(new { status = 200, response = r }) : J(new { status = 404, error = "No robot for this user" }));

        var cust = app.MapGroup("/api/customize");
        cust.AddEndpointFilter(guard);
        cust.MapGet("/getItensCustomize", () => J(new { status = 200, error = "", response = Catalogue }));
        cust.MapGet("/getInfo/{idUser}/{idUnit}", (string idUser, string idUnit) =>
        {
            if (!Profiles.TryGetValue(idUser + "_" + idUnit, out var p)) return J(new { status = 200, error = "", response = Array.Empty<object>() });
            lock (p) return J(new { status = 200, error = "", response = new[] { new { coins = p.Coins, actualItens = p.Actual, boughtItens = p.Bought } } });
        });
        cust.MapPost("/insertNew", async (HttpRequest req) =>
        {
            var f = await Form(req);
            Profiles.TryAdd(f["idUser"] + "_" + f["idUnit"],
                new Profile { Actual = "Eyes_Blue;Cheek_Basica;Face_0;Glasses_0;", Bought = DefaultBought });
            return J(new { status = 200, error = "" });
        });
        cust.MapPost("/updateItens", async (HttpRequest req) =>
        {
            var f = await Form(req);
            if (!int.TryParse(f["coinsToRemove"], out var cost) || cost < 0) return J(new { status = 400, error = "Bad coinsToRemove" });
            if (!Profiles.TryGetValue(f["idUser"] + "_" + f["idUnit"], out var p)) return J(new { status = 400, error = "Not enough coins" });
            lock (p)
            {
                if (p.Coins < cost) return J(new { status = 400, error = "Not enough coins" });
                p.Coins -= cost;
                p.Bought = f["itemToAdd"].ToString();
            }
            return J(new { status = 200, error = "" });
        });
        cust.MapPost("/updateActualItens", async (HttpRequest req) =>
        {
            var f = await Form(req);
            if (!Profiles.TryGetValue(f["idUser"] + "_" + f["idUnit"], out var p)) return J(new { status = 400, error = "No profile" });
            lock (p) p.Actual = f["newActuals"].ToString();
            return J(new { status = 200, error = "" });
        });
        cust.MapPost("/updateCoins", async (HttpRequest req) =>
        {
            var f = await Form(req);
            if (!int.TryParse(f["coinsToAdd"], out var add)) return J(new { status = 400, error = "Bad coinsToAdd" });
            if (!Profiles.TryGetValue(f["idUser"] + "_" + f["idUnit"], out var p)) return J(new { status = 400, error = "No profile" });
            int coins;
            lock (p) coins = p.Coins += add;
            return J(new { status = 200, error = "", coins });
        });

        app.MapPost("/api/chattime/recognizeAudio/{key}", async (HttpRequest req, string key) =>
        {
            var parts = await Parts(req);
            if (!parts.TryGetValue("Arquivo", out var wav) || !Media.TryParseWav(wav, out var secs, out var peak))
                return J(new { status = 400, error = "No audio" }, 400);
            int.TryParse(parts.TryGetValue("Modo", out var m) ? Encoding.UTF8.GetString(m) : "0", out var modo);
            var id = Guid.NewGuid().ToString("N")[..12];
            Audios[id] = Media.SineWav(secs);
            var host = req.Host.Value;
            string text;
            if (peak > 0.01)
            {
                Images[id] = Media.Png(4, 4, (byte)(peak * 255), (byte)(255 - peak * 255), 128, 255);
                text = string.Create(CultureInfo.InvariantCulture, $"I heard {secs:0.0#} seconds, loudest {peak:0.00}.<image>http://{host}/images/{id}.png</image>");
            }
            else text = string.Create(CultureInfo.InvariantCulture, $"I heard nothing in {secs:0.0#} seconds.");
            return J(new
            {
                status = 200, url_audio = $"http://{host}/audio/{id}.wav", TextoAudio = text, Vezes = 1, ExemploResposta = "",
                Final = false, Coerencia = 1.0, Validou = true, IxnenoEntendeu = "", Ordem = 0, IxnenoTalking = 0,
                ProximoIxnenoTalking = 0, Modo = modo,
            });
        });
        app.MapGet("/audio/{id}.wav", (string id) => Audios.TryGetValue(id, out var b) ? Results.Bytes(b, "audio/wav") : Results.NotFound());
        app.MapGet("/images/{id}.png", (string id) => Images.TryGetValue(id, out var b) ? Results.Bytes(b, "image/png") : Results.NotFound());

        app.MapPost("/api/alexa/recognizeFace/{key}", async (HttpRequest req, string key) =>
        {
            var parts = await Parts(req);
            var photos = new List<byte[]>();
            var sizes = new List<string>();
            foreach (var name in new[] { "foto", "foto2", "foto3" })
            {
                if (!parts.TryGetValue(name, out var b) || b.Length == 0) return J(new { status = 400, error = "Missing photo " + name }, 400);
                if (Media.PngSize(b) is not { } size) return J(new { status = 400, error = "Bad photo " + name }, 400);
                photos.Add(b);
                sizes.Add($"{size.W}x{size.H}");
            }
            bool same = photos.All(p => p.AsSpan().SequenceEqual(photos[0]));
            return J(new { status = 200, photos = photos.Count, sizes, same });
        });

        app.MapPost("/pandora/talk-xml", async (HttpRequest req) =>
        {
            var f = await Form(req);
            var custid = Interlocked.Increment(ref nextCustId);
            return Results.Text($"<result status=\"0\" botid=\"{SecurityElement.Escape(f["botid"].ToString())}\" custid=\"{custid}\">" +
                $"<input>{SecurityElement.Escape(f["input"].ToString())}</input><that>Hello</that></result>", "text/xml", Encoding.UTF8);
        });

        app.MapGet("/{**path}", (HttpRequest req) =>
        {
            var segs = (req.Path.Value ?? "").Split('/');
            return segs.Length >= 3 && segs[^2] == "CustomizeIxneno" && segs[^1].EndsWith(".png") && segs[^1].Length > 4
                ? Results.Bytes(Placeholder, "image/png") : Results.NotFound();
        });
    }
}
