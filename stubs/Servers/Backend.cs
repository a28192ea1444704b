// Stand-in for the school portal and the app's backend: the backend part (CMS.endpoint +
// "/endpoint/verify" and "/today/..."), as HttpManager.cs calls it. Calls that carry the
// VelleVan-Token header are answered for the token's student; the others name the student with sid.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using static VelleVan.Servers.Routes;

namespace VelleVan.Servers
{
    public class Backend
    {
        const string TokenHeader = "VelleVan-Token";
        const int GiftsPerDay = 2;
        static readonly string[] LeaveDurations = { "full day", "morning", "afternoon" };

        readonly SchoolData data;
        readonly State state;

        public Backend(SchoolData data, State state) { this.data = data; this.state = state; }

        public void Map(WebApplication app)
        {
            Post(app, "/endpoint/verify", Verify);
            app.MapGet("/today/version", () => Results.Text(data.Version));
            app.MapGet("/today/capabilities/enabled", (string sid) => Results.Text(data.FindStudent(sid ?? "")?.Capabilities == true ? "yes" : "no"));
            app.MapGet("/today/events", (HttpContext c) => Json(data.Events.Select(e => new
            {
                id = e.Id, createTime = DateTime.Today.AddDays(e.Created), active = e.Active, priority = e.Priority, title = e.Title, type = e.Type,
                link = c.Request.Scheme + "://" + c.Request.Host + e.Link,
            })));

            Post(app, "/today/teachers/fullname/by_short", c => WithToken(c, async s =>
            {
                var form = await c.Request.ReadFormAsync();
                return Results.Text(data.Teachers.TryGetValue(form["shortname"].ToString(), out var name) ? name : "");
            }));

            Get(app, "/today/v2/themes", c => WithToken(c, s => Task.FromResult(Json(data.Themes))));
            Get(app, "/today/v2/theme", c => WithToken(c, s =>
            {
                string id;
                lock (state) state.Themes.TryGetValue(s.Id, out id);
                var theme = data.Themes.FirstOrDefault(t => t.id == id);
                // Five characters or fewer means "no theme chosen" to the app.
                return Task.FromResult(theme == null ? Results.Text("none") : Json(theme));
            }));
            Post(app, "/today/v2/theme/switch", c => WithToken(c, async s =>
            {
                var id = (await c.Request.ReadFormAsync())["theme"].ToString();
                if (id != "default" && data.Themes.All(t => t.id != id)) return Results.Text("unknown theme");
                lock (state)
                {
                    if (id == "default") state.Themes.Remove(s.Id);
                    else state.Themes[s.Id] = id;
                    state.Save();
                }
                return Results.Text("success");
            }));

            Post(app, "/today/v2/banner/byuser", c => WithToken(c, async s =>
            {
                var userid = (await c.Request.ReadFormAsync())["userid"].ToString();
                if (userid != s.Id) return Results.StatusCode(403);
                return Json(data.Banners.Where(b => b.Houses == null || b.Houses.Contains(s.House)).Select(b => BannerJson(c, b)));
            }));
            app.MapGet("/today/v2/banner/byid", (HttpContext c, string bannerId) => WithToken(c, s =>
            {
                var b = data.Banners.FirstOrDefault(x => x.Id == bannerId);
                return Task.FromResult(b == null ? Results.NotFound() : Json(BannerJson(c, b)));
            }));
            // The app downloads banners with a plain HttpClient, without the token.
            app.MapGet("/today/v2/banner/file/{id}", (string id) =>
            {
                var b = data.Banners.FirstOrDefault(x => x.Id == id);
                if (b == null) return Results.NotFound();
                return b.Type == "html"
                    ? Results.Content(b.Html, "text/html; charset=utf-8")
                    : Results.File(Png.Solid(b.Color, 64, 16), "image/png");
            });

            Get(app, "/today/v2/christmas/gifts", c => WithToken(c, s =>
            {
                lock (state)
                    return Task.FromResult(Json(state.Gifts.Where(g => g.Recipient == s.Id).OrderByDescending(g => g.Date).Select(g => new
                    {
                        g.Id, recipient = g.Recipient, sender = g.Sender, message = g.Message, date = g.Date,
                    }).ToList()));
            }));
            Get(app, "/today/v2/christmas/giftcount", c => WithToken(c, s =>
            {
                lock (state) return Task.FromResult(Results.Text(state.Gifts.Count(g => g.Recipient == s.Id).ToString()));
            }));
            Get(app, "/today/v2/christmas/canSend", c => WithToken(c, s =>
            {
                lock (state) return Task.FromResult(Results.Text(SentToday(s.Id).ToString()));
            }));
            Post(app, "/today/v2/christmas/send", c => WithToken(c, async s =>
            {
                var form = await c.Request.ReadFormAsync();
                var recipient = form["recipient"].ToString().Trim().ToLowerInvariant();
                var message = form["message"].ToString().Trim();
                if (data.FindStudent(recipient) == null) return Results.Text("unknown recipient");
                if (recipient == s.Id) return Results.Text("you cannot send a gift to yourself");
                if (message == "") return Results.Text("empty message");
                lock (state)
                {
                    if (SentToday(s.Id) >= GiftsPerDay) return Results.Text("at most " + GiftsPerDay + " gifts a day");
                    state.Gifts.Add(new Gift { Id = state.Gifts.Count + 1, Sender = s.Id, Recipient = recipient, Message = message, Date = DateTime.Now });
                    state.Save();
                }
                return Results.Text("success");
            }));

            Post(app, "/today/v2/leave/email", c => WithToken(c, async s =>
            {
                var form = await c.Request.ReadFormAsync();
                if (form["sid"] != s.Id) return Results.Text("sid does not match the signed-in student", statusCode: 403);
                if (string.IsNullOrWhiteSpace(form["name"])) return Results.Text("name is missing", statusCode: 400);
                if (!DateTime.TryParse(form["day"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    return Results.Text("day is not a date", statusCode: 400);
                if (!int.TryParse(form["duration"], out var duration) || duration < 0 || duration >= LeaveDurations.Length)
                    return Results.Text("duration must be 0 (full day), 1 (morning) or 2 (afternoon)", statusCode: 400);
                lock (state)
                {
                    state.LeaveEmails.Add(new LeaveEmailRecord
                    {
                        Sid = s.Id, Name = form["name"], Sirname = form["sirname"], Day = day.Date, Duration = duration, Received = DateTime.Now,
                    });
                    state.Save();
                }
                return Results.Text("Leave e-mail sent for " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " (" + LeaveDurations[duration] + ")");
            }));
        }

        /// Login hands over Base64(login reply); the reply holds a one-time ticket of that student.
        async Task<IResult> Verify(HttpContext c)
        {
            var form = await c.Request.ReadFormAsync();
            var sid = form["sid"].ToString();
            string ticket = null;
            try
            {
                var reply = Encoding.UTF8.GetString(Convert.FromBase64String(form["base64token"].ToString()));
                using var doc = JsonDocument.Parse(reply);
                ticket = doc.RootElement.GetProperty("ticket").GetString();
            }
            catch (Exception) { }
            lock (state)
            {
                if (ticket == null || !state.Tickets.TryGetValue(ticket, out var owner) || owner != sid)
                    return Results.Text("invalid login reply", statusCode: 403);
                state.Tickets.Remove(ticket);
                var token = State.RandomHex(40);
                state.Tokens[token] = sid;
                return Results.Text(token);
            }
        }

        /// Runs handler for the student of the VelleVan-Token header, or answers 401.
        async Task<IResult> WithToken(HttpContext c, Func<Student, Task<IResult>> handler)
        {
            string sid = null;
            var token = c.Request.Headers[TokenHeader].ToString();
            lock (state) state.Tokens.TryGetValue(token, out sid);
            var student = sid == null ? null : data.FindStudent(sid);
            if (student == null) return Results.Text("invalid token", statusCode: 401);
            return await handler(student);
        }

        int SentToday(string sid) => state.Gifts.Count(g => g.Sender == sid && g.Date.Date == DateTime.Today);

        static object BannerJson(HttpContext c, BannerItem b) => new
        {
            id = b.Id, name = b.Name, description = b.Description, type = b.Type, version = b.Version,
            link = c.Request.Scheme + "://" + c.Request.Host + "/today/v2/banner/file/" + b.Id, isLocal = false,
        };
    }

    /// A one-colour PNG, made in code.
    public static class Png
    {
        public static byte[] Solid(string hex, int width, int height)
        {
            var rgb = Convert.FromHexString((hex ?? "#888888").TrimStart('#'));
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0); // filter: none
                for (int x = 0; x < width; x++) raw.Write(rgb, 0, 3);
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, leaveOpen: true)) z.Write(raw.ToArray());

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 2; // colour type: RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var len = new byte[4];
            BigEndian(len, 0, body.Length);
            s.Write(len);
            var typed = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            s.Write(typed);
            var crc = new byte[4];
            BigEndian(crc, 0, (int)Crc32(typed));
            s.Write(crc);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
