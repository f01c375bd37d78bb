/*
 * Grasshopper component that turns one card color text into a compact card style JSON string by
 * passing it to CardBuilders.BuildCardStyle; the Style JSON output is meant for the Card JSON
 * component's style input.
 */
using System;
using Grasshopper.Kernel;

namespace MiroConnect.JSON.Style
{
    public class CardStyleComponent : GH_Component
    {
        public CardStyleComponent()
          : base("Card Style", "CardStyle",
            "Builds a Miro card style JSON object.",
            "MiroConnect", "Style")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default lets the component produce a style with the input unconnected; a blank
            // string yields {} because the builder skips blank colors.
            pManager.AddTextParameter("Card Color", "Color",
                "Card theme color as hex string (e.g. #2d9bf0). Use the CardColor preset.",
                GH_ParamAccess.item, "#2d9bf0");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Style JSON", "S",
                "Card style JSON for use with Card JSON component.",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string cardColor = "#2d9bf0";
            // GetData leaves this local default in place when no value arrives, so the fallback
            // matches the registered default.
            DA.GetData(0, ref cardColor);

            string json = JsonBuilders.CardBuilders.BuildCardStyle(cardColor);
            DA.SetData(0, json);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.MC_CardStyle; }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("f6a7b8c9-d0e1-4f2a-3b4c-5d6e7f8a9b0c");
            }
        }
    }
}
