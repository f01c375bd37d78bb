// A stand-in for Grasshopper's data trees (Grasshopper.Kernel.Data), holding only what
// MiroConnect, its host stand-in and its tests use.
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// The address of one branch in a data tree, such as {0;1}.
    /// </summary>
    public class GH_Path
    {
        private readonly int[] indices;

        public GH_Path(params int[] indices) { this.indices = indices; }

        public override bool Equals(object obj) => obj is GH_Path other && indices.SequenceEqual(other.indices);

        public override int GetHashCode() => indices.Aggregate(17, (h, i) => h * 31 + i);

        public override string ToString() => "{" + string.Join(";", indices) + "}";
    }

    /// <summary>
    /// A data tree: branches of items, each branch at its own path, in the order they were added.
    /// </summary>
    public class GH_Structure<T> where T : IGH_Goo
    {
        private readonly List<GH_Path> paths = new List<GH_Path>();

        public IList<List<T>> Branches { get; } = new List<List<T>>();

        public IList<GH_Path> Paths => paths;

        public bool IsEmpty => Branches.All(b => b.Count == 0);

        /// <summary>Every item of every branch in order, nulls left out when skipNulls is set.</summary>
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) =>
            Branches.SelectMany(b => b).Where(g => !skipNulls || g != null).Cast<IGH_Goo>();

        public void Append(T data, GH_Path path) => Insert(data, path, Branch(path).Count);

        /// <summary>Puts data at index of the branch at path, padding the branch with nulls.</summary>
        public void Insert(T data, GH_Path path, int index)
        {
            var branch = Branch(path);
            while (branch.Count <= index) branch.Add(default(T));
            branch[index] = data;
        }

        public void Clear()
        {
            paths.Clear();
            Branches.Clear();
        }

        private List<T> Branch(GH_Path path)
        {
            int i = paths.IndexOf(path);
            if (i >= 0) return Branches[i];
            paths.Add(path);
            Branches.Add(new List<T>());
            return Branches[Branches.Count - 1];
        }
    }
}
