/*
 * Detaches one tag from every item ID in the input tree by sending a delete request per item to
 * that item's tag path, once the button has triggered a solve. The token, board and tag ID are the
 * first non-null values of their trees and are shared by all requests. The output is one response
 * string per non-blank item ID in flattened order, with null where the request threw.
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
    public class DetachTagComponent : ButtonComponent
    {
        public DetachTagComponent()
            : base("Detach Tag", "DetachTag",
                "Detaches a Miro tag from one or more board items.",
                "MiroConnect", "Tags") { }

        public override string ButtonLabel => "Detach";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Item IDs", "Items", "List or tree of item IDs to detach the tag from.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Tag ID", "Tag", "ID of the tag to detach.", GH_ParamAccess.tree);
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

            // A missing or empty tree on any input stops the solve with nothing output.
            if (!DA.GetDataTree<GH_String>(0, out tokenTree) || tokenTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(1, out boardTree) || boardTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(2, out itemsTree) || itemsTree.IsEmpty) return;
            if (!DA.GetDataTree<GH_String>(3, out tagTree)   || tagTree.IsEmpty)   return;

            // Only the first non-null value of each of these trees is used, and further values are
            // ignored.
            string token = tokenTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string board = boardTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;
            string tagId = tagTree.AllData(true).OfType<GH_String>().FirstOrDefault()?.Value;

            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(board) ||
                string.IsNullOrWhiteSpace(tagId)) return;

            // Null and blank IDs are skipped, so they take no slot in the response list.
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
                    // Each ID is escaped as one path segment; for example, board b1, item i7 and
                    // tag t3 give /boards/b1/items/i7/tags/t3.
                    string path     = $"/boards/{Uri.EscapeDataString(board)}/items/{Uri.EscapeDataString(itemId)}/tags/{Uri.EscapeDataString(tagId)}";
                    // The response string from the delete is passed through unparsed, so the
                    // output holds whatever the call returns.
                    string response = MiroClient.Delete(token, path);
                    responses.Add(response);
                }
                catch (Exception ex)
                {
                    // A failure does not stop the loop. responses.Count is the zero-based index of
                    // the failing item, and the null keeps later responses at their item's index.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Item {responses.Count}: {ex.Message}");
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, responses);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_DetachTag;
        public override Guid ComponentGuid => new Guid("e2f3a4b5-c6d7-4e8f-9a0b-1c2d3e4f5a6b");
    }
}
