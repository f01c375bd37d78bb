/*
 * Turns each usable frame ID in a tree input into a parent JSON string via
 * SharedBuilders.BuildParent and outputs them as one flat list. Branches are read in the tree's
 * branch order, and the tree structure itself is not kept.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using MiroConnect.JsonBuilders;
using System.Collections.Generic;
using System.Linq;

namespace MiroConnect.JSON.Geometry
{
    public class ParentComponent : GH_Component
    {
        public ParentComponent()
            : base("Parent", "Parent",
                  "Builds Miro parent JSON objects from a list of frame IDs, placing items inside frames.",
                  "MiroConnect", "Geometry") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Frame IDs", "F", "List or tree of frame item IDs.", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Parent JSON", "P", "List of parent JSON objects for use with item JSON components.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_String> frameIdTree = new GH_Structure<GH_String>();
            // If the input delivers no data, the solve ends with no output.
            if (!DA.GetDataTree(0, out frameIdTree)) return;

            List<string> results = new List<string>();
            foreach (List<GH_String> branch in frameIdTree.Branches)
            {
                foreach (GH_String frameId in branch)
                {
                    // Null entries and blank or whitespace-only IDs are skipped instead of
                    // becoming parent objects.
                    if (frameId != null && !string.IsNullOrWhiteSpace(frameId.Value))
                        results.Add(SharedBuilders.BuildParent(frameId.Value));
                }
            }

            // If every entry was skipped, a warning is raised and the output stays unset.
            if (results.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No frame IDs provided.");
                return;
            }

            // One parent JSON per usable ID, in branch order and then item order within each
            // branch.
            DA.SetDataList(0, results);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_Parent;

        public override Guid ComponentGuid => new Guid("b2c3d4e5-f6a7-4b8c-9d0e-1f2a3b4c5d6e");
    }
}
