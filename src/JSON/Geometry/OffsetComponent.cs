/*
 * Reads a position JSON object, adds the X and Y offsets to its center, and rebuilds it through
 * SharedBuilders.BuildGeometry with the original width, height and rotation.
 */
using System;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using MiroConnect.JsonBuilders;

namespace MiroConnect.JSON.Geometry
{
    public class OffsetComponent : GH_Component
    {
        public OffsetComponent()
            : base("Offset", "Offset",
                  "Shifts a Position JSON by an X and Y offset. Width, height, and rotation are preserved.",
                  "MiroConnect", "Geometry") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Position JSON", "G", "Position JSON from the Position component.", GH_ParamAccess.item);
            pManager.AddNumberParameter("X Offset", "X", "Amount to shift along the X axis (positive = right).", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Y Offset", "Y", "Amount to shift along the Y axis (positive = down).", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Position JSON", "G", "Offset position JSON for use with item JSON components.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string inputJson = null;
            double offsetX = 0, offsetY = 0;

            // Without a position input the component stops and sets no output, while the offsets
            // stay at 0 if their reads fail.
            if (!DA.GetData(0, ref inputJson)) return;
            DA.GetData(1, ref offsetX);
            DA.GetData(2, ref offsetY);

            // The input text must parse as a JSON object for JObject.Parse to return.
            var obj = JObject.Parse(inputJson);
            // A missing key gives null from the indexer, so the null-conditional falls back to 0
            // for position and rotation and to 200 for width and height.
            double x = obj["x"]?.Value<double>() ?? 0;
            double y = obj["y"]?.Value<double>() ?? 0;
            double width = obj["width"]?.Value<double>() ?? 200.0;
            double height = obj["height"]?.Value<double>() ?? 200.0;
            double rotation = obj["rotation"]?.Value<double>() ?? 0.0;

            // Example: x 100 and y 50 with offsets 30 and -10 give a center of (130, 40).
            DA.SetData(0, SharedBuilders.BuildGeometry(x + offsetX, y + offsetY, width, height, rotation));
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_Offset;

        public override Guid ComponentGuid => new Guid("f8a9b0c1-d2e3-4f4a-5b6c-7d8e9f0a1b2c");
    }
}
