/*
 * Grasshopper value list of font families: each readable name maps to the lowercase,
 * underscore-joined value that TextBuilders.BuildTextStyle passes on unchanged under fontFamily.
 * The constructor fills the list from the static Items table on every new instance.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MiroConnect.Presets
{
    public class FontFamilyPresetComponent : GH_ValueList
    {
        private static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            ["Arial"]             = "arial",
            ["Open Sans"]         = "open_sans",
            ["Roboto"]            = "roboto",
            ["PT Sans"]           = "pt_sans",
            ["PT Serif"]          = "pt_serif",
            ["Roboto Mono"]       = "roboto_mono",
            ["Caveat"]            = "caveat",
            ["Permanent Marker"]  = "permanent_marker",
            ["Georgia"]           = "georgia",
            ["Times New Roman"]   = "times_new_roman",
        };

        public FontFamilyPresetComponent()
        {
            Category    = "MiroConnect";
            SubCategory = "Presets";
            Name        = "Font Family";
            NickName    = "FF";
            Description = "Preset list of Miro font family values for use with Text Style.";

            // Starting from an empty list keeps any items the base list already holds out of the
            // menu.
            ListItems.Clear();
            foreach (KeyValuePair<string, string> kv in Items)
                ListItems.Add(new GH_ValueListItem(kv.Key, "\"" + kv.Value + "\""));
        }

        protected override Bitmap Icon => Properties.Resources.MC_FontFamilyPreset;
        public override Guid ComponentGuid => new Guid("d4e5f6a7-b8c9-4d0e-1f20-b3c4d5e6f7a8");
    }
}
