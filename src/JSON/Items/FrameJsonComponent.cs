/*
 * Builds one Miro frame request body per index from lists of titles and position JSONs, with an
 * optional style. SolveInstance flattens the three trees and sizes the output by the longer of the
 * title and position lists. It calls FrameBuilders.BuildFrameBody with the entries picked for each
 * index, reusing the last element of any shorter list. The bodies are set as a single list output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace MiroConnect.JSON.Items
{
    public class FrameJsonComponent : GH_Component
    {
        public FrameJsonComponent() : base(
            "Frame JSON", "FrameJSON",
            "Builds Miro frame request body JSONs from lists of inputs.",
            "MiroConnect", "Items JSON") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Title", "T", "List or tree of frame titles.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Position JSON", "G", "List or tree of Position JSONs from the Position component.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Style JSON", "S", "Style JSON from the Frame Style component (optional).", GH_ParamAccess.tree);
            // Only the style input (index 2) is optional.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Item JSON", "J", "List of frame request body JSONs for use with Create Item.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_String> titleTree, posTree, styleTree;
            // A failed read of either required input ends the solve with nothing output.
            if (!DA.GetDataTree(0, out titleTree) || !DA.GetDataTree(1, out posTree)) return;
            DA.GetDataTree(2, out styleTree);

            var titles = Flatten(titleTree);
            var positions = Flatten(posTree);
            var styles = Flatten(styleTree);

            // Example: 4 titles and 1 position give n = 4, and all four frames get that same
            // position JSON.
            int n = Math.Max(titles.Count, positions.Count);
            if (n == 0) return;

            var results = new List<string>(n);
            for (int i = 0; i < n; i++)
                results.Add(JsonBuilders.FrameBuilders.BuildFrameBody(
                    Pick(titles, i), Pick(positions, i), Pick(styles, i)));

            DA.SetDataList(0, results);
        }

        private static List<string> Flatten(GH_Structure<GH_String> tree)
        {
            var result = new List<string>();
            // Null items are skipped and branch structure is discarded, so alignment across inputs
            // follows flat order.
            foreach (var branch in tree.Branches)
                foreach (var item in branch)
                    if (item != null) result.Add(item.Value);
            return result;
        }

        private static string Pick(IList<string> list, int i)
        {
            // An empty list gives null for every index; otherwise indices past the end repeat the
            // last element.
            if (list.Count == 0) return null;
            return list[Math.Min(i, list.Count - 1)];
        }

        protected override Bitmap Icon => Properties.Resources.MC_FrameJson;
        /// <summary>
        /// This fixed id is how saved definitions find the component again.
        /// </summary>
        public override Guid ComponentGuid => new Guid("a3b4c5d6-e7f8-4a9b-0c1d-2e3f4a5b6c7d");
    }
}
