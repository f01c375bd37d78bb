/*
 * Reads every board the token can reach by paging through /boards, and collects their IDs and
 * names into two parallel lists that become the first two outputs. When a Board Name is supplied,
 * it also searches the collected names and outputs the ID at the same index as the first match.
 * The lists are written only after all pages have been read. Any exception during paging or
 * parsing becomes a single error message and leaves every output unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;

namespace MiroConnect.HTTP.Boards
{
    /// <summary>
    /// Lists all accessible Miro boards, optionally filtering by name.
    /// </summary>
    public class FindBoardComponent : GH_Component
    {
        public FindBoardComponent()
            : base("Find Board", "FindBoard",
                "Lists all accessible Miro boards. Optionally filter by name to get a matched board ID.",
                "MiroConnect", "Boards") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token",       "T",    "Miro bearer token.",                                                  GH_ParamAccess.item);
            pManager.AddTextParameter("Board Name",  "Name", "Name of the board to find (optional). Returns matched Board ID when provided.", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Board IDs",    "IDs",   "IDs of all accessible boards.",                                                      GH_ParamAccess.list);
            pManager.AddTextParameter("Board Names",  "Names", "Names of all accessible boards.",                                                    GH_ParamAccess.list);
            pManager.AddTextParameter("Board ID",     "ID",    "ID of the first board matching the given name (only set when Name input is provided).", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token = null;
            string name  = null;

            // Token is required, and without it the solve returns with no outputs; name stays null
            // when the optional input is left empty.
            if (!DA.GetData(0, ref token)) return;
            DA.GetData(1, ref name); // optional

            try
            {
                var ids   = new List<string>();
                var names = new List<string>();

                int offset = 0;
                int limit  = 50;
                // Starting at int.MaxValue makes the loop run at least once, before any response
                // has reported the real total.
                int total  = int.MaxValue;

                while (offset < total)
                {
                    var raw  = MiroClient.Get(token, $"/boards?limit={limit}&offset={offset}");
                    var json = JObject.Parse(raw);
                    var data = json["data"] as JArray;

                    // A missing or empty data array ends paging even if total says more remain,
                    // which prevents an endless loop on a short or inconsistent response.
                    if (data == null || data.Count == 0) break;

                    foreach (var board in data)
                    {
                        // Missing fields are added as null rather than skipped, so ids[i] and
                        // names[i] always describe the same board.
                        ids.Add(board["id"]?.ToString());
                        names.Add(board["name"]?.ToString());
                    }

                    // A response without total yields 0, which stops the loop after the first
                    // page.
                    total   = json["total"]?.Value<int>() ?? 0;
                    // Offset advances by the number of items actually received, not by limit; for
                    // example, with total 120 the pages hold 50, 50 and 20 items, and offset 120
                    // ends the loop.
                    offset += data.Count;
                }

                DA.SetDataList(0, ids);
                DA.SetDataList(1, names);

                // Matching is case-insensitive and exact, and it stops at the first hit, so a
                // later board with a duplicate name is never returned.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    string matchedId = null;
                    for (int i = 0; i < names.Count; i++)
                    {
                        if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
                        {
                            matchedId = ids[i];
                            break;
                        }
                    }

                    if (matchedId == null)
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"No board found with name: {name}");
                    else
                        DA.SetData(2, matchedId);
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        protected override Bitmap Icon => Properties.Resources.MC_FindBoard;
        public override Guid ComponentGuid => new Guid("2f8b3c7d-1e4a-4b9f-8c2e-a5d6e7f8b9c0");
    }
}
