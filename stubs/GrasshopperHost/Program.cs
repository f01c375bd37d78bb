// A stand-in for Grasshopper's canvas. It loads a plug-in (.gha) as Grasshopper does, lists what
// the plug-in offers, and runs one component: inputs in, solve, button pressed on request,
// outputs and runtime messages printed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;

namespace GrasshopperHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: GrasshopperHost.exe PATH.gha [\"NAME\" [--press] [\"INPUT=VALUE\" ...]]");
                return 2;
            }

            var objects = Load(args[0]);
            if (args.Length == 1)
            {
                foreach (var o in objects)
                    Console.WriteLine($"{o.Category} | {o.SubCategory} | {o.Name} | {o.NickName}" +
                        (o.Icon_24x24 == null ? " | no icon" : ""));
                return 0;
            }

            var target = objects.FirstOrDefault(o => o.Name == args[1]);
            if (target == null)
            {
                Console.Error.WriteLine($"'{args[1]}' is not in this plug-in. It holds: " +
                    string.Join(", ", objects.Select(o => o.Name)));
                return 1;
            }

            if (target is GH_ValueList list)
            {
                foreach (var item in list.ListItems)
                    Console.WriteLine($"{item.Name}: {item.Value.ScriptVariable()}");
                return 0;
            }

            var component = (GH_Component)target;
            bool press = false;
            foreach (var arg in args.Skip(2))
            {
                if (arg == "--press") { press = true; continue; }
                int eq = arg.IndexOf('=');
                var input = eq < 0 ? null : component.Params.Input.FirstOrDefault(p => p.Name == arg.Substring(0, eq));
                if (input == null)
                {
                    Console.Error.WriteLine($"'{arg}' names no input of {component.Name}. Its inputs: " +
                        string.Join(", ", component.Params.Input.Select(p => p.Name)));
                    return 1;
                }
                // A name given again adds the next item of that input's list.
                input.AddVolatileData(new GH_Path(0), input.VolatileData.AllData(false).Count(), arg.Substring(eq + 1));
            }

            component.ComputeData();
            if (press)
            {
                // A left click in the middle of the button row along the bottom of the component.
                var attributes = component.Attributes;
                attributes.PerformLayout();
                var b = attributes.Bounds;
                attributes.RespondToMouseDown(new GH_Canvas(),
                    new GH_CanvasMouseEvent(MouseButtons.Left, new PointF(b.X + b.Width / 2, b.Bottom - 10)));
            }

            foreach (var output in component.Params.Output)
                foreach (var goo in output.VolatileData.AllData(false))
                    Console.WriteLine($"{output.Name}: {goo?.ScriptVariable() ?? "<null>"}");
            foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                foreach (var message in component.RuntimeMessages(level))
                    Console.WriteLine($"{level}: {message}");
            return 0;
        }

        /// <summary>
        /// Creates every public, non-abstract component or value list that has a public
        /// parameterless constructor.
        /// </summary>
        private static List<GH_DocumentObject> Load(string path) =>
            Assembly.LoadFrom(path).GetExportedTypes()
                .Where(t => !t.IsAbstract && typeof(GH_DocumentObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_DocumentObject)Activator.CreateInstance(t))
                .ToList();
    }
}
