/*
 * Creates Miro connectors in bulk when the button trigger is set. For token and board ID it uses
 * only the first string in each tree. Every non-blank JSON string in the connector tree, across
 * all branches, becomes one POST to that board's connectors route. Results go into two parallel
 * flat lists, new IDs and raw replies, with null placeholders for failed requests so positions
 * match the order of the gathered payloads.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroConnect.HTTP.Connectors
{
    public class CreateConnectorComponent : ButtonComponent
    {
        public CreateConnectorComponent()
            : base("Create Connector",
                   "CreateConnector",
                   "Creates one or more Miro connectors from a list of JSON payloads.",
                   "MiroConnect",
                   "Connectors") { }

        public override string ButtonLabel => "Create";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board to create the connectors on.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Connector JSON", "J", "List or tree of request body JSONs from the Connector JSON component.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Connector IDs", "IDs", "IDs of the newly created connectors.", GH_ParamAccess.list);
            pManager.AddTextParameter("Responses", "R", "Raw JSON responses from the Miro API.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!IsTriggered) return;

            var pToken  = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();
            var pBoard  = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();
            var pJson   = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String>();

            // Tree access accepts any data structure, and an empty tree on any input ends the
            // solve with no output.
            if (!DA.GetDataTree(0, out pToken) || pToken.IsEmpty) return;
            if (!DA.GetDataTree(1, out pBoard) || pBoard.IsEmpty) return;
            if (!DA.GetDataTree(2, out pJson)  || pJson.IsEmpty)  return;

            // AllData(true) skips null entries, so the first real string wins: a token tree
            // holding "abc" then "xyz" yields "abc", and "xyz" is ignored.
            string token   = pToken.AllData(true).OfType<Grasshopper.Kernel.Types.GH_String>().FirstOrDefault()?.Value;
            string boardId = pBoard.AllData(true).OfType<Grasshopper.Kernel.Types.GH_String>().FirstOrDefault()?.Value;

            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(boardId)) return;

            // collect all JSON strings from the tree
            var jsons = new System.Collections.Generic.List<string>();
            // Branches are read in order, so outputs follow branch order and then item order;
            // blank strings are dropped and get no slot.
            foreach (var branch in pJson.Branches)
                foreach (var item in branch)
                    if (item != null && !string.IsNullOrWhiteSpace(item.Value))
                        jsons.Add(item.Value);

            if (jsons.Count == 0) return;

            string path      = $"/boards/{Uri.EscapeDataString(boardId)}/connectors";
            var returnedIds  = new System.Collections.Generic.List<string>();
            var responses    = new System.Collections.Generic.List<string>();

            foreach (var json in jsons)
            {
                try
                {
                    string responseJson = MiroClient.Post(token, path, json);
                    var conn            = JObject.Parse(responseJson);

                    returnedIds.Add(conn["id"]?.ToString());
                    responses.Add(responseJson);
                }
                catch (Exception ex)
                {
                    // The count of results already recorded is this payload's zero-based position
                    // among the kept ones, so if the third payload fails the warning reads "Item
                    // 2".
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Item {returnedIds.Count}: {ex.Message}");
                    // Adding null to both lists keeps them the same length as the payload list, so
                    // index matching downstream stays correct.
                    returnedIds.Add(null);
                    responses.Add(null);
                }
            }

            DA.SetDataList(0, returnedIds);
            DA.SetDataList(1, responses);
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_CreateConnector;
        public override Guid ComponentGuid => new Guid("f7a8b9c0-d1e2-4f3a-4b5c-6d7e8f9a0b1c");
    }
}
