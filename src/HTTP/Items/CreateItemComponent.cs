/*
 * Posts each JSON payload from the Item JSON tree to a board's item endpoint, one request per
 * payload, but only after the button has triggered a solve. The token, board and item type are the
 * first non-null values of their trees, and the type picks the URL segment through TypeToPath.
 * Payloads flagged as image uploads are decoded and sent through the image upload call instead of
 * a plain post. Results go out as two parallel lists, with null in both at the index of any
 * payload that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;

namespace MiroConnect.HTTP.Items
{
    public class CreateItemComponent : ButtonComponent
    {
        public CreateItemComponent()
            : base("Create Item", "CreateItem",
                "Creates one or more Miro board items from a list of JSON payloads. Item type must match the JSON bodies.",
                "MiroConnect", "Items") { }

        public override string ButtonLabel => "Create";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token",      "T",    "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID",   "Board","ID of the board to create the items on.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Item Type",  "Type", "Item type: sticky_note, shape, text, card, frame, or image.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Item JSON",  "J",    "List or tree of request body JSONs from the matching JSON component.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Item IDs",   "IDs", "IDs of the newly created items.", GH_ParamAccess.list);
            pManager.AddTextParameter("Responses",  "R",   "Raw JSON responses from the Miro API.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Maps the item type to its plural path segment. Lookup ignores case, so "Sticky_Note" and
        /// the alias "sticky" both resolve to "sticky_notes". A type missing from this map stops
        /// the solve with an error before any request is sent.
        /// </summary>
        private static readonly Dictionary<string, string> TypeToPath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "sticky_note", "sticky_notes" },
            { "sticky",      "sticky_notes" },
            { "shape",       "shapes" },
            { "text",        "texts" },
            { "card",        "cards" },
            { "frame",       "frames" },
            { "image",       "images" }
        };

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a button press nothing is read or sent, so the outputs stay unset.
            if (!IsTriggered) return;

            var tokenTree   = new GH_Structure<GH_String>();
            var boardTree   = new GH_Structure<GH_String>();
            var typeTree    = new GH_Structure<GH_String>();
            var jsonTree    = new GH_Structure<GH_String>();

            if (!DA.GetDataTree<GH_String>(0, out tokenTree)) return;
            if (!DA.GetDataTree<GH_String>(1, out boardTree)) return;
            if (!DA.GetDataTree<GH_String>(2, out typeTree))  return;
            if (!DA.GetDataTree<GH_String>(3, out jsonTree))  return;

            if (tokenTree.IsEmpty || boardTree.IsEmpty || typeTree.IsEmpty || jsonTree.IsEmpty) return;

            // Only the first non-null value of each of these trees is used, so one token, board
            // and type apply to every payload.
            string token     = tokenTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string board     = boardTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string itemType  = typeTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;

            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(board) ||
                string.IsNullOrWhiteSpace(itemType)) return;

            // Flattens every branch in order and drops null or blank strings, so the outputs
            // follow this flattened order rather than the input tree's paths.
            var jsons = new List<string>();
            foreach (var branch in jsonTree.Branches)
                foreach (var g in branch)
                    if (g != null && !string.IsNullOrWhiteSpace(g.Value))
                        jsons.Add(g.Value);

            if (jsons.Count == 0) return;

            if (!TypeToPath.TryGetValue(itemType, out string typePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Unknown item type '{itemType}'. Use: sticky_note, shape, text, card, frame, image.");
                return;
            }

            // The board ID is escaped as a single segment, so a '/' in it becomes %2F. For
            // example, board b1 with type "text" gives /boards/b1/texts.
            string path     = $"/boards/{Uri.EscapeDataString(board)}/{typePath}";
            var    ids      = new List<string>();
            var    responses = new List<string>();

            foreach (var json in jsons)
            {
                try
                {
                    string response;

                    var parsed = JObject.Parse(json);

                    // Check if this is an image upload
                    if (parsed["_imageUpload"]?.Value<bool>() == true)
                    {
                        // An image payload carries its bytes as base64 in _data. A missing _data
                        // or invalid base64 throws and falls into the catch, which gives nulls for
                        // this index; _mime defaults to image/png.
                        byte[] fileBytes = Convert.FromBase64String(parsed["_data"].ToString());
                        string mime      = parsed["_mime"]?.ToString() ?? "image/png";

                        // Strip internal keys for metadata
                        var meta = new JObject();
                        if (parsed["position"] != null) meta["position"] = parsed["position"];
                        if (parsed["geometry"] != null) meta["geometry"] = parsed["geometry"];
                        if (parsed["parent"]   != null) meta["parent"]   = parsed["parent"];

                        // Metadata is sent only when at least one of position, geometry or parent
                        // is present, otherwise null is passed. The underscore keys are never
                        // forwarded.
                        response = MiroClient.PostImageUpload(token, path, fileBytes, mime,
                            meta.Count > 0 ? meta.ToString(Newtonsoft.Json.Formatting.None) : null);
                    }
                    else
                    {
                        response = MiroClient.Post(token, path, json);
                    }

                    // Both branches reach this point. The created item's id is read from the
                    // response, and null is recorded when the response has no id field.
                    var createdItem = JObject.Parse(response);
                    ids.Add(createdItem["id"]?.ToString());
                    responses.Add(response);
                }
                catch (Exception ex)
                {
                    // Each payload appends exactly one entry on either path, so ids.Count is the
                    // zero-based index of the failing payload; for example, the third payload
                    // reports "Item 2". The paired nulls keep IDs and Responses aligned.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Item {ids.Count}: {ex.Message}");
                    ids.Add(null);
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, ids);
            DA.SetDataList(1, responses);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_CreateItem;
        public override Guid ComponentGuid => new Guid("c4d5e6f7-a8b9-4c0d-1e2f-3a4b5c6d7e8f");
    }
}
