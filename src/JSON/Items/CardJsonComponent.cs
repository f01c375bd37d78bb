/*
 * Turns required titles and position JSONs, plus optional descriptions, due dates, styles and
 * parents, into one Miro card request body per index. SolveInstance flattens every input tree into
 * a plain list. It takes the item count from the longer of the title and position lists. For each
 * index it uses Pick to take the matching entry, or the last entry when a list is shorter, and
 * passes the six strings to CardBuilders.BuildCardBody. The resulting strings go out as one flat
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
    public class CardJsonComponent : GH_Component
    {
        public CardJsonComponent() : base(
            "Card JSON", "CardJSON",
            "Builds Miro card request body JSONs from lists of inputs.",
            "MiroConnect", "Items JSON") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Title", "T", "List or tree of card titles.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Description", "D", "List or tree of card descriptions (optional).", GH_ParamAccess.tree);
            pManager.AddTextParameter("Due Date", "Due", "List or tree of due dates in ISO 8601 format (optional).", GH_ParamAccess.tree);
            pManager.AddTextParameter("Position JSON", "G", "List or tree of Position JSONs from the Position component.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Style JSON", "S", "Style JSON from the Card Style component (optional).", GH_ParamAccess.tree);
            pManager.AddTextParameter("Parent JSON", "P", "List or tree of Parent JSONs from the Parent component (optional).", GH_ParamAccess.tree);
            // Indices 1, 2, 4 and 5 are optional, while Title (0) and Position JSON (3) stay
            // required.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Item JSON", "J", "List of card request body JSONs for use with Create Item.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_String> titleTree, descTree, dueTree, posTree, styleTree, parentTree;
            // Title and position must both be read; if either read fails, the solve ends and the
            // output stays empty.
            if (!DA.GetDataTree(0, out titleTree) || !DA.GetDataTree(3, out posTree)) return;
            // The results of the optional reads are not checked.
            DA.GetDataTree(1, out descTree);
            DA.GetDataTree(2, out dueTree);
            DA.GetDataTree(4, out styleTree);
            DA.GetDataTree(5, out parentTree);

            // Flattening discards branch paths, so entries are paired by their overall order
            // across branches, not by matching branch.
            var titles = Flatten(titleTree);
            var descs = Flatten(descTree);
            var dues = Flatten(dueTree);
            var positions = Flatten(posTree);
            var styles = Flatten(styleTree);
            var parents = Flatten(parentTree);

            // Only titles and positions set the count, so descriptions, due dates, styles or
            // parents beyond n are ignored. Example: 3 titles and 5 positions give n = 5, and
            // cards 3 and 4 reuse the third title.
            int n = Math.Max(titles.Count, positions.Count);
            if (n == 0) return;

            var results = new List<string>(n);
            for (int i = 0; i < n; i++)
                results.Add(JsonBuilders.CardBuilders.BuildCardBody(
                    Pick(titles, i), Pick(descs, i), Pick(dues, i),
                    Pick(positions, i), Pick(styles, i), Pick(parents, i)));

            DA.SetDataList(0, results);
        }

        private static List<string> Flatten(GH_Structure<GH_String> tree)
        {
            var result = new List<string>();
            // Null items are skipped, so a null in the middle moves later entries one index
            // earlier relative to the other inputs.
            foreach (var branch in tree.Branches)
                foreach (var item in branch)
                    if (item != null) result.Add(item.Value);
            return result;
        }

        private static string Pick(IList<string> list, int i)
        {
            // An empty list yields null for every index; otherwise an index past the end clamps to
            // the last element (a list of 2 with i = 4 returns list[1]).
            if (list.Count == 0) return null;
            return list[Math.Min(i, list.Count - 1)];
        }

        protected override Bitmap Icon => Properties.Resources.MC_CardJson;
        /// <summary>
        /// Grasshopper uses this fixed id to recognise the component in saved definitions, so it
        /// must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("f2a3b4c5-d6e7-4f8a-9b0c-1d2e3f4a5b6c");
    }
}
