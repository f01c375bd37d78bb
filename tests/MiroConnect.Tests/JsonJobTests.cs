/*
 * Checks the components that build request bodies, styles and preset value lists, none of which
 * touches the network. Each test solves one component through Gh.Solve with named inputs and
 * compares the output text or the parsed JSON. The item builders split a Position JSON: x and y go
 * under position with origin center, while width, height and rotation go under geometry, and some
 * item types keep only the width. Style builders drop blank and non-positive values. When inputs
 * have lists of different lengths, the shorter lists repeat their last value, and numbers are
 * written in invariant form whatever the thread culture.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using MiroConnect.JSON.Geometry;
using MiroConnect.JSON.Items;
using MiroConnect.JSON.Style;
using MiroConnect.Presets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiroConnect.Tests
{
    /// <summary>
    /// The Geometry, Items JSON, Style and Presets jobs, each run as the host runs it.
    /// </summary>
    public class JsonJobTests
    {
        /// <summary>
        /// Gives x 10, y 20, a size of 100 by 50 and rotation 0; this is the shared input for the
        /// item builders.
        /// </summary>
        private const string Pos = "{\"x\":10.0,\"y\":20.0,\"width\":100.0,\"height\":50.0,\"rotation\":0.0}";
        /// <summary>
        /// Shows what Pos becomes inside every item body: size and rotation are removed and origin
        /// center is added.
        /// </summary>
        private const string PosJson = "\"position\":{\"x\":10.0,\"y\":20.0,\"origin\":\"center\"}";

        // ---- Geometry ----

        [Fact]
        public void Position()
        {
            // All five numbers are written with a decimal point, even whole values such as 10.0.
            var c = Gh.Solve(new PositionComponent(), ("X", 10.0), ("Y", 20.0), ("Width", 100.0), ("Height", 50.0), ("Rotation", 15.0));
            Assert.Equal("{\"x\":10.0,\"y\":20.0,\"width\":100.0,\"height\":50.0,\"rotation\":15.0}", c.One("Position JSON"));
        }

        [Fact]
        public void Offset()
        {
            // The offsets add to x and y: 10 + 5 = 15 and 20 + (-5) = 15, while size and rotation
            // pass through unchanged.
            var c = Gh.Solve(new OffsetComponent(), ("Position JSON", Pos), ("X Offset", 5.0), ("Y Offset", -5.0));
            Assert.Equal("{\"x\":15.0,\"y\":15.0,\"width\":100.0,\"height\":50.0,\"rotation\":0.0}", c.One("Position JSON"));
        }

        [Fact]
        public void Grid()
        {
            var cells = Gh.Solve(new GridComponent(), ("Count", 5), ("Items Per Row", 4)).Out("Position JSON")
                .Select(j => JObject.Parse((string)j)).ToList();
            Assert.Equal(5, cells.Count);
            // Cells are spaced 220 apart, so cell 1 sits at (220, 0). Cell 4 is the fifth cell,
            // which wraps to the start of the second row at (0, 220).
            Assert.Equal(new[] { 220.0, 0.0 }, new[] { (double)cells[1]["x"], (double)cells[1]["y"] });
            Assert.Equal(new[] { 0.0, 220.0 }, new[] { (double)cells[4]["x"], (double)cells[4]["y"] });
        }

        [Fact]
        public void Parent()
        {
            // The whitespace-only ID is skipped, so three inputs give two Parent JSON values.
            var c = Gh.Solve(new ParentComponent(), ("Frame IDs", "f1"), ("Frame IDs", " "), ("Frame IDs", "f2"));
            Assert.Equal(new object[] { "{\"id\":\"f1\"}", "{\"id\":\"f2\"}" }, c.Out("Parent JSON"));

            var blank = Gh.Solve(new ParentComponent(), ("Frame IDs", ""));
            // When every ID is blank there is no output, only a warning.
            Assert.Empty(blank.Out("Parent JSON"));
            Assert.Equal("No frame IDs provided.", blank.Messages(GH_RuntimeMessageLevel.Warning));
        }

        // ---- Items JSON ----

        [Fact]
        public void CardJson()
        {
            var c = Gh.Solve(new CardJsonComponent(), ("Title", "Plan"), ("Description", "Do it"), ("Due Date", "2026-12-31"),
                ("Position JSON", Pos), ("Style JSON", "{\"cardTheme\":\"#2d9bf0\"}"), ("Parent JSON", "{\"id\":\"f1\"}"));
            // Card data holds the title, description and due date; geometry gets both width and
            // height, and the Style and Parent JSON are copied as given.
            Assert.Equal("{\"data\":{\"title\":\"Plan\",\"description\":\"Do it\",\"dueDate\":\"2026-12-31\"}," + PosJson +
                ",\"geometry\":{\"width\":100.0,\"height\":50.0},\"style\":{\"cardTheme\":\"#2d9bf0\"},\"parent\":{\"id\":\"f1\"}}",
                c.One("Item JSON"));
        }

        [Fact]
        public void ConnectorJson()
        {
            // One start ID meets two end IDs, so the start is repeated and two bodies come out.
            // The shape is lifted out of the style to the top level, and the rest stays under
            // style.
            var c = Gh.Solve(new ConnectorJsonComponent(), ("Start Item ID", "1"), ("End Item ID", "2"), ("End Item ID", "3"),
                ("Style JSON", "{\"shape\":\"elbowed\",\"strokeColor\":\"#1a1a1a\"}"));
            Assert.Equal(new object[]
            {
                "{\"startItem\":{\"id\":\"1\"},\"endItem\":{\"id\":\"2\"},\"shape\":\"elbowed\",\"style\":{\"strokeColor\":\"#1a1a1a\"}}",
                "{\"startItem\":{\"id\":\"1\"},\"endItem\":{\"id\":\"3\"},\"shape\":\"elbowed\",\"style\":{\"strokeColor\":\"#1a1a1a\"}}"
            }, c.Out("Connector JSON"));
        }

        [Fact]
        public void FrameJson()
        {
            var c = Gh.Solve(new FrameJsonComponent(), ("Title", "Zone"), ("Position JSON", Pos), ("Style JSON", "{\"fillColor\":\"#ffffff\"}"));
            // Frame data always carries type freeform and format custom next to the title.
            Assert.Equal("{\"data\":{\"type\":\"freeform\",\"format\":\"custom\",\"title\":\"Zone\"}," + PosJson +
                ",\"geometry\":{\"width\":100.0,\"height\":50.0},\"style\":{\"fillColor\":\"#ffffff\"}}", c.One("Item JSON"));
        }

        [Fact]
        public void ImageJson()
        {
            var c = Gh.Solve(new ImageJsonComponent(), ("Image URL", "https://example.com/a.png"), ("Position JSON", Pos));
            // A URL image keeps only the width in geometry; the height from Pos is dropped.
            Assert.Equal("{\"data\":{\"url\":\"https://example.com/a.png\"}," + PosJson + ",\"geometry\":{\"width\":100.0}}", c.One("Item JSON"));
        }

        [Fact]
        public void ShapeJson()
        {
            var c = Gh.Solve(new ShapeJsonComponent(), ("Shape Type", "circle"), ("Content", "Hi"), ("Position JSON", Pos),
                ("Style JSON", "{\"fillColor\":\"#ffffff\"}"));
            Assert.Equal("{\"data\":{\"shape\":\"circle\",\"content\":\"Hi\"}," + PosJson +
                ",\"geometry\":{\"width\":100.0,\"height\":50.0},\"style\":{\"fillColor\":\"#ffffff\"}}", c.One("Item JSON"));
        }

        [Fact]
        public void StickyNoteJsonGetsOnlyAWidth()
        {
            // Sticky notes keep only the width, so the rotation of 30 is dropped along with the
            // height; here geometry appears before position in the text.
            var c = Gh.Solve(new StickyNoteJsonComponent(), ("Content", "Hello"),
                ("Position JSON", "{\"x\":10.0,\"y\":20.0,\"width\":100.0,\"height\":50.0,\"rotation\":30.0}"),
                ("Style JSON", "{\"fillColor\":\"cyan\"}"), ("Parent JSON", "{\"id\":\"f1\"}"));
            Assert.Equal("{\"data\":{\"content\":\"Hello\"},\"geometry\":{\"width\":100.0}," + PosJson +
                ",\"style\":{\"fillColor\":\"cyan\"},\"parent\":{\"id\":\"f1\"}}", c.One("Item JSON"));
        }

        [Fact]
        public void TagJson()
        {
            // The single Fill Color is repeated for each of the two titles.
            var c = Gh.Solve(new TagJsonComponent(), ("Title", "Urgent"), ("Title", "Later"), ("Fill Color", "blue"));
            Assert.Equal(new object[] { "{\"title\":\"Urgent\",\"fillColor\":\"blue\"}", "{\"title\":\"Later\",\"fillColor\":\"blue\"}" },
                c.Out("Tag JSON"));
        }

        [Fact]
        public void TextJson()
        {
            var c = Gh.Solve(new TextJsonComponent(), ("Content", "Note"), ("Position JSON", Pos), ("Style JSON", "{\"fontSize\":\"14\"}"));
            // Text keeps only the width, the same as images.
            Assert.Equal("{\"data\":{\"content\":\"Note\"}," + PosJson + ",\"geometry\":{\"width\":100.0},\"style\":{\"fontSize\":\"14\"}}",
                c.One("Item JSON"));
        }

        // ---- Style ----

        [Fact]
        public void CardStyle() =>
            Assert.Equal("{\"cardTheme\":\"#ff5c74\"}", Gh.Solve(new CardStyleComponent(), ("Card Color", "#ff5c74")).One("Style JSON"));

        [Fact]
        public void ConnectorStyle()
        {
            // With no inputs the defaults apply: a curved shape, a stroke color and a width of
            // "2", with numbers written as strings.
            Assert.Equal("{\"shape\":\"curved\",\"strokeColor\":\"#1a1a1a\",\"strokeWidth\":\"2\"}",
                Gh.Solve(new ConnectorStyleComponent()).One("Style JSON"));
            // Setting Line Style adds strokeStyle and leaves out the default shape.
            Assert.Equal("{\"strokeStyle\":\"dashed\",\"strokeColor\":\"#1a1a1a\",\"strokeWidth\":\"2\"}",
                Gh.Solve(new ConnectorStyleComponent(), ("Line Style", "dashed")).One("Style JSON"));
        }

        [Fact]
        public void FrameStyle() =>
            Assert.Equal("{\"fillColor\":\"#ffffff\",\"borderColor\":\"#1a1a1a\"}", Gh.Solve(new FrameStyleComponent()).One("Style JSON"));

        [Fact]
        public void ShapeStyle() =>
            Assert.Equal("{\"fillColor\":\"#ffffff\",\"borderColor\":\"#1a1a1a\",\"borderWidth\":\"2\",\"fontSize\":\"14\"}",
                Gh.Solve(new ShapeStyleComponent()).One("Style JSON"));

        [Fact]
        public void StickyNoteStyle() =>
            Assert.Equal("{\"fillColor\":\"pink\",\"textAlign\":\"center\",\"fontSize\":\"14\"}",
                Gh.Solve(new StickyNoteStyleComponent(), ("Fill Color", "pink")).One("Style JSON"));

        [Fact]
        public void TextStyle() =>
            Assert.Equal("{\"fillColor\":\"transparent\",\"fontFamily\":\"roboto\",\"fontSize\":\"20\",\"textAlign\":\"left\"}",
                Gh.Solve(new TextStyleComponent(), ("Font Family", "roboto"), ("Font Size", 20), ("Text Align", "left")).One("Style JSON"));

        // ---- Presets ----

        [Theory]
        [InlineData(typeof(CardColorPresetComponent), "Card Color", 10, "Blue", "#2d9bf0")]
        [InlineData(typeof(FontFamilyPresetComponent), "Font Family", 10, "Open Sans", "open_sans")]
        [InlineData(typeof(ShapeTypePresetComponent), "Shape Type", 18, "Round Rectangle", "round_rectangle")]
        [InlineData(typeof(StickyNoteColorPresetComponent), "Sticky Note Color", 16, "Light Yellow", "light_yellow")]
        [InlineData(typeof(StrokeStylePresetComponent), "Stroke Style", 3, "Solid", "normal")]
        public void ValueList(Type type, string name, int count, string item, string value)
        {
            // Each preset is built from its type. The test checks the list's name, its item count
            // and the value behind one display name; for example, Solid maps to normal.
            var list = (GH_ValueList)Activator.CreateInstance(type);
            Assert.Equal(name, list.Name);
            Assert.Equal(count, list.ListItems.Count);
            Assert.Equal(value, list.ListItems.Single(i => i.Name == item).Value.ScriptVariable());
        }

        // ---- The rules the jobs rest on ----

        [Fact]
        public void StylesLeaveOutBlanksAndNonPositiveSizes()
        {
            // Empty and whitespace colors, a zero stroke width and a negative font size are all
            // left out, which leaves an empty object.
            Assert.Equal("{}", Gh.Solve(new ShapeStyleComponent(), ("Fill Color", ""), ("Stroke Color", " "),
                ("Stroke Width", 0.0), ("Font Size", -1)).One("Style JSON"));
            // A blank Line Style drops both strokeStyle and shape, and -2 drops strokeWidth; only
            // the default stroke color remains.
            Assert.Equal("{\"strokeColor\":\"#1a1a1a\"}",
                Gh.Solve(new ConnectorStyleComponent(), ("Line Style", ""), ("Stroke Width", -2.0)).One("Style JSON"));
            Assert.Equal("{}", Gh.Solve(new CardStyleComponent(), ("Card Color", "")).One("Style JSON"));
        }

        [Fact]
        public void NumbersGoOutAsInvariantText()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2.5 as 2,5, so this culture reveals any number formatted with the
            // thread culture; the finally block restores the culture for later tests on this
            // thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Contains("\"borderWidth\":\"2.5\"", Gh.Solve(new ShapeStyleComponent(), ("Stroke Width", 2.5)).One("Style JSON"));
                Assert.Contains("\"strokeWidth\":\"1.5\"", Gh.Solve(new ConnectorStyleComponent(), ("Stroke Width", 1.5)).One("Style JSON"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ShortListsRepeatTheirLastItem()
        {
            // Three contents, two styles and one position: the third body reuses the second style,
            // and every body uses the single position.
            var bodies = Gh.Solve(new TextJsonComponent(), ("Content", "a"), ("Content", "b"), ("Content", "c"),
                ("Position JSON", Pos), ("Style JSON", "{\"fontSize\":\"10\"}"), ("Style JSON", "{\"fontSize\":\"20\"}"))
                .Out("Item JSON").Select(j => JObject.Parse((string)j)).ToList();
            Assert.Equal(new[] { "a", "b", "c" }, bodies.Select(b => (string)b["data"]["content"]));
            Assert.Equal(new[] { "10", "20", "20" }, bodies.Select(b => (string)b["style"]["fontSize"]));
            Assert.All(bodies, b => Assert.Equal(10.0, (double)b["position"]["x"]));
        }

        [Fact]
        public void RotationIsDroppedAtZero()
        {
            // The second position has a rotation of 30. Rotation 0 is left out of geometry while
            // 30 is kept, and with no Shape Type given the shape is rectangle.
            var bodies = Gh.Solve(new ShapeJsonComponent(), ("Position JSON", Pos), ("Position JSON", Pos.Replace("\"rotation\":0.0", "\"rotation\":30.0")))
                .Out("Item JSON").Select(j => JObject.Parse((string)j)).ToList();
            Assert.Null(bodies[0]["geometry"]["rotation"]);
            Assert.Equal(30.0, (double)bodies[1]["geometry"]["rotation"]);
            Assert.Equal("rectangle", (string)bodies[0]["data"]["shape"]);
        }

        [Fact]
        public void ImageUploadMarkerFromABitmapAndFromAFile()
        {
            // The file name has an upper-case .JPG extension, and the test expects image/jpeg for
            // it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".JPG");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            try
            {
                // Index 0 has a Bitmap, so its File Path is ignored; index 1 has a null Bitmap, so
                // its file is used; the single URL loses to both.
                var bodies = Gh.Solve(new ImageJsonComponent(), ("Bitmap", new Bitmap(2, 3)), ("Bitmap", null),
                    ("File Path", "unused"), ("File Path", file), ("Image URL", "https://example.com/a.png"))
                    .Out("Item JSON").Select(j => JObject.Parse((string)j)).ToList();

                // Upload bodies carry the _imageUpload, _mime and _data fields, with _data in
                // base64. A Bitmap is encoded as PNG, so decoding it gives back a 2 by 3 image.
                Assert.True((bool)bodies[0]["_imageUpload"]);
                Assert.Equal("image/png", (string)bodies[0]["_mime"]);
                using (var png = new Bitmap(new MemoryStream(Convert.FromBase64String((string)bodies[0]["_data"]))))
                    Assert.Equal(new Size(2, 3), png.Size);

                // Bitmap before file path, file path before URL.
                Assert.Equal("image/jpeg", (string)bodies[1]["_mime"]);
                // A file's bytes are passed through unchanged.
                Assert.Equal(new byte[] { 1, 2, 3 }, Convert.FromBase64String((string)bodies[1]["_data"]));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AMissingImageFileGivesANullEntryAndAnError()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // Two positions make two entries, and both use the one missing file path. The URL does
            // not take its place, so both entries are null and each error starts with its index.
            var c = Gh.Solve(new ImageJsonComponent(), ("File Path", missing), ("Image URL", "https://example.com/a.png"),
                ("Position JSON", Pos), ("Position JSON", Pos));
            var bodies = c.Out("Item JSON");
            Assert.Null(bodies[0]);
            Assert.Null(bodies[1]);
            Assert.Equal($"[0] File not found: {missing}\n[1] File not found: {missing}", c.Messages(GH_RuntimeMessageLevel.Error));

            // When no image source is given at all, the component gives a warning rather than an
            // error.
            var none = Gh.Solve(new ImageJsonComponent());
            Assert.Equal("Provide an Image URL, File Path, or Bitmap.", none.Messages(GH_RuntimeMessageLevel.Warning));
        }
    }
}
