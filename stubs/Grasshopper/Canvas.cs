// A stand-in for the parts of Grasshopper's canvas that a component's attributes use
// (Grasshopper.GUI, Grasshopper.GUI.Canvas, Grasshopper.Kernel.Attributes). Nothing is drawn on
// screen here: a host lays a component out and hands it mouse events.
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI.Canvas
{
    public class GH_Canvas { }

    public enum GH_CanvasChannel { Wires, Objects, Overlay }

    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseButtons button, PointF canvasLocation)
        {
            Button = button;
            CanvasLocation = canvasLocation;
        }

        public MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>
    /// Where a component stands on the canvas, and how it answers the mouse.
    /// </summary>
    public class GH_ComponentAttributes
    {
        public GH_ComponentAttributes(GH_Component owner) { Owner = owner; }

        public GH_Component Owner { get; }

        public PointF Pivot { get; set; }

        public RectangleF Bounds { get; set; }

        public void PerformLayout() => Layout();

        /// <summary>A box 120 wide, with a row of 20 for each input or output, whichever are more.</summary>
        protected virtual void Layout()
        {
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            Bounds = new RectangleF(Pivot.X, Pivot.Y, 120, 20 * rows);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) =>
            GH_ObjectResponse.Ignore;
    }
}
