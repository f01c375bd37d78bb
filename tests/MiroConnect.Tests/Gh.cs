using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace MiroConnect.Tests
{
    /// <summary>
    /// Runs a component as the host does: values added to its inputs by name, then solved.
    /// </summary>
    internal static class Gh
    {
        public static T Solve<T>(T component, params (string input, object value)[] inputs) where T : GH_Component
        {
            foreach (var (name, value) in inputs)
            {
                var param = component.Params.Input.Single(p => p.Name == name);
                param.AddVolatileData(new GH_Path(0), param.VolatileData.AllData(false).Count(), value);
            }
            component.ComputeData();
            return component;
        }

        /// <summary>
        /// A left mouse-down in the middle of the button row along the bottom of the component.
        /// </summary>
        public static T Press<T>(T component) where T : GH_Component
        {
            component.Attributes.PerformLayout();
            var b = component.Attributes.Bounds;
            component.Attributes.RespondToMouseDown(new GH_Canvas(),
                new GH_CanvasMouseEvent(MouseButtons.Left, new PointF(b.X + b.Width / 2, b.Bottom - 10)));
            return component;
        }

        public static List<object> Out(this GH_Component component, string output) =>
            component.Params.Output.Single(p => p.Name == output).VolatileData.AllData(false)
                .Select(g => g?.ScriptVariable()).ToList();

        public static string One(this GH_Component component, string output) => (string)component.Out(output).Single();

        public static string Messages(this GH_Component component, GH_RuntimeMessageLevel level) =>
            string.Join("\n", component.RuntimeMessages(level));
    }
}
