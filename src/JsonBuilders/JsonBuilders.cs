/*
 * Builds the JSON strings that flow between the plugin's components: style builders emit flat
 * objects of non-blank or positive fields, SharedBuilders.BuildGeometry and BuildParent emit small
 * geometry and parent objects, and the body builders parse those strings back and arrange them
 * into request bodies under data, position, geometry, style and parent. Values travel between
 * components as compact strings, so each body builder reparses its inputs with JObject.Parse,
 * which throws on text that is not a JSON object. Blank strings are skipped in the style builders
 * and for most data fields, so an unset input leaves its key out.
 */
using System;
using Newtonsoft.Json.Linq;

// Shared JSON builder helpers used by all components.

namespace MiroConnect.JsonBuilders
{
    // -------------------------------------------------------------------------
    // ShapeBuilders
    // -------------------------------------------------------------------------
    public static class ShapeBuilders
    {
        /// <summary>
        /// Blank colors and a width or font size of zero or less are left out. Numbers are written
        /// as invariant-culture strings, so width 2.5 becomes "2.5" even where the machine's
        /// culture uses a comma, and ("#ffffff","#1a1a1a",2.0,14) gives
        /// {"fillColor":"#ffffff","borderColor":"#1a1a1a","borderWidth":"2","fontSize":"14"}.
        /// </summary>
        public static string BuildShapeStyle(string fillColor, string strokeColor,
            double strokeWidth, int fontSize)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(fillColor))
                obj["fillColor"] = fillColor;
            if (!string.IsNullOrWhiteSpace(strokeColor))
                obj["borderColor"] = strokeColor;
            if (strokeWidth > 0)
                obj["borderWidth"] = strokeWidth.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (fontSize > 0)
                obj["fontSize"] = fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Data is always written, as {} when shape and content are blank; ApplyGeometry adds
        /// position, width, height and any non-zero rotation, and a non-blank style string is
        /// parsed and nested whole under style.
        /// </summary>
        public static string BuildShapeBody(string shape, string content, string geometryJson,
            string styleJson, string parentJson)
        {
            var body = new JObject();

            var data = new JObject();
            if (!string.IsNullOrWhiteSpace(shape)) data["shape"] = shape;
            if (!string.IsNullOrWhiteSpace(content)) data["content"] = content;
            body["data"] = data;

            SharedBuilders.ApplyGeometry(body, geometryJson);

            if (!string.IsNullOrWhiteSpace(styleJson))
                body["style"] = JObject.Parse(styleJson);

            SharedBuilders.ApplyParent(body, parentJson);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // StickyNoteBuilders
    // -------------------------------------------------------------------------
    public static class StickyNoteBuilders
    {
        /// <summary>
        /// Same pattern as the shape style: blank strings and a font size of zero or less are
        /// skipped, and the size goes out as a string such as "14".
        /// </summary>
        public static string BuildStickyNoteStyle(string fillColor, string textAlign, int fontSize)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(fillColor))
                obj["fillColor"] = fillColor;
            if (!string.IsNullOrWhiteSpace(textAlign))
                obj["textAlign"] = textAlign;
            if (fontSize > 0)
                obj["fontSize"] = fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Sticky notes get width only, with position centred on the geometry's x and y; the steps
        /// match ApplyGeometryWidthOnly but are written out here.
        /// </summary>
        public static string BuildStickyNoteBody(string content, string geometryJson,
            string styleJson, string parentJson)
        {
            var body = new JObject();

            var data = new JObject();
            if (!string.IsNullOrWhiteSpace(content)) data["content"] = content;
            body["data"] = data;

            if (!string.IsNullOrWhiteSpace(geometryJson))
            {
                var g = JObject.Parse(geometryJson);
                // Height and rotation from the geometry JSON are dropped here; only width is kept.
                body["geometry"] = new JObject { ["width"] = g["width"] };
                body["position"] = new JObject { ["x"] = g["x"], ["y"] = g["y"], ["origin"] = "center" };
            }

            if (!string.IsNullOrWhiteSpace(styleJson))
                body["style"] = JObject.Parse(styleJson);

            SharedBuilders.ApplyParent(body, parentJson);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // TextBuilders
    // -------------------------------------------------------------------------
    public static class TextBuilders
    {
        /// <summary>
        /// Keys appear only for non-blank fill, family and alignment and a positive font size; the
        /// font family is passed through as given, such as the preset value "arial".
        /// </summary>
        public static string BuildTextStyle(string fillColor, string fontFamily,
            int fontSize, string textAlign)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(fillColor))
                obj["fillColor"] = fillColor;
            if (!string.IsNullOrWhiteSpace(fontFamily))
                obj["fontFamily"] = fontFamily;
            if (fontSize > 0)
                obj["fontSize"] = fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (!string.IsNullOrWhiteSpace(textAlign))
                obj["textAlign"] = textAlign;

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Text bodies use ApplyGeometryWidthOnly, so a geometry string's height and rotation never
        /// reach the body.
        /// </summary>
        public static string BuildTextBody(string content, string geometryJson,
            string styleJson, string parentJson)
        {
            var body = new JObject();

            var data = new JObject();
            if (!string.IsNullOrWhiteSpace(content)) data["content"] = content;
            body["data"] = data;

            SharedBuilders.ApplyGeometryWidthOnly(body, geometryJson);

            if (!string.IsNullOrWhiteSpace(styleJson))
                body["style"] = JObject.Parse(styleJson);

            SharedBuilders.ApplyParent(body, parentJson);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // ImageBuilders
    // -------------------------------------------------------------------------
    public static class ImageBuilders
    {
        /// <summary>
        /// The URL goes under data.url when non-blank; geometry is reduced to width and a centred
        /// position, and there is no style section.
        /// </summary>
        public static string BuildImageBody(string imageUrl, string geometryJson, string parentJson)
        {
            var body = new JObject();

            var data = new JObject();
            if (!string.IsNullOrWhiteSpace(imageUrl)) data["url"] = imageUrl;
            body["data"] = data;

            SharedBuilders.ApplyGeometryWidthOnly(body, geometryJson);
            SharedBuilders.ApplyParent(body, parentJson);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Builds a marker object, not an item body: _imageUpload is true, _mime falls back to
        /// "image/png" when null, position, width and parent are placed as in an image body, and
        /// the bytes go as base64 under _data. Convert.ToBase64String throws on null bytes, so
        /// imageBytes must be set; geometry and parent are written first, so they precede the data
        /// in the string.
        /// </summary>
        public static string BuildImageUploadSentinel(byte[] imageBytes, string mimeType,
            string geometryJson, string parentJson)
        {
            var body = new JObject { ["_imageUpload"] = true };
            body["_mime"] = mimeType ?? "image/png";

            SharedBuilders.ApplyGeometryWidthOnly(body, geometryJson);
            SharedBuilders.ApplyParent(body, parentJson);

            // Embed base64 so the body string is self-contained through Grasshopper.
            body["_data"] = Convert.ToBase64String(imageBytes);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // FrameBuilders
    // -------------------------------------------------------------------------
    public static class FrameBuilders
    {
        /// <summary>
        /// Each color is included only when non-blank; there is no width or other numeric field.
        /// </summary>
        public static string BuildFrameStyle(string fillColor, string borderColor)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(fillColor))
                obj["fillColor"] = fillColor;
            if (!string.IsNullOrWhiteSpace(borderColor))
                obj["borderColor"] = borderColor;

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Data always carries type freeform and format custom, plus title when given; geometry
        /// includes height and any non-zero rotation, and no parent key is ever written.
        /// </summary>
        public static string BuildFrameBody(string title, string geometryJson, string styleJson)
        {
            var body = new JObject();

            var data = new JObject { ["type"] = "freeform", ["format"] = "custom" };
            if (!string.IsNullOrWhiteSpace(title)) data["title"] = title;
            body["data"] = data;

            SharedBuilders.ApplyGeometry(body, geometryJson);

            if (!string.IsNullOrWhiteSpace(styleJson))
                body["style"] = JObject.Parse(styleJson);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // TagBuilders
    // -------------------------------------------------------------------------
    public static class TagBuilders
    {
        /// <summary>
        /// Produces a flat object with no data wrapper: title and fillColor sit at the top level,
        /// each only when non-blank, and both blank gives {}.
        /// </summary>
        public static string BuildTagBody(string title, string fillColor)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(title))
                obj["title"] = title;
            if (!string.IsNullOrWhiteSpace(fillColor))
                obj["fillColor"] = fillColor;

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // CardBuilders
    // -------------------------------------------------------------------------
    public static class CardBuilders
    {
        /// <summary>
        /// The color goes under cardTheme; a blank color yields {}.
        /// </summary>
        public static string BuildCardStyle(string cardColor)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(cardColor))
                obj["cardTheme"] = cardColor;

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Title, description and due date go under data; geometry, style and parent are placed as
        /// BuildShapeBody places them.
        /// </summary>
        public static string BuildCardBody(string title, string description, string dueDate,
            string geometryJson, string styleJson, string parentJson)
        {
            var body = new JObject();

            var data = new JObject();
            if (!string.IsNullOrWhiteSpace(title)) data["title"] = title;
            if (!string.IsNullOrWhiteSpace(description)) data["description"] = description;
            // The due date is copied as given text with no format check.
            if (!string.IsNullOrWhiteSpace(dueDate)) data["dueDate"] = dueDate;
            body["data"] = data;

            SharedBuilders.ApplyGeometry(body, geometryJson);

            if (!string.IsNullOrWhiteSpace(styleJson))
                body["style"] = JObject.Parse(styleJson);

            SharedBuilders.ApplyParent(body, parentJson);

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // ConnectorBuilders
    // -------------------------------------------------------------------------
    public static class ConnectorBuilders
    {
        /// <summary>
        /// Line style values treated as routings; any other non-blank value, such as "dashed", is
        /// treated as a dash pattern.
        /// </summary>
        private static readonly string[] Routings = { "curved", "elbowed", "straight" };

        /// <summary>
        /// lineStyle is either a routing value, kept as "shape", or a dash pattern, kept as
        /// "strokeStyle". Blanks and a width of zero or less are left out, and the width goes out
        /// as a string in the invariant culture, as in the other style builders.
        /// </summary>
        public static string BuildConnectorStyle(string lineStyle, string strokeColor, double strokeWidth)
        {
            var obj = new JObject();
            if (!string.IsNullOrWhiteSpace(lineStyle))
            {
                // Matching ignores case, but the value is stored as typed, so "Curved" lands under
                // shape as "Curved".
                bool routing = Array.Exists(Routings, r => string.Equals(r, lineStyle, StringComparison.OrdinalIgnoreCase));
                obj[routing ? "shape" : "strokeStyle"] = lineStyle;
            }
            if (!string.IsNullOrWhiteSpace(strokeColor))
                obj["strokeColor"] = strokeColor;
            if (strokeWidth > 0)
                obj["strokeWidth"] = strokeWidth.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// The API takes the routing at the top of the body, so a "shape" in the style JSON is
        /// lifted out of it; the rest of the style goes under style.
        /// </summary>
        public static string BuildConnectorBody(string startItemId, string endItemId, string styleJson)
        {
            // Both item ids are written even when null or blank; they are not checked here.
            var body = new JObject
            {
                ["startItem"] = new JObject { ["id"] = startItemId },
                ["endItem"] = new JObject { ["id"] = endItemId }
            };

            if (!string.IsNullOrWhiteSpace(styleJson))
            {
                var style = JObject.Parse(styleJson);
                // Example: style {"shape":"elbowed","strokeColor":"#1a1a1a"} gives body shape
                // "elbowed" and style {"strokeColor":"#1a1a1a"}; a style holding only shape leaves
                // no style key, because Count is then zero.
                if (style["shape"] != null)
                {
                    body["shape"] = style["shape"];
                    style.Remove("shape");
                }
                if (style.Count > 0)
                    body["style"] = style;
            }

            return body.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    // -------------------------------------------------------------------------
    // SharedBuilders — geometry and parent helpers shared across builder classes
    // -------------------------------------------------------------------------
    public static class SharedBuilders
    {
        /// <summary>
        /// Unlike the style builders, the five values are written as JSON numbers, not strings;
        /// this is the geometry string the body builders later parse.
        /// </summary>
        public static string BuildGeometry(double x, double y, double width, double height, double rotation)
        {
            var obj = new JObject
            {
                ["x"] = x,
                ["y"] = y,
                ["width"] = width,
                ["height"] = height,
                ["rotation"] = rotation
            };
            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// The frame id is written as given, even when null, giving a parent string that
        /// ApplyParent nests whole under parent.
        /// </summary>
        public static string BuildParent(string frameId)
        {
            var obj = new JObject { ["id"] = frameId };
            return obj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Splits a geometry string into position, centred on x and y, and geometry with width,
        /// height and rotation. Tracing (100,50,200,120,0): position {x:100,y:50,origin:center},
        /// geometry {width:200,height:120}, with rotation left out because it is zero; a blank
        /// string leaves the body untouched.
        /// </summary>
        public static void ApplyGeometry(JObject body, string geometryJson)
        {
            if (string.IsNullOrWhiteSpace(geometryJson)) return;

            var g = JObject.Parse(geometryJson);
            body["position"] = new JObject { ["x"] = g["x"], ["y"] = g["y"], ["origin"] = "center" };
            var geom = new JObject { ["width"] = g["width"], ["height"] = g["height"] };
            // The cast throws when rotation is present but not convertible to a number, so
            // geometry should hold numbers as BuildGeometry writes them.
            if (g["rotation"] != null && (double)g["rotation"] != 0)
                geom["rotation"] = g["rotation"];
            body["geometry"] = geom;
        }

        /// <summary>
        /// Like ApplyGeometry, but only width is copied into geometry; height and rotation are
        /// ignored, which is what text and image bodies use.
        /// </summary>
        public static void ApplyGeometryWidthOnly(JObject body, string geometryJson)
        {
            if (string.IsNullOrWhiteSpace(geometryJson)) return;

            var g = JObject.Parse(geometryJson);
            body["position"] = new JObject { ["x"] = g["x"], ["y"] = g["y"], ["origin"] = "center" };
            body["geometry"] = new JObject { ["width"] = g["width"] };
        }

        /// <summary>
        /// The parent string is parsed and nested whole, so any keys besides id pass through; blank
        /// input writes no parent.
        /// </summary>
        public static void ApplyParent(JObject body, string parentJson)
        {
            if (string.IsNullOrWhiteSpace(parentJson)) return;
            body["parent"] = JObject.Parse(parentJson);
        }
    }
}
