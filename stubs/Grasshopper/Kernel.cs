// A stand-in for Grasshopper's kernel (Grasshopper.Kernel), holding only what MiroConnect, its
// host stand-in and its tests use. It solves as plainly as it can: ComputeData runs
// SolveInstance once, with every input's data as one tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    /// <summary>
    /// What the toolbar shows of any object the plug-in offers.
    /// </summary>
    public abstract class GH_DocumentObject
    {
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }

        protected virtual Bitmap Icon => null;

        public Bitmap Icon_24x24 => Icon;

        public abstract Guid ComponentGuid { get; }
    }

    public interface IGH_Param
    {
        string Name { get; }
        string NickName { get; }
        GH_ParamAccess Access { get; }
        bool Optional { get; set; }

        /// <summary>The data the param holds when nothing is added to it: its registered default.</summary>
        GH_Structure<IGH_Goo> PersistentData { get; }

        GH_Structure<IGH_Goo> VolatileData { get; }

        /// <summary>Casts data to the param's type and puts it at index of the branch at path.</summary>
        void AddVolatileData(GH_Path path, int index, object data);
    }

    public class GH_Param<T> : IGH_Param where T : class, IGH_Goo, new()
    {
        public GH_Param(string name, string nickname, string description, GH_ParamAccess access)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Access = access;
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public GH_ParamAccess Access { get; }
        public bool Optional { get; set; }
        public GH_Structure<IGH_Goo> PersistentData { get; } = new GH_Structure<IGH_Goo>();
        public GH_Structure<IGH_Goo> VolatileData { get; } = new GH_Structure<IGH_Goo>();

        public void AddVolatileData(GH_Path path, int index, object data) =>
            VolatileData.Insert(Cast(data), path, index);

        internal static T Cast(object data)
        {
            if (data == null) return null;
            var goo = new T();
            goo.CastFrom(data);
            return goo;
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public abstract class GH_Component : GH_DocumentObject
    {
        private readonly Dictionary<GH_RuntimeMessageLevel, List<string>> messages =
            new Dictionary<GH_RuntimeMessageLevel, List<string>>();

        protected GH_ComponentAttributes m_attributes;

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        public GH_ComponentAttributes Attributes
        {
            get
            {
                if (m_attributes == null) CreateAttributes();
                return m_attributes;
            }
        }

        public virtual void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!messages.ContainsKey(level)) messages[level] = new List<string>();
            messages[level].Add(text);
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.TryGetValue(level, out var list) ? list : new List<string>();

        /// <summary>Clears the outputs and messages, then solves once. An exception becomes an error message.</summary>
        public void ComputeData()
        {
            messages.Clear();
            foreach (var output in Params.Output) output.VolatileData.Clear();
            try
            {
                // SolveInstance runs once here, with each input's whole tree, and it runs even
                // when a non-optional input holds no data. Grasshopper instead calls it once per
                // iteration over the item and list inputs, and skips it with a warning when a
                // non-optional input collected no data.
                SolveInstance(new GH_DataAccess(this));
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + ex.Message);
            }
        }

        /// <summary>Grasshopper solves the document again at once; here the component alone is solved.</summary>
        public void ExpireSolution(bool recompute)
        {
            if (recompute) ComputeData();
        }

        public class GH_ComponentParamServer
        {
            public List<IGH_Param> Input { get; } = new List<IGH_Param>();
            public List<IGH_Param> Output { get; } = new List<IGH_Param>();
        }

        public class GH_InputParamManager
        {
            private readonly List<IGH_Param> inputs;

            internal GH_InputParamManager(List<IGH_Param> inputs) { this.inputs = inputs; }

            public IGH_Param this[int index] => inputs[index];

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new GH_Param<GH_String>(name, nickname, description, access), null);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) =>
                Add(new GH_Param<GH_String>(name, nickname, description, access), @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new GH_Param<GH_Number>(name, nickname, description, access), null);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
                Add(new GH_Param<GH_Number>(name, nickname, description, access), @default);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new GH_Param<GH_Integer>(name, nickname, description, access), null);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) =>
                Add(new GH_Param<GH_Integer>(name, nickname, description, access), @default);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new GH_Param<GH_ObjectWrapper>(name, nickname, description, access), null);

            private int Add<T>(GH_Param<T> param, object @default) where T : class, IGH_Goo, new()
            {
                if (@default != null) param.PersistentData.Append(GH_Param<T>.Cast(@default), new GH_Path(0));
                inputs.Add(param);
                return inputs.Count - 1;
            }
        }

        public class GH_OutputParamManager
        {
            private readonly List<IGH_Param> outputs;

            internal GH_OutputParamManager(List<IGH_Param> outputs) { this.outputs = outputs; }

            public void AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                outputs.Add(new GH_Param<GH_String>(name, nickname, description, access));
            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                outputs.Add(new GH_Param<GH_Number>(name, nickname, description, access));
        }

        /// <summary>
        /// Hands SolveInstance the data of the inputs, each input's default where it has none, and
        /// keeps what it sets on the outputs, nulls included.
        /// </summary>
        private class GH_DataAccess : IGH_DataAccess
        {
            private readonly GH_Component owner;

            public GH_DataAccess(GH_Component owner) { this.owner = owner; }

            private GH_Structure<IGH_Goo> Input(int index)
            {
                var param = owner.Params.Input[index];
                return param.VolatileData.IsEmpty ? param.PersistentData : param.VolatileData;
            }

            public bool GetData<T>(int index, ref T destination)
            {
                // Only the first item of the input's tree is read, nulls included, so a list given
                // to an item input yields its first entry. Grasshopper yields the item that
                // belongs to the current iteration.
                var goo = Input(index).AllData(false).FirstOrDefault();
                if (goo == null) return false;
                object value = goo.ScriptVariable();
                if (goo is T same) destination = same;
                else if (value is T plain) destination = plain;
                else
                {
                    try { destination = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
                    catch (Exception) { return false; }
                }
                return true;
            }

            public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
            {
                var source = Input(index);
                tree = new GH_Structure<T>();
                for (int b = 0; b < source.Branches.Count; b++)
                    foreach (var goo in source.Branches[b])
                        tree.Append(goo is T t ? t : default(T), source.Paths[b]);
                return true;
            }

            public bool SetData(int index, object data)
            {
                // Every call writes item 0 of branch {0}, so a second SetData on the same output
                // overwrites the first. Grasshopper places the value at the path and index of the
                // current iteration.
                owner.Params.Output[index].AddVolatileData(new GH_Path(0), 0, data);
                return true;
            }

            public bool SetDataList(int index, IEnumerable data)
            {
                var output = owner.Params.Output[index];
                int i = 0;
                foreach (var item in data)
                    output.AddVolatileData(new GH_Path(0), i++, item);
                return true;
            }
        }
    }
}
