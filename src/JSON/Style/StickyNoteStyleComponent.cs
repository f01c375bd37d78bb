/*
 * Reads a named fill color, a text alignment and a font size, falling back to light_yellow, center
 * and 14. It passes them to StickyNoteBuilders.BuildStickyNoteStyle and outputs the single style
 * JSON string that results.
 */
using Grasshopper.Kernel;
using MiroConnect.JsonBuilders;

namespace MiroConnect.JSON.Style
{
    public class StickyNoteStyleComponent : GH_Component
    {
        public StickyNoteStyleComponent() : base(
            "Sticky Note Style", "StickyStyle",
            "Builds a Miro sticky note style JSON object.",
            "MiroConnect", "Style") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default given here is repeated in the local variable in SolveInstance, and the
            // two should be kept in step.
            pManager.AddTextParameter("Fill Color", "Fill",
                "Named fill color (e.g. light_yellow, cyan, pink). Use the StickyNoteColor preset.", GH_ParamAccess.item, "light_yellow");
            pManager.AddTextParameter("Text Align", "Align",
                "Horizontal text alignment: left, center, or right.", GH_ParamAccess.item, "center");
            pManager.AddIntegerParameter("Font Size", "Size",
                "Font size in points.", GH_ParamAccess.item, 14);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Style JSON", "S",
                "Sticky note style JSON for use with Sticky Note JSON component.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The locals hold the same defaults as the parameters, so a failed GetData, which
            // leaves the ref value untouched, still produces a complete style.
            string fillColor = "light_yellow";
            string align = "center";
            int fontSize = 14;
            DA.GetData(0, ref fillColor);
            DA.GetData(1, ref align);
            DA.GetData(2, ref fontSize);

            // Values pass through unchanged; the component itself does not compare the color or
            // alignment with the options named in the descriptions.
            DA.SetData(0, StickyNoteBuilders.BuildStickyNoteStyle(fillColor, align, fontSize));
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_StickyNoteStyle;
        /// <summary>
        /// This fixed id lets saved definitions find the component, so it must not change.
        /// </summary>
        public override System.Guid ComponentGuid => new System.Guid("c3d4e5f6-a7b8-4c9d-0e1f-2a3b4c5d6e7f");
    }
}
