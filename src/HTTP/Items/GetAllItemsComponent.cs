/*
 * Lists the IDs of items on a Miro board, optionally limited to one item type. It sends one GET to
 * the board's items route, adding the filter as a query parameter when one is given, and reads the
 * id of each entry in the reply's "data" array. It has no trigger, so the request repeats on every
 * solve.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MiroConnect.HTTP.Items
{
    public class GetAllItemsComponent : GH_Component
    {
        public GetAllItemsComponent()
            : base("Get All Items",
                   "GetAllItems",
                   "Retrieves all item IDs from a Miro board, with optional type filter.",
                   "MiroConnect",
                   "Items") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.", GH_ParamAccess.item);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board to query.", GH_ParamAccess.item);
            pManager.AddTextParameter("Type Filter", "Type", "Item type to filter by (e.g. sticky_note, shape, frame). Leave empty for all.", GH_ParamAccess.item);
            // Marking the filter optional lets the component run with that input unconnected.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Item IDs", "IDs", "List of item IDs on the board.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token    = null;
            string boardId  = null;
            string typeFilter = null;

            if (!DA.GetData(0, ref token))   return;
            if (!DA.GetData(1, ref boardId)) return;
            // The return value is not checked, so an unconnected filter leaves typeFilter null and
            // the solve goes on.
            DA.GetData(2, ref typeFilter);

            try
            {
                string path = $"/boards/{Uri.EscapeDataString(boardId)}/items";
                // A null or empty filter adds no query string; "sticky_note" gives
                // "/boards/{id}/items?type=sticky_note".
                if (!string.IsNullOrEmpty(typeFilter))
                    path += $"?type={Uri.EscapeDataString(typeFilter)}";

                string responseJson = MiroClient.Get(token, path);
                var root  = JObject.Parse(responseJson);
                // The as-cast yields null when "data" is missing or not an array, and the output
                // is then an empty list.
                var data  = root["data"] as JArray;
                var ids   = new List<string>();

                if (data != null)
                    foreach (var item in data)
                        ids.Add(item["id"]?.ToString());

                DA.SetDataList(0, ids);
            }
            catch (Exception ex)
            {
                // A failure leaves the output unset and is reported only as a warning.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_GetAllItems;
        public override Guid ComponentGuid => new Guid("b3c4d5e6-f7a8-4b9c-0d1e-2f3a4b5c6d7e");
    }
}
