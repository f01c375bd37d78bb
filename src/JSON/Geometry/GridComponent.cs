/*
 * Computes center positions for a row-major grid of equally sized cells and outputs one position
 * JSON string per cell, each built by SharedBuilders.BuildGeometry. SolveInstance reads the eight
 * inputs, clamps the count and row length, derives a cell pitch from size plus gap, and maps each
 * item index to a column and a row. Every cell gets the same width and height and a rotation of 0.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using MiroConnect.JsonBuilders;

namespace MiroConnect.JSON.Geometry
{
    public class GridComponent : GH_Component
    {
        public GridComponent()
            : base("Grid", "Grid",
                  "Generates a list of Position JSONs arranged in a grid. Items fill left to right, then top to bottom.",
                  "MiroConnect", "Geometry") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Count", "N", "Total number of items in the grid.", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Items Per Row", "R", "Number of items per row.", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("Width", "W", "Width of each item in pixels.", GH_ParamAccess.item, 200.0);
            pManager.AddNumberParameter("Height", "H", "Height of each item in pixels.", GH_ParamAccess.item, 200.0);
            pManager.AddNumberParameter("Gap X", "GX", "Horizontal gap between items in pixels.", GH_ParamAccess.item, 20.0);
            pManager.AddNumberParameter("Gap Y", "GY", "Vertical gap between items in pixels.", GH_ParamAccess.item, 20.0);
            pManager.AddNumberParameter("Origin X", "X", "Center X of the first item (top-left of grid).", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Origin Y", "Y", "Center Y of the first item (top-left of grid).", GH_ParamAccess.item, 0.0);

            pManager[3].Optional = true;
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Position JSON", "G", "List of Position JSONs, one per grid cell.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Initial values match the registered defaults, so a failed GetData leaves each one at
            // its default.
            int count = 1, itemsPerRow = 4;
            double width = 200, height = 200, gapX = 20, gapY = 20;
            double originX = 0, originY = 0;

            DA.GetData(0, ref count);
            DA.GetData(1, ref itemsPerRow);
            DA.GetData(2, ref width);
            DA.GetData(3, ref height);
            DA.GetData(4, ref gapX);
            DA.GetData(5, ref gapY);
            DA.GetData(6, ref originX);
            DA.GetData(7, ref originY);

            // Clamping keeps the divisor used by the modulo and division non-zero, and a count of
            // zero or less still yields one cell.
            if (itemsPerRow < 1) itemsPerRow = 1;
            if (count < 1) count = 1;

            // Cell pitch: with width 200 and gap 20, neighbouring centers are 220 apart, so gaps
            // fall only between cells and not before the first one.
            double cellW = width + gapX;
            double cellH = height + gapY;

            var results = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                // col wraps at the items per row, and row grows every full row.
                int col = i % itemsPerRow;
                int row = i / itemsPerRow;
                // Example: count 6, four per row, pitch 220: item 5 is col 1, row 1, centered at
                // origin plus (220, 220).
                double x = originX + col * cellW;
                double y = originY + row * cellH;
                results.Add(SharedBuilders.BuildGeometry(x, y, width, height, 0));
            }

            DA.SetDataList(0, results);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MC_Grid;

        public override Guid ComponentGuid => new Guid("e9f0a1b2-c3d4-4e5f-6a7b-8c9d0e1f2a3b");
    }
}
