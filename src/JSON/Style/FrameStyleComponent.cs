/*
 * Grasshopper component that reads a fill and a border color and passes them to
 * FrameBuilders.BuildFrameStyle, producing a compact string such as
 * {"fillColor":"#ffffff","borderColor":"#1a1a1a"} meant for the Frame JSON component's style
 * input.
 */
using System;
using Grasshopper.Kernel;

namespace MiroConnect.JSON.Style
{
    public class FrameStyleComponent : GH_Component
    {
        public FrameStyleComponent()
          : base("Frame Style", "FrameStyle",
            "Builds a Miro frame style JSON object.",
            "MiroConnect", "Style")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Fill Color", "Fill",
                "Frame background fill color as hex string.",
                GH_ParamAccess.item, "#ffffff");
            // Either color left blank is simply omitted from the JSON; with both blank the output
            // is {}.
            pManager.AddTextParameter("Border Color", "Border",
                "Frame border color as hex string.",
                GH_ParamAccess.item, "#1a1a1a");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Style JSON", "S",
                "Frame style JSON for use with Frame JSON component.",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string fillColor = "#ffffff";
            string borderColor = "#1a1a1a";

            // Each GetData call keeps its local default when that input has no data, so the two
            // inputs fall back independently.
            DA.GetData(0, ref fillColor);
            DA.GetData(1, ref borderColor);

            string json = JsonBuilders.FrameBuilders.BuildFrameStyle(fillColor, borderColor);
            DA.SetData(0, json);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.MC_FrameStyle; }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("a7b8c9d0-e1f2-4a3b-4c5d-6e7f8a9b0c1d");
            }
        }
    }
}
