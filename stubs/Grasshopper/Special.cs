// A stand-in for Grasshopper's value list (Grasshopper.Kernel.Special), holding only what
// MiroConnect, its host stand-in and its tests use.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    /// <summary>
    /// A named value; an expression in double quotes gives the text inside them.
    /// </summary>
    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; }
        public string Expression { get; }

        public IGH_Goo Value =>
            new GH_String(Expression.Length >= 2 && Expression.StartsWith("\"") && Expression.EndsWith("\"")
                ? Expression.Substring(1, Expression.Length - 2)
                : Expression);
    }

    public class GH_ValueList : GH_DocumentObject
    {
        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();

        public override Guid ComponentGuid => Guid.Empty;
    }
}
