// Stand-in for Android.Runtime (Mono.Android): the Java-interop markers the app's code names.
using System;

namespace Android.Runtime
{
    /// <summary>Implemented by every binding object.</summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>Ownership of a JNI handle handed to a binding constructor.</summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    /// <summary>Marks an int parameter that stands for a generated enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
