// Stand-in for Android.Util (Mono.Android): the attribute set of an inflated XML element, the fixed screen
// metrics of this device and unit conversion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    /// <summary>The XML attributes of an element being inflated.</summary>
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        /// <summary>The value of an attribute by namespace URI (null: any namespace) and local name, or null.</summary>
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
        string PositionDescription { get; }
    }

    /// <summary>The attributes of one layout element, as written in the XML.</summary>
    internal sealed class LayoutAttributes : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        readonly List<(string Namespace, string Name, string Value)> attributes;

        public LayoutAttributes(IEnumerable<(string Namespace, string Name, string Value)> attributes, string position)
        {
            this.attributes = attributes.ToList();
            PositionDescription = position;
        }

        public int AttributeCount => attributes.Count;

        public string PositionDescription { get; }

        public string GetAttributeName(int index) => attributes[index].Name;

        public string GetAttributeValue(int index) => attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var attribute in attributes)
                if (attribute.Name == name && (namespaceUri == null ? attribute.Namespace == string.Empty : NamespaceMatches(namespaceUri, attribute.Namespace)))
                    return attribute.Value;
            return null;
        }

        /// <summary>Any namespace other than android's counts as the app's own (res-auto or res/&lt;package&gt;).</summary>
        static bool NamespaceMatches(string wanted, string actual) =>
            wanted == actual || (wanted == AppNamespace && actual != AndroidNamespace && actual.StartsWith("http://schemas.android.com/apk/res", StringComparison.Ordinal));

        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            int id = Android.App.ActivityThread.Resources.Table.GetIdOfReference(GetAttributeValue(namespaceUri, attribute));
            return id == 0 ? defaultValue : id;
        }

        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue) =>
            bool.TryParse(GetAttributeValue(namespaceUri, attribute), out var value) ? value : defaultValue;

        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue) =>
            int.TryParse(GetAttributeValue(namespaceUri, attribute), out var value) ? value : defaultValue;
    }

    /// <summary>The screen of this device: 1080 x 2400 pixels at 420 dpi.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
        public float ScaledDensity { get; set; } = 2.625f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2400;
        public float Xdpi { get; set; } = 420f;
        public float Ydpi { get; set; } = 420f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            // Null metrics fall back to this stub's fixed screen, whereas Android throws for any
            // unit that needs the metrics.
            metrics ??= new DisplayMetrics();
            return unit switch
            {
                ComplexUnitType.Dip => value * metrics.Density,
                ComplexUnitType.Sp => value * metrics.ScaledDensity,
                ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
                ComplexUnitType.In => value * metrics.Xdpi,
                ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
                _ => value,
            };
        }
    }

    /// <summary>
    /// This derives from System.Exception, not from Java.Lang.Exception as
    /// Android.Util.AndroidException does.
    /// </summary>
    public class AndroidException : Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
