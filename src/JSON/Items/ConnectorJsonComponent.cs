/*
 * Pairs start and end item IDs into Miro connector request bodies, one per index, with an optional
 * style JSON. SolveInstance flattens each tree and takes the item count from the longer of the
 * start and end lists. For every index it passes the matching strings, clamped to the last element
 * of any shorter list, to ConnectorBuilders.BuildConnectorBody. The bodies are output as one flat
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace MiroConnect.JSON.Items
{
    public class ConnectorJsonComponent : GH_Component
    {
        public ConnectorJsonComponent() : base(
            "Connector JSON", "ConnJSON",
            "Builds Miro connector request body JSONs from lists of inputs.",
            "MiroConnect", "Items JSON") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Start Item ID", "Start",
                "List or tree of item IDs where connectors start.", GH_ParamAccess.tree);
            pManager.AddTextParameter("End Item ID", "End",
                "List or tree of item IDs where connectors end.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Style JSON", "S",
                "Style JSON from the Connector Style component (optional).", GH_ParamAccess.tree);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Connector JSON", "J",
                "List of connector request body JSONs for use with Create Connector.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_String> startTree, endTree, styleTree;
            // Both ID inputs are required; a failed read of either ends the solve with no output.
            if (!DA.GetDataTree(0, out startTree) || !DA.GetDataTree(1, out endTree)) return;
            DA.GetDataTree(2, out styleTree);

            var starts = Flatten(startTree);
            var ends = Flatten(endTree);
            var styles = Flatten(styleTree);

            // Example: 1 start ID and 4 end IDs give n = 4, which produces four connectors that
            // all begin at that single start item.
            int n = Math.Max(starts.Count, ends.Count);
            if (n == 0) return;

            var results = new List<string>(n);
            // A single style JSON supplied once applies to every connector, because Pick clamps
            // each index to element 0.
            for (int i = 0; i < n; i++)
                results.Add(JsonBuilders.ConnectorBuilders.BuildConnectorBody(
                    Pick(starts, i), Pick(ends, i), Pick(styles, i)));

            DA.SetDataList(0, results);
        }

        private static List<string> Flatten(GH_Structure<GH_String> tree)
        {
            var result = new List<string>();
            // Null items are dropped and branch paths are lost, so entries line up by their flat
            // order.
            foreach (var branch in tree.Branches)
                foreach (var item in branch)
                    if (item != null) result.Add(item.Value);
            return result;
        }

        private static string Pick(IList<string> list, int i)
        {
            // An empty list returns null, which is how an unconnected style reaches the builder;
            // otherwise the index is clamped to the last element.
            if (list.Count == 0) return null;
            return list[Math.Min(i, list.Count - 1)];
        }

        protected override Bitmap Icon => Properties.Resources.MC_ConnectorJson;
        /// <summary>
        /// Saved definitions find this component by this id, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("c5d6e7f8-a9b0-4c1d-2e3f-4a5b6c7d8e9f");
    }
}
