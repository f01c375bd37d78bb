/*
 * Exercises each HTTP-backed component against a local server that answers Miro REST calls.
 * MiroApiFixture picks a free loopback port, starts the server with a fixed token, team ID and
 * team name, and points MIRO_API_URL at it; xUnit creates the fixture once for this class and
 * disposes it afterwards. Components that change the board are solved with Gh.Solve to load their
 * inputs and then clicked with Gh.Press, while components that only read are just solved. The last
 * group of tests checks the failure outputs: bad tokens, unknown types, bad bodies, unknown boards
 * and unpressed buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Grasshopper.Kernel;
using MiroApi;
using MiroConnect.Auth;
using MiroConnect.HTTP.Boards;
using MiroConnect.HTTP.Connectors;
using MiroConnect.HTTP.Items;
using MiroConnect.HTTP.Tags;
using MiroConnect.JSON.Items;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiroConnect.Tests
{
    /// <summary>
    /// Starts the Miro API stand-in on a free loopback port and points MIRO_API_URL at it.
    /// </summary>
    public sealed class MiroApiFixture : IDisposable
    {
        public const string Token = "test-token";
        public const string TeamId = "team-1";
        private readonly MiroApiServer server;

        public MiroApiFixture()
        {
            // Binding to port 0 lets the OS pick an unused port, and the listener is stopped
            // straight away so the server can bind that same port number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Token and TeamId are the values the tests send, and a different token such as
            // "wrong" is refused with 401; "Design" is the team name that GetBoard later reads
            // back as Team.
            server = new MiroApiServer(port, Token, TeamId, "Design");
            server.Start();
            // This variable is set for the whole process, after Start so that BaseUrl is known,
            // and it stays shared by every test in the class until Dispose clears it.
            Environment.SetEnvironmentVariable("MIRO_API_URL", server.BaseUrl);
        }

        public void Dispose()
        {
            // Stops the server before removing the variable, undoing the constructor's steps in
            // reverse order.
            server.Stop();
            Environment.SetEnvironmentVariable("MIRO_API_URL", null);
        }
    }

    /// <summary>
    /// The Auth, Boards, Items, Connectors and Tags jobs, each run as the host runs it, with the
    /// button pressed by a click where the component has one.
    /// </summary>
    public class HttpJobTests : IClassFixture<MiroApiFixture>
    {
        private const string T = MiroApiFixture.Token;
        /// <summary>
        /// Gives x 10, y 20, a size of 100 by 50 and no rotation; the image test reads x 10 back
        /// from the upload response.
        /// </summary>
        private const string Pos = "{\"x\":10.0,\"y\":20.0,\"width\":100.0,\"height\":50.0,\"rotation\":0.0}";

        /// <summary>
        /// Create components send their request only when pressed, so this helper solves first to
        /// load the inputs and then presses; the new board's ID comes out as the single Board ID
        /// value.
        /// </summary>
        private static string NewBoard(string name = "Plan") =>
            Gh.Press(Gh.Solve(new CreateBoardComponent(), ("Token", T), ("Board Name", name), ("Team ID", MiroApiFixture.TeamId))).One("Board ID");

        /// <summary>
        /// Each JSON body goes in as one more Item JSON value, so n bodies create n items in one
        /// press; Item IDs keeps their order and holds a null where a body failed.
        /// </summary>
        private static CreateItemComponent CreateItems(string board, string type, params string[] jsons) =>
            Gh.Press(Gh.Solve(new CreateItemComponent(),
                new[] { ("Token", (object)T), ("Board ID", board), ("Item Type", type) }
                    .Concat(jsons.Select(j => ("Item JSON", (object)j))).ToArray()));

        /// <summary>
        /// The content is spliced into the JSON without escaping, so callers pass only plain words
        /// such as "a".
        /// </summary>
        private static string Sticky(string board, string content) =>
            (string)CreateItems(board, "sticky_note", $"{{\"data\":{{\"content\":\"{content}\"}}}}").Out("Item IDs").Single();

        /// <summary>
        /// When no type is given, Type Filter still receives a null value, which returns all items
        /// in creation order.
        /// </summary>
        private static object[] ItemIds(string board, string type = null) =>
            Gh.Solve(new GetAllItemsComponent(), ("Token", T), ("Board ID", board), ("Type Filter", type)).Out("Item IDs").ToArray();

        private static GetItemTagsComponent ItemTags(string board, string item) =>
            Gh.Solve(new GetItemTagsComponent(), ("Token", T), ("Board ID", board), ("Item ID", item));

        private static string NewTag(string board, string title) =>
            (string)Gh.Press(Gh.Solve(new CreateTagComponent(), ("Token", T), ("Board ID", board),
                ("Tag JSON", $"{{\"title\":\"{title}\"}}"))).Out("Tag IDs").Single();

        /// <summary>
        /// Each item ID becomes another Item IDs value, so one press attaches the tag to every
        /// listed item.
        /// </summary>
        private static void Attach(string board, string tag, params string[] items) =>
            Gh.Press(Gh.Solve(new AttachTagComponent(), new[] { ("Token", (object)T), ("Board ID", board), ("Tag ID", tag) }
                .Concat(items.Select(i => ("Item IDs", (object)i))).ToArray()));

        // ---- Auth and Boards ----

        [Fact]
        public void MiroAuth() =>
            Assert.Equal("Connected", Gh.Solve(new MiroAuthComponent(), ("Token", T)).One("Status"));

        [Fact]
        public void CreateBoard()
        {
            var c = Gh.Press(Gh.Solve(new CreateBoardComponent(), ("Token", T), ("Board Name", "Roadmap"), ("Team ID", MiroApiFixture.TeamId)));
            // The raw Response must agree with the Board ID output and must carry the requested
            // name.
            var response = JObject.Parse(c.One("Response"));
            Assert.Equal(c.One("Board ID"), (string)response["id"]);
            Assert.Equal("Roadmap", (string)response["name"]);
        }

        [Fact]
        public void GetBoard()
        {
            var c = Gh.Solve(new GetBoardComponent(), ("Token", T), ("Board ID", NewBoard("Sprint")));
            Assert.Equal("Sprint", c.One("Name"));
            Assert.Equal("Design", c.One("Team"));
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\dZ$", c.One("Created At"));
        }

        [Fact]
        public void FindBoardPagesThroughEveryBoard()
        {
            // The GUID keeps the name unique among the 51 boards made here and the boards other
            // tests leave on the shared server.
            string name = "Find " + Guid.NewGuid();
            // Fifty boards named Other are made first and the searched name is made last, at index
            // 50, so it sits behind all the others.
            var created = Enumerable.Range(0, 51).Select(i => NewBoard(i == 50 ? name : "Other")).ToList();
            // The name is sent upper-cased, so the match must ignore case.
            var c = Gh.Solve(new FindBoardComponent(), ("Token", T), ("Board Name", name.ToUpperInvariant()));
            var ids = c.Out("Board IDs");
            Assert.Equal(ids.Count, ids.Distinct().Count());
            // Assert.Subset takes the superset first, so every board created here must appear in
            // Board IDs; the line above rules out repeated IDs.
            Assert.Subset(ids.ToHashSet(), created.Cast<object>().ToHashSet());
            Assert.Equal(created[50], c.One("Board ID"));
        }

        [Fact]
        public void DeleteBoard()
        {
            string board = NewBoard();
            // Once the delete has been pressed, reading the board back fails and the 404 is
            // reported as an Error.
            Gh.Press(Gh.Solve(new DeleteBoardComponent(), ("Token", T), ("Board ID", board)));
            var get = Gh.Solve(new GetBoardComponent(), ("Token", T), ("Board ID", board));
            Assert.Contains("404", get.Messages(GH_RuntimeMessageLevel.Error));
        }

        // ---- Items ----

        [Fact]
        public void CreateItemOfEachKindWithAnImageUpload()
        {
            string board = NewBoard();
            var notes = CreateItems(board, "sticky_note", "{\"data\":{\"content\":\"a\"}}", "{\"data\":{\"content\":\"b\"}}");
            var shape = CreateItems(board, "shape", "{\"data\":{\"shape\":\"circle\"}}");

            // A unique temp file with a .gif name holds six bytes. It is deleted before the create
            // runs, so the upload body from ImageJsonComponent must already contain those bytes.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gif");
            File.WriteAllBytes(file, new byte[] { 71, 73, 70, 56, 57, 97 });
            string imageJson = Gh.Solve(new ImageJsonComponent(), ("File Path", file), ("Position JSON", Pos)).One("Item JSON");
            File.Delete(file);
            var image = CreateItems(board, "image", imageJson);

            // Two bodies give two IDs. The upload response reports the mime type, the six-byte
            // size and x 10 from Pos. The board then holds four items: two notes, the shape and
            // the image.
            Assert.Equal(2, notes.Out("Item IDs").Count);
            Assert.Equal("shape", (string)JObject.Parse((string)shape.Out("Responses").Single())["type"]);
            var uploaded = JObject.Parse((string)image.Out("Responses").Single());
            Assert.Equal("image/gif", (string)uploaded["data"]["mimeType"]);
            Assert.Equal(6, (int)uploaded["data"]["size"]);
            Assert.Equal(10.0, (double)uploaded["position"]["x"]);
            Assert.Equal(4, ItemIds(board).Length);
        }

        [Fact]
        public void GetAllItemsWithAndWithoutATypeFilter()
        {
            string board = NewBoard();
            string note = Sticky(board, "a");
            string shape = (string)CreateItems(board, "shape", "{}").Out("Item IDs").Single();
            // Without a filter, items come back in creation order; the shape filter keeps only the
            // shape.
            Assert.Equal(new object[] { note, shape }, ItemIds(board));
            Assert.Equal(new object[] { shape }, ItemIds(board, "shape"));
        }

        [Fact]
        public void GetItem()
        {
            string board = NewBoard();
            string shape = (string)CreateItems(board, "shape",
                "{\"position\":{\"x\":10.0,\"y\":20.0},\"geometry\":{\"width\":100.0,\"height\":50.0}}").Out("Item IDs").Single();
            var c = Gh.Solve(new GetItemComponent(), ("Token", T), ("Board ID", board), ("Item ID", shape));
            Assert.Equal("shape", c.One("Type"));
            // The body's position and geometry come back through four separate number outputs.
            Assert.Equal(new object[] { 10.0, 20.0, 100.0, 50.0 }, new[] { "X", "Y", "Width", "Height" }.Select(o => c.Out(o).Single()));
        }

        [Fact]
        public void DeleteItem()
        {
            string board = NewBoard();
            string keep = Sticky(board, "keep"), gone = Sticky(board, "gone");
            // Only the pressed ID is removed, and the other note stays on the board.
            Gh.Press(Gh.Solve(new DeleteItemComponent(), ("Token", T), ("Board ID", board), ("Item IDs", gone)));
            Assert.Equal(new object[] { keep }, ItemIds(board));
        }

        // ---- Connectors ----

        private static string NewConnector(string board, string start, string end) =>
            (string)Gh.Press(Gh.Solve(new CreateConnectorComponent(), ("Token", T), ("Board ID", board),
                ("Connector JSON", Gh.Solve(new ConnectorJsonComponent(), ("Start Item ID", start), ("End Item ID", end),
                    ("Style JSON", "{\"shape\":\"straight\",\"strokeStyle\":\"dashed\"}")).One("Connector JSON")))).Out("Connector IDs").Single();

        [Fact]
        public void CreateConnector()
        {
            string board = NewBoard();
            // The connector body is written by hand here rather than through
            // ConnectorJsonComponent, and both sticky notes are created inline; the response must
            // echo the ID and the shape.
            var c = Gh.Press(Gh.Solve(new CreateConnectorComponent(), ("Token", T), ("Board ID", board),
                ("Connector JSON", $"{{\"startItem\":{{\"id\":\"{Sticky(board, "a")}\"}},\"endItem\":{{\"id\":\"{Sticky(board, "b")}\"}},\"shape\":\"straight\"}}")));
            var response = JObject.Parse((string)c.Out("Responses").Single());
            Assert.Equal(c.Out("Connector IDs").Single(), (string)response["id"]);
            Assert.Equal("straight", (string)response["shape"]);
        }

        [Fact]
        public void GetConnector()
        {
            string board = NewBoard();
            string a = Sticky(board, "a"), b = Sticky(board, "b");
            // NewConnector passes a dashed strokeStyle through ConnectorJsonComponent.
            // GetConnector must return it under style in the raw Response, along with both end
            // IDs.
            var c = Gh.Solve(new GetConnectorComponent(), ("Token", T), ("Board ID", board), ("Connector ID", NewConnector(board, a, b)));
            Assert.Equal(a, c.One("Start Item ID"));
            Assert.Equal(b, c.One("End Item ID"));
            Assert.Equal("dashed", (string)JObject.Parse(c.One("Response"))["style"]["strokeStyle"]);
        }

        [Fact]
        public void DeleteConnector()
        {
            string board = NewBoard();
            string connector = NewConnector(board, Sticky(board, "a"), Sticky(board, "b"));
            Gh.Press(Gh.Solve(new DeleteConnectorComponent(), ("Token", T), ("Board ID", board), ("Connector IDs", connector)));
            var get = Gh.Solve(new GetConnectorComponent(), ("Token", T), ("Board ID", board), ("Connector ID", connector));
            // Unlike GetBoard, GetConnector reports a missing connector's 404 as a Warning rather
            // than an Error.
            Assert.Contains("404", get.Messages(GH_RuntimeMessageLevel.Warning));
        }

        // ---- Tags ----

        [Fact]
        public void CreateTag()
        {
            // The single Fill Color is paired with each title, which gives two bodies; they go to
            // CreateTag as two Tag JSON values.
            var json = Gh.Solve(new TagJsonComponent(), ("Title", "Urgent"), ("Title", "Later"), ("Fill Color", "blue")).Out("Tag JSON");
            var c = Gh.Press(Gh.Solve(new CreateTagComponent(), new[] { ("Token", (object)T), ("Board ID", NewBoard()) }
                .Concat(json.Select(j => ("Tag JSON", j))).ToArray()));
            Assert.Equal(2, c.Out("Tag IDs").Count);
            // The responses keep the same order as the bodies.
            Assert.Equal(new[] { "Urgent", "Later" }, c.Out("Responses").Select(r => (string)JObject.Parse((string)r)["title"]));
        }

        [Fact]
        public void AttachTag()
        {
            string board = NewBoard();
            string a = Sticky(board, "a"), b = Sticky(board, "b"), tag = NewTag(board, "Urgent");
            // One press tags both notes, and each note then lists the tag's title.
            Attach(board, tag, a, b);
            Assert.Equal(new object[] { "Urgent" }, ItemTags(board, a).Out("Tag Titles"));
            Assert.Equal(new object[] { "Urgent" }, ItemTags(board, b).Out("Tag Titles"));
        }

        [Fact]
        public void DetachTag()
        {
            string board = NewBoard();
            string a = Sticky(board, "a"), tag = NewTag(board, "Urgent");
            Attach(board, tag, a);
            Gh.Press(Gh.Solve(new DetachTagComponent(), ("Token", T), ("Board ID", board), ("Item IDs", a), ("Tag ID", tag)));
            // After the detach, the item has no tag IDs left.
            Assert.Empty(ItemTags(board, a).Out("Tag IDs"));
        }

        [Fact]
        public void GetItemTags()
        {
            string board = NewBoard();
            string a = Sticky(board, "a"), urgent = NewTag(board, "Urgent"), later = NewTag(board, "Later");
            Attach(board, urgent, a);
            Attach(board, later, a);
            var c = ItemTags(board, a);
            // Tags come back in the order they were attached, with IDs and titles matched by
            // index.
            Assert.Equal(new object[] { urgent, later }, c.Out("Tag IDs"));
            Assert.Equal(new object[] { "Urgent", "Later" }, c.Out("Tag Titles"));
        }

        // ---- The error paths the jobs rest on ----

        [Fact]
        public void AWrongOrBlankTokenIsReported()
        {
            // A token the server does not know produces a Status starting with "Error:" and a 401
            // in the Error messages.
            var wrong = Gh.Solve(new MiroAuthComponent(), ("Token", "wrong"));
            Assert.StartsWith("Error:", wrong.One("Status"));
            Assert.Contains("401", wrong.Messages(GH_RuntimeMessageLevel.Error));

            // No request goes out, so neither output is set.
            var blank = Gh.Solve(new MiroAuthComponent(), ("Token", " "));
            // A token made only of whitespace counts as blank, so the exact warning text is what
            // gets checked.
            Assert.Equal("No token provided.", blank.Messages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(blank.Out("Status"));
            Assert.Empty(blank.Out("Base URL"));
        }

        [Fact]
        public void AnUnknownItemTypeSendsNothing()
        {
            string board = NewBoard();
            // An unknown type is rejected before any request is sent, so no IDs come out and the
            // board stays empty.
            var c = CreateItems(board, "bubble", "{}");
            Assert.StartsWith("Unknown item type 'bubble'", c.Messages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(c.Out("Item IDs"));
            Assert.Empty(ItemIds(board));
        }

        [Fact]
        public void AnInvalidBodyInABatchFailsAloneWithItsIndex()
        {
            string board = NewBoard();
            // The bad body in the middle fails on its own: its ID is null, the error names index
            // 1, and the two good items are still created in order.
            var c = CreateItems(board, "text", "{\"data\":{\"content\":\"a\"}}", "not json", "{\"data\":{\"content\":\"c\"}}");
            var ids = c.Out("Item IDs");
            Assert.Null(ids[1]);
            Assert.StartsWith("Item 1:", c.Messages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { ids[0], ids[2] }, ItemIds(board));
        }

        [Fact]
        public void AnUnknownBoardIsReported()
        {
            // An unknown board leaves Name empty and reports the 404 as an Error.
            var get = Gh.Solve(new GetBoardComponent(), ("Token", T), ("Board ID", "no-such-board"));
            Assert.Empty(get.Out("Name"));
            Assert.Contains("404", get.Messages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void WithoutAPressNothingIsSent()
        {
            string board = NewBoard();
            string note = Sticky(board, "a");
            // Solving without a press must not delete anything.
            Gh.Solve(new DeleteItemComponent(), ("Token", T), ("Board ID", board), ("Item IDs", note));
            var create = Gh.Solve(new CreateBoardComponent(), ("Token", T), ("Board Name", "Once"), ("Team ID", MiroApiFixture.TeamId));
            Assert.Empty(create.Out("Board ID"));
            // A press followed by a fresh solution still produces no Board ID here, and the note
            // made at the start is still on the board.
            Gh.Press(create);
            create.ExpireSolution(true);
            Assert.Empty(create.Out("Board ID"));
            Assert.Equal(new object[] { note }, ItemIds(board));
        }
    }
}
