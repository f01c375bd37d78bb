// A stand-in for Grasshopper's data types (Grasshopper.Kernel.Types), holding only what
// MiroConnect, its host stand-in and its tests use.
using System;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// One item of data in a parameter.
    /// </summary>
    public interface IGH_Goo
    {
        /// <summary>The plain value a script would see: a string, a double, an int or an object.</summary>
        object ScriptVariable();

        /// <summary>Takes its value from any object, or from the value of another goo.</summary>
        bool CastFrom(object source);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T Value { get; set; }

        public object ScriptVariable() => Value;

        public bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            Value = Convert(source);
            return true;
        }

        protected abstract T Convert(object source);

        public override string ToString() => System.Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) { Value = value; }
        protected override string Convert(object source) => System.Convert.ToString(source, CultureInfo.InvariantCulture);
    }

    public class GH_Number : GH_Goo<double>
    {
        protected override double Convert(object source) => System.Convert.ToDouble(source, CultureInfo.InvariantCulture);
    }

    public class GH_Integer : GH_Goo<int>
    {
        protected override int Convert(object source) => System.Convert.ToInt32(source, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Wraps any object, such as a Bitmap, that has no goo type of its own.
    /// </summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        protected override object Convert(object source) => source;
    }
}
