/*
 * Grasshopper component gathering fill, stroke, stroke width and font size and handing them to
 * ShapeBuilders.BuildShapeStyle, which writes fillColor, borderColor, borderWidth and fontSize
 * into one compact JSON string. The numeric inputs reach the JSON as invariant-culture strings,
 * and BuildShapeBody parses such a string back and nests it whole under a shape body's style.
 */
using System;
using Grasshopper.Kernel;

namespace MiroConnect.JSON.Style
{
    public class ShapeStyleComponent : GH_Component
    {
        public ShapeStyleComponent()
          : base("Shape Style", "ShapeStyle",
            "Builds a Miro shape style JSON object.",
            "MiroConnect", "Style")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Fill Color", "Fill",
                "Fill color as hex string (e.g. #ffffff).",
                GH_ParamAccess.item, "#ffffff");
            // The stroke color lands under the key borderColor in the JSON, not strokeColor.
            pManager.AddTextParameter("Stroke Color", "Stroke",
                "Border color as hex string (e.g. #1a1a1a).",
                GH_ParamAccess.item, "#1a1a1a");
            // Zero or negative widths are left out of the JSON rather than sent.
            pManager.AddNumberParameter("Stroke Width", "Width",
                "Border width in pixels.",
                GH_ParamAccess.item, 2.0);
            // A font size of zero or less is omitted; 14 becomes the string "14".
            pManager.AddIntegerParameter("Font Size", "Size",
                "Font size in points.",
                GH_ParamAccess.item, 14);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Style JSON", "S",
                "Shape style JSON for use with Shape JSON component.",
                GH_ParamAccess.item);
  
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string fillColor = "#ffffff";
            string strokeColor = "#1a1a1a";
            double strokeWidth = 2.0;
            int fontSize = 14;

            DA.GetData(0, ref fillColor);
            DA.GetData(1, ref strokeColor);
            DA.GetData(2, ref strokeWidth);
            DA.GetData(3, ref fontSize);

            string json = JsonBuilders.ShapeBuilders.BuildShapeStyle(fillColor, strokeColor, strokeWidth, fontSize);
            DA.SetData(0, json);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.MC_ShapeStyle; }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("d4e5f6a7-b8c9-4d0e-1f2a-3b4c5d6e7f8a");
            }
        }
    }
}
