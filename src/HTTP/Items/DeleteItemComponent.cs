/*
 * Deletes Miro board items in bulk when the button trigger is set. It takes the first string in
 * the token tree and in the board tree. It then gathers every non-blank item ID from all branches
 * in order and sends one DELETE per ID to the board's items route through MiroClient. The replies
 * form one flat list aligned with those IDs, with null where a request failed.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroConnect.HTTP.Items
{
    public class DeleteItemComponent : ButtonComponent
    {
        public DeleteItemComponent()
            : base("Delete Item",
                   "DeleteItem",
                   "Deletes one or more Miro board items by ID.",
                   "MiroConnect",
                   "Items") { }

        public override string ButtonLabel => "Delete";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board containing the items.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Item IDs", "IDs", "List or tree of item IDs to delete.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Responses", "R", "Raw JSON responses from the Miro API.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The trigger gate keeps recomputes from deleting items again.
            if (!IsTriggered) return;

            var pToken = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();
            var pBoard = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();
            var pIds   = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();

            // An empty tree on any of the three inputs ends the solve with no output.
            if (!DA.GetDataTree(0, out pToken) || pToken.IsEmpty) return;
            if (!DA.GetDataTree(1, out pBoard) || pBoard.IsEmpty) return;
            if (!DA.GetDataTree(2, out pIds)   || pIds.IsEmpty)   return;

            // Only the first non-null value in each tree is used, and any further values are
            // ignored.
            string token   = pToken.AllData(true).OfType<Grasshopper.Kernel.Types.GH_String>().FirstOrDefault()?.Value;
            string boardId = pBoard.AllData(true).OfType<Grasshopper.Kernel.Types.GH_String>().FirstOrDefault()?.Value;

            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(boardId)) return;

            // collect all IDs from the tree
            var ids = new System.Collections.Generic.List<string>();
            // Branches are read in order and items within each branch in order, and null or
            // whitespace-only IDs are dropped.
            foreach (var branch in pIds.Branches)
                foreach (var item in branch)
                    if (item != null && !string.IsNullOrWhiteSpace(item.Value))
                        ids.Add(item.Value);

            if (ids.Count == 0) return;

            var responses = new System.Collections.Generic.List<string>();

            foreach (var itemId in ids)
            {
                try
                {
                    // Both IDs are escaped so that each stays a single path segment.
                    string response = MiroClient.Delete(
                        token,
                        $"/boards/{Uri.EscapeDataString(boardId)}/items/{Uri.EscapeDataString(itemId)}");

                    responses.Add(response);
                }
                catch (Exception ex)
                {
                    // responses.Count equals the failing ID's zero-based position among the kept
                    // IDs, e.g. the second fails and the warning reads "Item 1".
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Item {responses.Count}: {ex.Message}");
                    // The null keeps the output list the same length as the ID list, and the
                    // remaining IDs are still processed.
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, responses);
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_DeleteItem;
        public override Guid ComponentGuid => new Guid("d5e6f7a8-b9c0-4d1e-2f3a-4b5c6d7e8f9a");
    }
}
