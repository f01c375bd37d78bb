/*
 * Builds sticky note request bodies by flattening the content, position, style and parent trees
 * into lists and pairing them by index through StickyNoteBuilders.BuildStickyNoteBody. The longer
 * of the content and position lists sets how many notes are made, and shorter lists repeat their
 * last entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MiroConnect.JsonBuilders;

namespace MiroConnect.JSON.Items
{
    public class StickyNoteJsonComponent : GH_Component
    {
        public StickyNoteJsonComponent()
            : base("Sticky Note JSON", "StickyJSON",
                  "Builds Miro sticky note request body JSONs from lists of inputs.",
                  "MiroConnect", "Items JSON") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Content", "C", "List or tree of sticky note text contents.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Position JSON", "G", "List or tree of Position JSONs from the Position component.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Style JSON", "S", "Style JSON from the Sticky Note Style component (optional).", GH_ParamAccess.tree);
            pManager.AddTextParameter("Parent JSON", "P", "List or tree of Parent JSONs from the Parent component (optional).", GH_ParamAccess.tree);

            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Item JSON", "J", "List of sticky note request body JSONs for use with Create Item.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var contentTree = new GH_Structure<GH_String>();
            var positionTree = new GH_Structure<GH_String>();
            var styleTree = new GH_Structure<GH_String>();
            var parentTree = new GH_Structure<GH_String>();

            // Both content and position must deliver data or the solve ends with no output, while
            // style and parent may be absent.
            if (!DA.GetDataTree(0, out contentTree)) return;
            if (!DA.GetDataTree(1, out positionTree)) return;
            DA.GetDataTree(2, out styleTree);
            DA.GetDataTree(3, out parentTree);

            var contents = Flatten(contentTree);
            var positions = Flatten(positionTree);
            var styles = Flatten(styleTree);
            var parents = Flatten(parentTree);

            // Example: five contents and one position give five notes at that one position, and
            // two contents with four positions give four notes, with notes 1 to 3 sharing the
            // second content.
            int count = Math.Max(contents.Count, positions.Count);
            // Both lists can still be empty when their trees contain only null items.
            if (count == 0) return;

            var results = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                // Styles and parents never raise the count, and when none are supplied Pick passes
                // null for them.
                results.Add(StickyNoteBuilders.BuildStickyNoteBody(
                    Pick(contents, i),
                    Pick(positions, i),
                    Pick(styles, i),
                    Pick(parents, i)));
            }

            DA.SetDataList(0, results);
        }

        /// <summary>
        /// Joins branches in tree order and drops null items, so branch paths are lost.
        /// </summary>
        private static List<string> Flatten(GH_Structure<GH_String> tree)
        {
            var result = new List<string>();
            foreach (var branch in tree.Branches)
                foreach (var item in branch)
                    if (item != null) result.Add(item.Value);
            return result;
        }

        /// <summary>
        /// An index past the end takes the last element, and an empty list gives null.
        /// </summary>
        private static string Pick(IList<string> list, int i)
            => list.Count == 0 ? null : list[Math.Min(i, list.Count - 1)];

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_StickyNoteJson;

        public override Guid ComponentGuid => new Guid("c9d0e1f2-a3b4-4c5d-6e7f-8a9b0c1d2e3f");
    }
}
