// A stand-in for Miro's REST API v2: the endpoints MiroConnect calls, kept in memory until the
// program stops, served on http://127.0.0.1:PORT/v2/ to one bearer token and one team.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i]] = args[i + 1];
            if (!int.TryParse(options.ContainsKey("--port") ? options["--port"] : null, out int port) ||
                new[] { "--token", "--team-id", "--team-name" }.Any(k => !options.ContainsKey(k)))
            {
                Console.Error.WriteLine("usage: MiroApi.exe --port P --token T --team-id ID --team-name NAME");
                return 2;
            }

            var server = new MiroApiServer(port, options["--token"], options["--team-id"], options["--team-name"]);
            server.Start();
            Console.WriteLine($"Miro API stand-in listening on {server.BaseUrl}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// Serves one request at a time, so the stores need no locks.
    /// </summary>
    public class MiroApiServer
    {
        private static readonly Dictionary<string, string> ItemTypes = new Dictionary<string, string>
        {
            ["sticky_notes"] = "sticky_note", ["shapes"] = "shape", ["texts"] = "text",
            ["cards"] = "card", ["frames"] = "frame", ["images"] = "image"
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly string token, teamId, teamName;
        private readonly List<Board> boards = new List<Board>();
        private long lastId = 3458764500000000000;

        public MiroApiServer(int port, string token, string teamId, string teamName)
        {
            this.token = token;
            this.teamId = teamId;
            this.teamName = teamName;
            BaseUrl = $"http://127.0.0.1:{port}/v2";
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                Reply reply;
                try { reply = Handle(context.Request); }
                catch (ApiError e) { reply = e.Reply; }
                catch (Exception e) { reply = new ApiError(500, "internalError", e.Message).Reply; }
                Write(context.Response, reply);
            }
        }

        private Reply Handle(HttpListenerRequest request)
        {
            if (request.Headers["Authorization"] != "Bearer " + token)
                throw new ApiError(401, "tokenNotProvided", "No valid bearer token was given.");

            var s = request.Url.AbsolutePath.Substring("/v2/".Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
            string method = request.HttpMethod;
            if (s[0] != "boards") throw NotFound("path");
            if (s.Length == 1 && method == "GET") return ListBoards(request);
            if (s.Length == 1 && method == "POST") return CreateBoard(JsonBody(request));

            var board = boards.FirstOrDefault(b => b.Json["id"].ToString() == s[1]) ?? throw NotFound("board");
            if (s.Length == 2 && method == "GET") return new Reply(200, board.Json);
            if (s.Length == 2 && method == "DELETE") { boards.Remove(board); return Reply.NoContent; }

            if (s.Length == 3 && method == "POST" && ItemTypes.ContainsKey(s[2])) return CreateItem(board, ItemTypes[s[2]], request);
            if (s.Length == 3 && s[2] == "items" && method == "GET")
            {
                string type = request.QueryString["type"];
                // Every matching item comes back in one reply with only a data field. Miro's API
                // pages this list with a cursor and a limit.
                return new Reply(200, new JObject
                {
                    ["data"] = new JArray(board.Items.Values.Where(i => string.IsNullOrEmpty(type) || (string)i["type"] == type))
                });
            }
            if (s.Length == 3 && s[2] == "connectors" && method == "POST") return CreateConnector(board, JsonBody(request));
            if (s.Length == 3 && s[2] == "tags" && method == "POST") return CreateTag(board, JsonBody(request));

            if (s.Length >= 4 && s[2] == "items")
            {
                var item = board.Items.ContainsKey(s[3]) ? board.Items[s[3]] : throw NotFound("item");
                if (s.Length == 4 && method == "GET") return new Reply(200, item);
                if (s.Length == 4 && method == "DELETE")
                {
                    board.Items.Remove(s[3]);
                    board.ItemTags.Remove(s[3]);
                    return Reply.NoContent;
                }
                if (!board.ItemTags.ContainsKey(s[3])) board.ItemTags[s[3]] = new List<string>();
                var itemTags = board.ItemTags[s[3]];
                if (s.Length == 5 && s[4] == "tags" && method == "GET")
                    return new Reply(200, new JObject { ["tags"] = new JArray(itemTags.Select(t => board.Tags[t])) });
                if (s.Length == 6 && s[4] == "tags" && (method == "POST" || method == "DELETE"))
                {
                    if (!board.Tags.ContainsKey(s[5])) throw NotFound("tag");
                    itemTags.Remove(s[5]);
                    if (method == "POST") itemTags.Add(s[5]);
                    return Reply.NoContent;
                }
            }

            if (s.Length == 4 && s[2] == "connectors")
            {
                var connector = board.Connectors.ContainsKey(s[3]) ? board.Connectors[s[3]] : throw NotFound("connector");
                if (method == "GET") return new Reply(200, connector);
                if (method == "DELETE") { board.Connectors.Remove(s[3]); return Reply.NoContent; }
            }
            throw NotFound("path");
        }

        private Reply ListBoards(HttpListenerRequest request)
        {
            int limit = int.TryParse(request.QueryString["limit"], out int l) ? l : 20;
            int offset = int.TryParse(request.QueryString["offset"], out int o) ? o : 0;
            var page = boards.Skip(offset).Take(limit).Select(b => b.Json).ToList();
            return new Reply(200, new JObject
            {
                ["data"] = new JArray(page),
                ["total"] = boards.Count,
                ["size"] = page.Count,
                ["offset"] = offset,
                ["limit"] = limit
            });
        }

        private Reply CreateBoard(JObject body)
        {
            // A body without this team's id is refused here with 400, while Miro's API lets teamId
            // be left out of a new board.
            if ((string)body["teamId"] != teamId)
                throw new ApiError(400, "invalidParameters", $"teamId must be the team {teamId}.");
            // The board has only these five fields, fewer than a board reply from Miro's API
            // carries.
            var board = new Board(new JObject
            {
                ["id"] = NextId(),
                ["type"] = "board",
                ["name"] = body["name"],
                ["team"] = new JObject { ["id"] = teamId, ["name"] = teamName },
                ["createdAt"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
            });
            boards.Add(board);
            return new Reply(201, board.Json);
        }

        private Reply CreateItem(Board board, string type, HttpListenerRequest request)
        {
            JObject body;
            var data = new JObject();
            if (type == "image" && (request.ContentType ?? "").StartsWith("multipart/form-data"))
            {
                var parts = Multipart(request);
                if (!parts.ContainsKey("resource"))
                    throw new ApiError(400, "invalidParameters", "The part \"resource\" is missing.");
                body = parts.ContainsKey("data") ? ParseObject(Encoding.UTF8.GetString(parts["data"].Body)) : new JObject();
                data["mimeType"] = parts["resource"].ContentType;
                data["size"] = parts["resource"].Body.Length;
            }
            else
            {
                body = JsonBody(request);
                if (body["data"] is JObject given) data = given;
            }

            // An item holds only its id, type and data plus whichever of the four keys below the
            // body gives. Miro's API also returns fields such as createdAt and modifiedAt for an
            // item.
            var item = new JObject { ["id"] = NextId(), ["type"] = type, ["data"] = data };
            foreach (var key in new[] { "style", "position", "geometry", "parent" })
                if (body[key] != null) item[key] = body[key];
            board.Items[(string)item["id"]] = item;
            return new Reply(201, item);
        }

        private Reply CreateConnector(Board board, JObject body)
        {
            foreach (var end in new[] { "startItem", "endItem" })
            {
                string id = (string)body[end]?["id"];
                if (id == null || !board.Items.ContainsKey(id))
                    throw new ApiError(400, "invalidParameters", $"{end} must be an item on this board.");
            }
            var connector = new JObject
            {
                ["id"] = NextId(),
                ["type"] = "connector",
                ["startItem"] = new JObject { ["id"] = body["startItem"]["id"] },
                ["endItem"] = new JObject { ["id"] = body["endItem"]["id"] },
                ["shape"] = body["shape"] ?? "curved",
                ["style"] = body["style"] ?? new JObject()
            };
            board.Connectors[(string)connector["id"]] = connector;
            return new Reply(201, connector);
        }

        private Reply CreateTag(Board board, JObject body)
        {
            if (string.IsNullOrWhiteSpace((string)body["title"]))
                throw new ApiError(400, "invalidParameters", "A tag needs a title.");
            var tag = new JObject
            {
                ["id"] = NextId(),
                ["type"] = "tag",
                ["title"] = body["title"],
                ["fillColor"] = body["fillColor"] ?? "red"
            };
            board.Tags[(string)tag["id"]] = tag;
            return new Reply(201, tag);
        }

        /// <summary>
        /// Boards, items, connectors and tags all draw from this one counter, so ids never repeat
        /// across them. Board ids are therefore number strings too, unlike Miro's, which are short
        /// strings of letters and other characters.
        /// </summary>
        private string NextId() => (++lastId).ToString(CultureInfo.InvariantCulture);

        private static JObject JsonBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return ParseObject(reader.ReadToEnd());
        }

        private static JObject ParseObject(string text)
        {
            try
            {
                if (JToken.Parse(text) is JObject obj) return obj;
            }
            catch (JsonException) { }
            throw new ApiError(400, "invalidBody", "The body must be a JSON object.");
        }

        /// <summary>
        /// Splits a multipart/form-data body into its parts by name.
        /// </summary>
        private static Dictionary<string, Part> Multipart(HttpListenerRequest request)
        {
            string boundary = "--" + request.ContentType.Split(';')
                .Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring("boundary=".Length).Trim('"');
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            // Latin-1 maps each byte to one char, so string offsets are byte offsets.
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            string text = latin1.GetString(body);
            var parts = new Dictionary<string, Part>();
            int start = text.IndexOf(boundary, StringComparison.Ordinal);
            while (start >= 0)
            {
                int headerStart = start + boundary.Length + 2;
                int next = text.IndexOf("\r\n" + boundary, headerStart, StringComparison.Ordinal);
                if (next < 0) break;
                int headerEnd = text.IndexOf("\r\n\r\n", headerStart, StringComparison.Ordinal);
                var headers = text.Substring(headerStart, headerEnd - headerStart).Split(new[] { "\r\n" }, StringSplitOptions.None);
                string Header(string name) => headers.FirstOrDefault(h => h.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))?.Substring(name.Length + 1).Trim();
                string disposition = Header("Content-Disposition") ?? "";
                string partName = disposition.Split(';').Select(p => p.Trim())
                    .FirstOrDefault(p => p.StartsWith("name="))?.Substring("name=".Length).Trim('"');
                if (partName != null)
                    parts[partName] = new Part
                    {
                        ContentType = Header("Content-Type"),
                        Body = body.Skip(headerEnd + 4).Take(next - headerEnd - 4).ToArray()
                    };
                start = next + 2;
            }
            return parts;
        }

        private static ApiError NotFound(string what) =>
            new ApiError(404, "notFound", $"The {what} was not found.");

        private static void Write(HttpListenerResponse response, Reply reply)
        {
            response.StatusCode = reply.Status;
            if (reply.Body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Body.ToString(Formatting.None));
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }

        private class Board
        {
            public Board(JObject json) { Json = json; }
            public JObject Json { get; }
            public Dictionary<string, JObject> Items { get; } = new Dictionary<string, JObject>();
            public Dictionary<string, JObject> Connectors { get; } = new Dictionary<string, JObject>();
            public Dictionary<string, JObject> Tags { get; } = new Dictionary<string, JObject>();
            public Dictionary<string, List<string>> ItemTags { get; } = new Dictionary<string, List<string>>();
        }

        private class Part
        {
            public string ContentType;
            public byte[] Body;
        }

        private class Reply
        {
            public static readonly Reply NoContent = new Reply(204, null);

            public Reply(int status, JObject body)
            {
                Status = status;
                Body = body;
            }

            public int Status { get; }
            public JObject Body { get; }
        }

        private class ApiError : Exception
        {
            public ApiError(int status, string code, string message) : base(message)
            {
                Reply = new Reply(status, new JObject { ["status"] = status, ["code"] = code, ["message"] = message });
            }

            public Reply Reply { get; }
        }
    }
}
