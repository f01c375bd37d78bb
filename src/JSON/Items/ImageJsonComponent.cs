/*
 * Builds Miro image request bodies from three alternative sources per index (Bitmap, local file or
 * URL), each with optional position and parent JSONs. SolveInstance flattens every input and sizes
 * the output by the longest of the URL, file path, bitmap and position lists. For each index it
 * tries the sources in that priority order. Bitmaps and files become bytes and go to
 * ImageBuilders.BuildImageUploadSentinel with a MIME type, while a URL goes to BuildImageBody. An
 * index with no usable source, or a missing file, yields a null entry so that output positions
 * stay aligned with input indices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace MiroConnect.JSON.Items
{
    public class ImageJsonComponent : GH_Component
    {
        public ImageJsonComponent() : base(
            "Image JSON", "ImageJSON",
            "Builds Miro image request bodies from lists of URLs, file paths, or Bitmaps.",
            "MiroConnect", "Items JSON") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Image URL", "URL", "List or tree of public image URLs (optional).", GH_ParamAccess.tree);
            pManager.AddTextParameter("File Path", "F", "List or tree of local file paths (optional). Takes priority over URL.", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Bitmap", "B", "List or tree of Bitmap objects (optional). Takes priority over File Path and URL.", GH_ParamAccess.tree);
            pManager.AddTextParameter("Position JSON", "G", "List or tree of Position JSONs from the Position component (optional).", GH_ParamAccess.tree);
            pManager.AddTextParameter("Parent JSON", "P", "List or tree of Parent JSONs from the Parent component (optional).", GH_ParamAccess.tree);
            // Every input is optional, so the case with nothing supplied is handled in
            // SolveInstance with a warning.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Item JSON", "J", "List of image request body JSONs for use with Create Item.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_String> urlTree, filePathTree, posTree, parentTree;
            GH_Structure<IGH_Goo> bitmapTree;
            DA.GetDataTree(0, out urlTree);
            DA.GetDataTree(1, out filePathTree);
            DA.GetDataTree(2, out bitmapTree);
            DA.GetDataTree(3, out posTree);
            DA.GetDataTree(4, out parentTree);

            var urls = Flatten(urlTree);
            var filePaths = Flatten(filePathTree);
            var bitmaps = FlattenGoo(bitmapTree);
            var positions = Flatten(posTree);
            var parents = Flatten(parentTree);

            // Parents do not count toward n; only URLs, file paths, bitmaps and positions do.
            // Example: 2 URLs and 3 positions give n = 3, and index 2 reuses the second URL.
            int n = Math.Max(Math.Max(urls.Count, filePaths.Count), Math.Max(bitmaps.Count, positions.Count));
            if (n == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Provide an Image URL, File Path, or Bitmap.");
                return;
            }

            var results = new List<string>(n);
            for (int i = 0; i < n; i++)
            {
                string pos    = Pick(positions, i);
                string parent = Pick(parents, i);

                // Bitmap -> upload sentinel
                IGH_Goo bitmapGoo = Pick(bitmaps, i);
                // ScriptVariable unwraps the goo; a value that is not a System.Drawing.Bitmap, or
                // a null entry, falls through to the file path and URL checks.
                Bitmap bmp = bitmapGoo?.ScriptVariable() as Bitmap;
                if (bmp != null)
                {
                    // Bitmaps are always re-encoded as PNG by BitmapToBytes, which is why the MIME
                    // type is fixed to image/png here.
                    results.Add(JsonBuilders.ImageBuilders.BuildImageUploadSentinel(
                        BitmapToBytes(bmp), "image/png", pos, parent));
                    continue;
                }

                // File path -> upload sentinel
                string filePath = Pick(filePaths, i);
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    // A missing file reports an error tagged with the index and emits null; it
                    // does not fall back to a URL at the same index.
                    if (!File.Exists(filePath))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"[{i}] File not found: {filePath}");
                        results.Add(null);
                        continue;
                    }
                    // Here the MIME type comes from the file extension, and the raw file bytes are
                    // sent without re-encoding.
                    results.Add(JsonBuilders.ImageBuilders.BuildImageUploadSentinel(
                        File.ReadAllBytes(filePath), MimeTypeFromPath(filePath), pos, parent));
                    continue;
                }

                // URL -> standard
                string url = Pick(urls, i);
                if (!string.IsNullOrWhiteSpace(url))
                {
                    results.Add(JsonBuilders.ImageBuilders.BuildImageBody(url, pos, parent));
                    continue;
                }

                // This null placeholder keeps later results at their own indices.
                results.Add(null);
            }

            DA.SetDataList(0, results);
        }

        private static List<string> Flatten(GH_Structure<GH_String> tree)
        {
            var result = new List<string>();
            foreach (var branch in tree.Branches)
                foreach (var item in branch)
                    if (item != null) result.Add(item.Value);
            return result;
        }

        /// <summary>
        /// Unlike Flatten, this keeps null items, so Pick may return null, and the null-conditional
        /// on ScriptVariable absorbs it.
        /// </summary>
        private static List<IGH_Goo> FlattenGoo(GH_Structure<IGH_Goo> tree)
        {
            var result = new List<IGH_Goo>();
            foreach (var branch in tree.Branches)
                foreach (var item in branch)
                    result.Add(item);
            return result;
        }

        private static string Pick(IList<string> list, int i)
        {
            if (list.Count == 0) return null;
            return list[Math.Min(i, list.Count - 1)];
        }

        /// <summary>
        /// This generic overload serves the IGH_Goo list; calls with string lists bind to the
        /// non-generic overload, because C# prefers a non-generic candidate when both apply.
        /// </summary>
        private static T Pick<T>(IList<T> list, int i) where T : class
        {
            if (list.Count == 0) return null;
            return list[Math.Min(i, list.Count - 1)];
        }

        /// <summary>
        /// Encodes the bitmap into a memory stream and returns a copy of its bytes, and the stream
        /// is disposed afterwards.
        /// </summary>
        private static byte[] BitmapToBytes(Bitmap bmp)
        {
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        private static string MimeTypeFromPath(string path)
        {
            // The extension is compared in lowercase, so ".JPG" maps to image/jpeg; an
            // unrecognised or empty extension such as ".tif" falls through to image/png.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif":  return "image/gif";
                case ".webp": return "image/webp";
                case ".bmp":  return "image/bmp";
                default:      return "image/png";
            }
        }

        protected override Bitmap Icon => Properties.Resources.MC_ImageJson;
        /// <summary>
        /// Grasshopper matches saved definitions to this component by this id, so it must stay
        /// constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid("b4c5d6e7-f8a9-4b0c-1d2e-3f4a5b6c7d8e");
    }
}
