/*
 * Deletes Miro connectors in bulk when the button trigger is set. The first string found in the
 * token tree and in the board tree is used for every call. Each non-blank connector ID, gathered
 * from all branches in order, gets its own DELETE request through MiroClient. The reply texts come
 * back as one flat list whose positions match the gathered IDs, with null where a request failed.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroConnect.HTTP.Connectors
{
    public class DeleteConnectorComponent : ButtonComponent
    {
        public DeleteConnectorComponent()
            : base("Delete Connector",
                   "DeleteConnector",
                   "Deletes one or more Miro connectors by ID.",
                   "MiroConnect",
                   "Connectors") { }

        public override string ButtonLabel => "Delete";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board containing the connectors.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Connector IDs", "IDs", "List or tree of connector IDs to delete.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Responses", "R", "Raw JSON responses from the Miro API.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Gating on the trigger keeps recomputes from repeating the deletions.
            if (!IsTriggered) return;

            var pToken = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();
            var pBoard = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();
            var pIds   = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();

            if (!DA.GetDataTree(0, out pToken) || pToken.IsEmpty) return;
            if (!DA.GetDataTree(1, out pBoard) || pBoard.IsEmpty) return;
            if (!DA.GetDataTree(2, out pIds)   || pIds.IsEmpty)   return;

            // Only the first non-null value of each tree counts, and any further tokens or board
            // IDs are ignored.
            string token   = pToken.AllData(true).OfType<Grasshopper.Kernel.Types.GH_String>().FirstOrDefault()?.Value;
            string boardId = pBoard.AllData(true).OfType<Grasshopper.Kernel.Types.GH_String>().FirstOrDefault()?.Value;

            // A blank token or board ID ends the solve before any request is sent.
            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(boardId)) return;

            // collect all IDs from the tree
            var ids = new System.Collections.Generic.List<string>();
            // Null or whitespace-only IDs are skipped here and get no entry in the output list.
            foreach (var branch in pIds.Branches)
                foreach (var item in branch)
                    if (item != null && !string.IsNullOrWhiteSpace(item.Value))
                        ids.Add(item.Value);

            if (ids.Count == 0) return;

            var responses = new System.Collections.Generic.List<string>();

            foreach (var connectorId in ids)
            {
                try
                {
                    // Both IDs are escaped so that each stays a single path segment under the
                    // board's connectors route.
                    string response = MiroClient.Delete(
                        token,
                        $"/boards/{Uri.EscapeDataString(boardId)}/connectors/{Uri.EscapeDataString(connectorId)}");

                    responses.Add(response);
                }
                catch (Exception ex)
                {
                    // The failed call has not been added yet, so responses.Count is its zero-based
                    // position; if the first ID fails, the warning reads "Item 0".
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Item {responses.Count}: {ex.Message}");
                    // The null placeholder keeps later responses aligned with their IDs, and the
                    // loop goes on to the next ID.
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, responses);
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_DeleteConnector;
        public override Guid ComponentGuid => new Guid("a8b9c0d1-e2f3-4a4b-5c6d-7e8f9a0b1c2d");
    }
}
