/*
 * Grasshopper value list of connector dash patterns that feeds Connector Style's line style input;
 * none of these values is a routing, so BuildConnectorStyle stores each under strokeStyle.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MiroConnect.Presets
{
    public class StrokeStylePresetComponent : GH_ValueList
    {
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            ["Solid"]   = "normal",
            ["Dashed"]  = "dashed",
            ["Dotted"]  = "dotted",
        };

        public StrokeStylePresetComponent()
        {
            Category    = "MiroConnect";
            SubCategory = "Presets";
            Name        = "Stroke Style";
            NickName    = "SS";
            Description = "Preset list of Miro connector dash patterns for Connector Style's Line Style input.";

            ListItems.Clear();
            // Values are quoted so the list emits text like "dashed".
            foreach (KeyValuePair<string, string> kv in Items)
                ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Properties.Resources.MC_StrokeStylePreset;
        public override Guid ComponentGuid => new Guid("e5f6a7b8-c9d0-4e1f-2031-c4d5e6f7a8b9");
    }
}
