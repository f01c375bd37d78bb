/*
 * Grasshopper value list offering Miro shape types; the selected value, such as "round_rectangle",
 * is meant for a shape body, where ShapeBuilders.BuildShapeBody writes it under data.shape. The
 * constructor clears the base list and adds one quoted item per entry of the static Items table,
 * so editing the table changes the menu.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MiroConnect.Presets
{
    public class ShapeTypePresetComponent : GH_ValueList
    {
        /// <summary>
        /// Keys are the names shown in the list, values the strings emitted; adding a shape needs
        /// only a new entry here.
        /// </summary>
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            ["Rectangle"]        = "rectangle",
            ["Round Rectangle"]  = "round_rectangle",
            ["Circle"]           = "circle",
            ["Triangle"]         = "triangle",
            ["Rhombus"]          = "rhombus",
            ["Parallelogram"]    = "parallelogram",
            ["Trapezoid"]        = "trapezoid",
            ["Pentagon"]         = "pentagon",
            ["Hexagon"]          = "hexagon",
            ["Octagon"]          = "octagon",
            ["Star"]             = "star",
            ["Arrow Left"]       = "arrow_left",
            ["Arrow Right"]      = "arrow_right",
            ["Arrow Up Down"]    = "arrow_up_down",
            ["Cross"]            = "cross",
            ["Cloud"]            = "cloud",
            ["Can"]              = "can",
            ["Message Bubble"]   = "message_bubble",
        };

        public ShapeTypePresetComponent()
        {
            Category    = "MiroConnect";
            SubCategory = "Presets";
            Name        = "Shape Type";
            NickName    = "ST";
            Description = "Preset list of Miro shape type values for use with Shape JSON.";

            ListItems.Clear();
            foreach (KeyValuePair<string, string> kv in Items)
                ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Properties.Resources.MC_ShapeTypePreset;
        public override Guid ComponentGuid => new Guid("a1b2c3d4-e5f6-4a7b-8c9d-e0f1a2b3c4d5");
    }
}
