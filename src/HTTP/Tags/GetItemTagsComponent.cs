/*
 * Lists the tags attached to one board item by reading that item's tags path and splitting the
 * returned array into parallel ID and title lists. Unlike the button components, it runs on every
 * solve and takes single-item inputs.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;

namespace MiroConnect.HTTP.Tags
{
    public class GetItemTagsComponent : GH_Component
    {
        public GetItemTagsComponent()
            : base("Get Item Tags", "GetItemTags",
                "Retrieves all tags attached to a Miro board item.",
                "MiroConnect", "Tags") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token",    "T",     "Miro bearer token.", GH_ParamAccess.item);
            pManager.AddTextParameter("Board ID", "Board", "ID of the board.", GH_ParamAccess.item);
            pManager.AddTextParameter("Item ID",  "Item",  "ID of the item to retrieve tags from.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Tag IDs",    "IDs",    "IDs of all tags attached to the item.", GH_ParamAccess.list);
            pManager.AddTextParameter("Tag Titles", "Titles", "Titles of all tags attached to the item.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token = null, board = null, itemId = null;

            // All three inputs are required; if any has no data, the solve ends before a request
            // is made.
            if (!DA.GetData(0, ref token) || !DA.GetData(1, ref board) || !DA.GetData(2, ref itemId)) return;

            try
            {
                string path     = $"/boards/{Uri.EscapeDataString(board)}/items/{Uri.EscapeDataString(itemId)}/tags";
                string response = MiroClient.Get(token, path);
                var    parsed   = JObject.Parse(response);
                // The tag array is read from "tags", falling back to "data". If neither is an
                // array, both outputs are set to empty lists.
                var    data     = parsed["tags"] as JArray ?? parsed["data"] as JArray;

                var ids    = new List<string>();
                var titles = new List<string>();

                if (data != null)
                    foreach (var tag in data)
                    {
                        // A tag that lacks an id or title contributes null to that list, so IDs
                        // and titles stay aligned by index.
                        ids.Add(tag["id"]?.ToString());
                        titles.Add(tag["title"]?.ToString());
                    }

                DA.SetDataList(0, ids);
                DA.SetDataList(1, titles);
            }
            catch (Exception ex)
            {
                // On any failure the outputs are not set, and only the exception message is shown.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_GetItemTags;
        public override Guid ComponentGuid => new Guid("b9c0d1e2-f3a4-4b5c-6d7e-8f9a0b1c2d3e");
    }
}
