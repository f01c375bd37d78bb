/*
 * Attaches one tag to every item ID in the input tree by sending a bodiless post per item to that
 * item's tag path, but only after the button has triggered a solve. The token, board and tag ID
 * are the first non-null values of their trees and apply to all items. One response string is
 * produced per item, with null where the request failed, so the output lines up with the flattened
 * item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MiroConnect.Utilities;

namespace MiroConnect.HTTP.Tags
{
    public class AttachTagComponent : ButtonComponent
    {
        public AttachTagComponent()
            : base("Attach Tag", "AttachTag",
                "Attaches a Miro tag to one or more board items.",
                "MiroConnect", "Tags") { }

        public override string ButtonLabel => "Attach";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Item IDs", "Items", "List or tree of item IDs to attach the tag to.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Tag ID", "Tag", "ID of the tag to attach.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Responses", "R", "Raw JSON responses from the Miro API.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!IsTriggered) return;

            var tokenTree  = new GH_Structure<GH_String>();
            var boardTree  = new GH_Structure<GH_String>();
            var itemsTree  = new GH_Structure<GH_String>();
            var tagTree    = new GH_Structure<GH_String>();

            // Each tree must be readable and non-empty; if any is missing, the solve ends with no
            // output.
            if (!DA.GetDataTree<GH_String>(0, out tokenTree) || tokenTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(1, out boardTree) || boardTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(2, out itemsTree) || itemsTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(3, out tagTree)   || tagTree.IsEmpty)   return;

            // Only the first non-null value is taken from each of these trees, and further values
            // are ignored.
            string token   = tokenTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string board   = boardTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string tagId   = tagTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;

            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(board) ||
                string.IsNullOrWhiteSpace(tagId)) return;

            // Flattening keeps branch order and drops null or blank IDs, so output index n matches
            // the n-th non-blank item.
            var itemIds = new List<string>();
            foreach (var branch in itemsTree.Branches)
                foreach (var g in branch)
                    if (g != null && !string.IsNullOrWhiteSpace(g.Value))
                        itemIds.Add(g.Value);

            if (itemIds.Count == 0) return;

            var responses = new List<string>();
            foreach (var itemId in itemIds)
            {
                try
                {
                    // Board, item and tag IDs are each escaped as a single segment. For example,
                    // board b1, item i7 and tag t3 give /boards/b1/items/i7/tags/t3.
                    string path     = $"/boards/{Uri.EscapeDataString(board)}/items/{Uri.EscapeDataString(itemId)}/tags/{Uri.EscapeDataString(tagId)}";
                    // No request body is sent, because the IDs in the path carry the whole
                    // request.
                    string response = MiroClient.Post(token, path, null);
                    responses.Add(response);
                }
                catch (Exception ex)
                {
                    // responses.Count is the zero-based index of the current item, since each
                    // earlier item added exactly one entry.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Item {responses.Count}: {ex.Message}");
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, responses);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_AttachTag;
        public override Guid ComponentGuid => new Guid("d1e2f3a4-b5c6-4d7e-8f9a-0b1c2d3e4f5a");
    }
}
