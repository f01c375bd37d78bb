/*
 * Fetches one Miro connector by board and connector ID and outputs the IDs of the items at its two
 * ends, plus the raw reply. It has no button trigger, so each time Grasshopper solves it with
 * complete inputs a GET request is sent through MiroClient.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;
using System;

namespace MiroConnect.HTTP.Connectors
{
    public class GetConnectorComponent : GH_Component
    {
        public GetConnectorComponent()
            : base("Get Connector",
                   "GetConnector",
                   "Retrieves a Miro connector by its ID.",
                   "MiroConnect",
                   "Connectors") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.item);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board containing the connector.", GH_ParamAccess.item);
            pManager.AddTextParameter("Connector ID", "ID", "ID of the connector to retrieve.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Start Item ID", "Start", "ID of the item at the connector start.", GH_ParamAccess.item);
            pManager.AddTextParameter("End Item ID",   "End",   "ID of the item at the connector end.",   GH_ParamAccess.item);
            pManager.AddTextParameter("Response",      "R",     "Raw JSON response from the Miro API.",    GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token       = null;
            string boardId     = null;
            string connectorId = null;

            // All three inputs are required, and a missing one ends the solve with no request.
            if (!DA.GetData(0, ref token))       return;
            if (!DA.GetData(1, ref boardId))     return;
            if (!DA.GetData(2, ref connectorId)) return;

            try
            {
                // Board and connector IDs are escaped so that each stays one path segment.
                string responseJson = MiroClient.Get(token,
                    $"/boards/{Uri.EscapeDataString(boardId)}/connectors/{Uri.EscapeDataString(connectorId)}");

                var conn = JObject.Parse(responseJson);

                // Null-conditional indexing yields null when startItem or its id is missing, so
                // that output is empty and nothing is thrown.
                DA.SetData(0, conn["startItem"]?["id"]?.ToString());
                DA.SetData(1, conn["endItem"]?["id"]?.ToString());
                DA.SetData(2, responseJson);
            }
            catch (Exception ex)
            {
                // A failed request or unparsable reply leaves all three outputs unset and shows up
                // only as a warning.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_GetConnector;
        public override Guid ComponentGuid => new Guid("e6f7a8b9-c0d1-4e2f-3a4b-5c6d7e8f9a0b");
    }
}
