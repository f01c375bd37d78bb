/*
 * Fetches one Miro board item and outputs its type, centre position and size separately, along
 * with the raw reply. It has no trigger, so every solve sends one GET through MiroClient. Fields
 * are read with null-safe lookups.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;
using System;

namespace MiroConnect.HTTP.Items
{
    public class GetItemComponent : GH_Component
    {
        public GetItemComponent()
            : base("Get Item",
                   "GetItem",
                   "Retrieves a single Miro board item by its ID.",
                   "MiroConnect",
                   "Items") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.item);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board containing the item.", GH_ParamAccess.item);
            pManager.AddTextParameter("Item ID", "ID", "ID of the item to retrieve.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Type", "Type", "Item type (e.g. sticky_note, shape, frame).", GH_ParamAccess.item);
            pManager.AddNumberParameter("X", "X", "Item center X position.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Y", "Y", "Item center Y position.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Width", "W", "Item width.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Item height.", GH_ParamAccess.item);
            pManager.AddTextParameter("Response", "R", "Raw JSON response from the Miro API.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token   = null;
            string boardId = null;
            string itemId  = null;

            // All three inputs are required, and a missing one ends the solve before any request.
            if (!DA.GetData(0, ref token))   return;
            if (!DA.GetData(1, ref boardId)) return;
            if (!DA.GetData(2, ref itemId))  return;

            try
            {
                // Board and item IDs are escaped so that each stays one path segment.
                string responseJson = MiroClient.Get(token,
                    $"/boards/{Uri.EscapeDataString(boardId)}/items/{Uri.EscapeDataString(itemId)}");

                var item = JObject.Parse(responseJson);

                // A missing "type" field gives a null Type output and does not throw.
                DA.SetData(0, item["type"]?.ToString());
                // A missing position or geometry value falls back to 0.0, so an item with no
                // geometry reports width and height 0. A value that is present but not numeric
                // makes ToObject throw. Outputs set before that point keep their values: if width
                // fails, Type, X and Y are already set but Width, Height and Response are not.
                DA.SetData(1, item["position"]?["x"]?.ToObject<double>() ?? 0.0);
                DA.SetData(2, item["position"]?["y"]?.ToObject<double>() ?? 0.0);
                DA.SetData(3, item["geometry"]?["width"]?.ToObject<double>() ?? 0.0);
                DA.SetData(4, item["geometry"]?["height"]?.ToObject<double>() ?? 0.0);
                DA.SetData(5, responseJson);
            }
            catch (Exception ex)
            {
                // Request, parse and conversion failures all end up here as one warning.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_GetItem;
        public override Guid ComponentGuid => new Guid("a2b3c4d5-e6f7-4a8b-9c0d-1e2f3a4b5c6d");
    }
}
