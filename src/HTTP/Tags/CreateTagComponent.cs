/*
 * Creates tags on a board by posting each JSON body from the Tag JSON tree to the board's tags
 * path, one request per body, once the button has triggered a solve. The token and board are the
 * first non-null values of their trees. Each response is parsed for the new tag's id. The ID and
 * response lists stay index-aligned, with null in both for a failed body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;

namespace MiroConnect.HTTP.Tags
{
    public class CreateTagComponent : ButtonComponent
    {
        public CreateTagComponent()
            : base("Create Tag", "CreateTag",
                "Creates one or more Miro tags on a board.",
                "MiroConnect", "Tags") { }

        public override string ButtonLabel => "Create";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board to create the tags on.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Tag JSON", "J", "List or tree of request body JSONs from the Tag JSON component.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Tag IDs",   "IDs", "IDs of the newly created tags.", GH_ParamAccess.list);
            pManager.AddTextParameter("Responses", "R",   "Raw JSON responses from the Miro API.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!IsTriggered) return;

            var tokenTree   = new GH_Structure<GH_String>();
            var boardTree   = new GH_Structure<GH_String>();
            var jsonTree    = new GH_Structure<GH_String>();

            // Any unreadable or empty input tree ends the solve before any request, leaving the
            // outputs unset.
            if (!DA.GetDataTree<GH_String>(0, out tokenTree) || tokenTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(1, out boardTree) || boardTree.IsEmpty)  return;
            if (!DA.GetDataTree<GH_String>(2, out jsonTree)  || jsonTree.IsEmpty)   return;

            string token = tokenTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string board = boardTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(board)) return;

            // Bodies are collected in branch order with null and blank entries dropped. They are
            // posted as they are, without checking that they are JSON.
            var jsons = new List<string>();
            foreach (var branch in jsonTree.Branches)
                foreach (var g in branch)
                    if (g != null && !string.IsNullOrWhiteSpace(g.Value))
                        jsons.Add(g.Value);

            if (jsons.Count == 0) return;

            // Every body goes to the same path. The board ID is escaped so that characters such as
            // '/' cannot split it into extra segments.
            string path     = $"/boards/{Uri.EscapeDataString(board)}/tags";
            var tagIds   = new List<string>();
            var responses = new List<string>();

            foreach (var json in jsons)
            {
                try
                {
                    string response = MiroClient.Post(token, path, json);
                    // A response that does not parse as a JSON object throws here, so that body is
                    // reported as failed, with nulls in both lists.
                    var    parsed   = JObject.Parse(response);
                    tagIds.Add(parsed["id"]?.ToString());
                    responses.Add(response);
                }
                catch (Exception ex)
                {
                    // tagIds.Count equals the zero-based index of the current body; for example, a
                    // failure on the first body reports "Item 0".
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Item {tagIds.Count}: {ex.Message}");
                    tagIds.Add(null);
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, tagIds);
            DA.SetDataList(1, responses);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_CreateTag;
        public override Guid ComponentGuid => new Guid("c0d1e2f3-a4b5-4c6d-7e8f-9a0b1c2d3e4f");
    }
}
