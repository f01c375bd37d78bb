/*
 * Gives each component its toolbar icon by reading a PNG embedded in the assembly and decoding it
 * into a Bitmap. Every property passes its own name to Load, so each property name must match the
 * file name of its embedded icon exactly. Nothing is cached and no state is kept between reads.
 */
using System.Drawing;

namespace MiroConnect.Properties
{
    /// <summary>
    /// Component icons, each a 24x24 PNG embedded from Properties/Icons. They are blank
    /// placeholders until the art is drawn.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The resource name is the default namespace path plus the icon name, so MC_Grid looks up
        /// "MiroConnect.Properties.Icons.MC_Grid.png". If no resource has that name,
        /// GetManifestResourceStream gives null and the Bitmap constructor throws, so a missing
        /// icon file fails on first read rather than showing a blank icon. The stream is left open,
        /// as GDI+ needs the stream of a Bitmap made from one for as long as that Bitmap lives.
        /// </summary>
        private static Bitmap Load(string name) =>
            new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("MiroConnect.Properties.Icons." + name + ".png"));

        /// <summary>
        /// Each read of a property loads and decodes the PNG again and returns a new Bitmap, so a
        /// caller that keeps the icon should read it once. Through nameof, renaming a property also
        /// changes the resource it looks for, so the embedded file must be renamed with it.
        /// </summary>
        internal static Bitmap MC_AttachTag => Load(nameof(MC_AttachTag));
        internal static Bitmap MC_CardColorPreset => Load(nameof(MC_CardColorPreset));
        internal static Bitmap MC_CardJson => Load(nameof(MC_CardJson));
        internal static Bitmap MC_CardStyle => Load(nameof(MC_CardStyle));
        internal static Bitmap MC_ConnectorJson => Load(nameof(MC_ConnectorJson));
        internal static Bitmap MC_ConnectorStyle => Load(nameof(MC_ConnectorStyle));
        internal static Bitmap MC_CreateBoard => Load(nameof(MC_CreateBoard));
        internal static Bitmap MC_CreateConnector => Load(nameof(MC_CreateConnector));
        internal static Bitmap MC_CreateItem => Load(nameof(MC_CreateItem));
        internal static Bitmap MC_CreateTag => Load(nameof(MC_CreateTag));
        internal static Bitmap MC_DeleteBoard => Load(nameof(MC_DeleteBoard));
        internal static Bitmap MC_DeleteConnector => Load(nameof(MC_DeleteConnector));
        internal static Bitmap MC_DeleteItem => Load(nameof(MC_DeleteItem));
        internal static Bitmap MC_DetachTag => Load(nameof(MC_DetachTag));
        internal static Bitmap MC_FindBoard => Load(nameof(MC_FindBoard));
        internal static Bitmap MC_FontFamilyPreset => Load(nameof(MC_FontFamilyPreset));
        internal static Bitmap MC_FrameJson => Load(nameof(MC_FrameJson));
        internal static Bitmap MC_FrameStyle => Load(nameof(MC_FrameStyle));
        internal static Bitmap MC_GetAllItems => Load(nameof(MC_GetAllItems));
        internal static Bitmap MC_GetBoard => Load(nameof(MC_GetBoard));
        internal static Bitmap MC_GetConnector => Load(nameof(MC_GetConnector));
        internal static Bitmap MC_GetItem => Load(nameof(MC_GetItem));
        internal static Bitmap MC_GetItemTags => Load(nameof(MC_GetItemTags));
        internal static Bitmap MC_Grid => Load(nameof(MC_Grid));
        internal static Bitmap MC_ImageJson => Load(nameof(MC_ImageJson));
        internal static Bitmap MC_MiroAuth => Load(nameof(MC_MiroAuth));
        internal static Bitmap MC_Offset => Load(nameof(MC_Offset));
        internal static Bitmap MC_Parent => Load(nameof(MC_Parent));
        internal static Bitmap MC_Position => Load(nameof(MC_Position));
        internal static Bitmap MC_ShapeJson => Load(nameof(MC_ShapeJson));
        internal static Bitmap MC_ShapeStyle => Load(nameof(MC_ShapeStyle));
        internal static Bitmap MC_ShapeTypePreset => Load(nameof(MC_ShapeTypePreset));
        internal static Bitmap MC_StickyNoteColorPreset => Load(nameof(MC_StickyNoteColorPreset));
        internal static Bitmap MC_StickyNoteJson => Load(nameof(MC_StickyNoteJson));
        internal static Bitmap MC_StickyNoteStyle => Load(nameof(MC_StickyNoteStyle));
        internal static Bitmap MC_StrokeStylePreset => Load(nameof(MC_StrokeStylePreset));
        internal static Bitmap MC_TagJson => Load(nameof(MC_TagJson));
        internal static Bitmap MC_TextJson => Load(nameof(MC_TextJson));
        internal static Bitmap MC_TextStyle => Load(nameof(MC_TextStyle));
    }
}
