// Stand-in for Java.Lang (Mono.Android): the root of the binding types and the few boxed values and
// reflection entry points the app uses. There is no Java VM: a "Java object" is a plain .NET object.
using System;
using System.Reflection;

namespace Java.Lang
{
    /// <summary>Root of every binding type (real: a .NET peer of a Java object).</summary>
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Each read builds a new Class, so two reads are never the same reference, while Java's
        /// getClass returns one shared object.
        /// </summary>
        public Class Class => new Class(GetType());

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(float value) => new Float(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator int(Object value) => Convert.ToInt32(((IBoxed)value).Value);
        public static explicit operator long(Object value) => Convert.ToInt64(((IBoxed)value).Value);
        public static explicit operator float(Object value) => Convert.ToSingle(((IBoxed)value).Value);
        public static explicit operator double(Object value) => Convert.ToDouble(((IBoxed)value).Value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(((IBoxed)value).Value);
        public static explicit operator string(Object value) => value?.ToString();
    }

    /// <summary>A boxed Java value (Integer, Float, String...).</summary>
    internal interface IBoxed
    {
        object Value { get; }
    }

    public abstract class Boxed<T> : Object, IBoxed
    {
        protected Boxed(T value)
        {
            Value = value;
        }

        public T Value { get; }

        object IBoxed.Value => Value;

        /// <summary>
        /// Formats by .NET rules, so a Boolean prints True and a whole Double prints 1, where Java
        /// prints true and 1.0.
        /// </summary>
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Boxed<T> other && Equals(other.Value, Value);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed class Integer : Boxed<int>
    {
        public Integer(int value) : base(value) { }
        public int IntValue() => Value;
    }

    public sealed class Long : Boxed<long>
    {
        public Long(long value) : base(value) { }
        public long LongValue() => Value;
    }

    public sealed class Float : Boxed<float>
    {
        public Float(float value) : base(value) { }
        public float FloatValue() => Value;
    }

    public sealed class Double : Boxed<double>
    {
        public Double(double value) : base(value) { }
        public double DoubleValue() => Value;
    }

    public sealed class Boolean : Boxed<bool>
    {
        public Boolean(bool value) : base(value) { }
        public bool BooleanValue() => Value;
    }

    /// <summary>java.lang.CharSequence.</summary>
    public interface ICharSequence : Android.Runtime.IJavaObject
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public sealed class String : Boxed<string>, ICharSequence
    {
        public String(string value) : base(value ?? string.Empty) { }
        public int Length() => Value.Length;
        public char CharAt(int index) => Value[index];
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    /// <summary>java.lang.Runnable.</summary>
    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    /// <summary>A java.lang.Runnable running an action.</summary>
    public sealed class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action action)
        {
            this.action = action;
        }

        public void Run() => action();
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string message) : base(message) { }
    }

    /// <summary>java.lang.Class over the .NET type.</summary>
    public sealed class Class : Object
    {
        internal Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string Name => Type.FullName;

        public string SimpleName => Type.Name;

        public static Class FromType(Type type) => new Class(type);

        /// <summary>Fields declared by this class; throws NoSuchFieldException as Java does.</summary>
        public Reflect.Field GetDeclaredField(string name)
        {
            FieldInfo field = Type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field == null)
                throw new NoSuchFieldException(name);
            return new Reflect.Field(field);
        }

        public override string ToString() => "class " + Name;
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>java.lang.reflect.Field over a .NET field.</summary>
    public sealed class Field : Java.Lang.Object
    {
        readonly FieldInfo field;

        internal Field(FieldInfo field)
        {
            this.field = field;
        }

        /// <summary>
        /// This stub only stores the flag: Get and Set reach private fields whatever its value,
        /// where Java throws IllegalAccessException unless it was set.
        /// </summary>
        public bool Accessible { get; set; }

        public int GetInt(Java.Lang.Object obj) => Convert.ToInt32(field.GetValue(obj));

        /// <summary>
        /// A field holding a plain .NET value such as an int reads as null here, where Java boxes
        /// primitives into Integer and the like.
        /// </summary>
        public Java.Lang.Object Get(Java.Lang.Object obj) => field.GetValue(obj) as Java.Lang.Object;

        public void Set(Java.Lang.Object obj, object value) => field.SetValue(obj, value);
    }
}
