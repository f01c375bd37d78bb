/*
 * Grasshopper value list of sticky note fill colors; unlike the card colors these are names such
 * as "light_yellow", which StickyNoteBuilders.BuildStickyNoteStyle writes unchanged as fillColor.
 * The constructor rebuilds the list items from the static Items table for every instance.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MiroConnect.Presets
{
    public class StickyNoteColorPresetComponent : GH_ValueList
    {
        /// <summary>
        /// Keys are display labels and values the emitted names; a repeated key would silently
        /// replace the earlier entry, since the initializer assigns through the indexer.
        /// </summary>
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            ["Gray"]        = "gray",
            ["Light Yellow"]= "light_yellow",
            ["Yellow"]      = "yellow",
            ["Orange"]      = "orange",
            ["Light Green"] = "light_green",
            ["Green"]       = "green",
            ["Dark Green"]  = "dark_green",
            ["Cyan"]        = "cyan",
            ["Light Pink"]  = "light_pink",
            ["Pink"]        = "pink",
            ["Violet"]      = "violet",
            ["Red"]         = "red",
            ["Light Blue"]  = "light_blue",
            ["Blue"]        = "blue",
            ["Dark Blue"]   = "dark_blue",
            ["Black"]       = "black",
        };

        public StickyNoteColorPresetComponent()
        {
            Category    = "MiroConnect";
            SubCategory = "Presets";
            Name        = "Sticky Note Color";
            NickName    = "SNC";
            Description = "Preset list of Miro sticky note fill color values for use with Sticky Note Style.";

            // Clearing before adding leaves only these colors in the list.
            ListItems.Clear();
            foreach (KeyValuePair<string, string> kv in Items)
                ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Properties.Resources.MC_StickyNoteColorPreset;
        public override Guid ComponentGuid => new Guid("b2c3d4e5-f6a7-4b8c-9d0e-f1a2b3c4d5e6");
    }
}
