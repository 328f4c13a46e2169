// Stand-in for Android.Content.Res (Mono.Android): the app's resources and assets as the build step leaves
// them in the output folder (<output>/Resources/..., <output>/Assets/...), with ids from the app's generated
// Resource class; styled attributes come from the XML attributes of an inflated element.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    #region Resources

    /// <summary>The app's resources: ids and names from the Resource class, files and values from Resources/.</summary>
    public class Resources : Java.Lang.Object
    {
        internal Resources(ResourceTable table)
        {
            Table = table;
            DisplayMetrics = new DisplayMetrics();
            // The app theme has style id 0, so obtaining attributes through it never falls back to
            // theme values; on Android the manifest theme supplies them.
            AppTheme = new Theme(this, 0);
        }

        internal ResourceTable Table { get; }

        internal Theme AppTheme { get; }

        public DisplayMetrics DisplayMetrics { get; }

        /// <summary>The id of a resource by name ("name" with a type, or "type/name", "package:type/name"); 0 when unknown.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            // The package part and defPackage are dropped, so every name is looked up in this
            // app's table. For example, "android:string/x" finds an app string named x or gives 0,
            // where Android looks in the framework package.
            int colon = name.IndexOf(':');
            if (colon >= 0)
                name = name.Substring(colon + 1);
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            return Table.GetId(defType, name);
        }

        /// <summary>
        /// The name always carries this app's package, even for android.R.id.content, which Android
        /// names android:id/content.
        /// </summary>
        public string GetResourceName(int id) => Table.TryGetName(id, out var type, out var name) ? $"{ActivityThread.PackageName}:{type}/{name}" : throw new NotFoundException(id);

        public string GetResourceEntryName(int id) => Table.TryGetName(id, out _, out var name) ? name : throw new NotFoundException(id);

        public string GetResourceTypeName(int id) => Table.TryGetName(id, out var type, out _) ? type : throw new NotFoundException(id);

        public string GetString(int id) => Table.GetValue(id) ?? throw new NotFoundException(id);

        /// <summary>
        /// The theme is ignored. A color-state-list file under res/color has no value here and
        /// throws NotFoundException; Android returns its default color.
        /// </summary>
        public Color GetColor(int id, Theme theme) => Color.ParseColor(Table.GetValue(id) ?? throw new NotFoundException(id));

        public float GetDimension(int id) => Table.ParseDimension(Table.GetValue(id) ?? throw new NotFoundException(id), DisplayMetrics);

        /// <summary>A font resource (a file of Resources/font).</summary>
        public Typeface GetFont(int id) => Typeface.CreateFromFile(Table.GetFile(id) ?? throw new NotFoundException(id));

        /// <summary>Opens an XML resource file (drawable, anim, layout...) of the app.</summary>
        public System.Xml.XmlReader GetXml(int id)
        {
            string path = Table.GetFile(id);
            if (path == null || !path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                throw new NotFoundException(id);
            return System.Xml.XmlReader.Create(path);
        }

        /// <summary>A drawable resource: its class follows the file (vector, shape, bitmap...).</summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            string path = Table.GetFile(id);
            if (path == null)
            {
                string color = Table.GetValue(id);
                if (color != null)
                    return new ColorDrawable(Color.ParseColor(color));
                throw new NotFoundException(id);
            }
            return Drawable.FromResourceFile(path);
        }

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        public class NotFoundException : AndroidRuntimeException
        {
            public NotFoundException(int id) : base($"Resource ID #0x{id:x}")
            {
            }

            public NotFoundException(string message) : base(message)
            {
            }
        }

        #region Theme

        /// <summary>A theme: the attributes of a style, read together with an element's XML attributes.</summary>
        public class Theme : Java.Lang.Object
        {
            readonly Resources resources;

            internal Theme(Resources resources, int styleId)
            {
                this.resources = resources;
                StyleId = styleId;
            }

            public int StyleId { get; }

            public Resources Resources => resources;

            /// <summary>
            /// The values of the given attributes: from the element's XML attributes, then from its style="@style/x",
            /// then from the default style resource and the theme.
            /// </summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                // defStyleAttr is never read; Android looks that attribute up in the theme to find
                // a default style.
                var table = resources.Table;
                var names = new string[attrs.Length];
                var values = new string[attrs.Length];
                string elementStyle = set?.GetAttributeValue(null, "style");
                for (int index = 0; index < attrs.Length; index++)
                {
                    string name = table.TryGetName(attrs[index], out _, out var attrName) ? attrName : null;
                    names[index] = name;
                    if (name == null)
                        continue;
                    bool framework = name.StartsWith("android:", StringComparison.Ordinal);
                    string localName = framework ? name.Substring("android:".Length) : name;
                    string value = set?.GetAttributeValue(framework ? LayoutAttributes.AndroidNamespace : LayoutAttributes.AppNamespace, localName);
                    value ??= table.GetStyleItem(elementStyle, name);
                    value ??= defStyleRes != 0 ? table.GetStyleItem(table.ReferenceTo(defStyleRes), name) : null;
                    value ??= StyleId != 0 ? table.GetStyleItem(table.ReferenceTo(StyleId), name) : null;
                    values[index] = value;
                }
                return new TypedArray(resources, names, values);
            }

            public TypedArray ObtainStyledAttributes(int[] attrs) => ObtainStyledAttributes(null, attrs, 0, 0);
        }

        #endregion
    }

    #endregion

    #region TypedArray

    /// <summary>Values of styled attributes, by index into the styleable array.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Resources resources;
        readonly string[] names;
        readonly string[] values;

        internal TypedArray(Resources resources, string[] names, string[] values)
        {
            this.resources = resources;
            this.names = names;
            this.values = values;
        }

        public int Length() => values.Length;

        public bool HasValue(int index) => Raw(index) != null;

        string Raw(int index) => index >= 0 && index < values.Length ? values[index] : null;

        /// <summary>The value with @string/@color/@dimen/@integer/@bool references followed.</summary>
        string Resolved(int index) => resources.Table.ResolveValue(Raw(index));

        public string GetString(int index) => Resolved(index);

        public string GetText(int index) => Resolved(index);

        public bool GetBoolean(int index, bool defValue)
        {
            string value = Resolved(index);
            return value == null ? defValue : bool.Parse(value);
        }

        public int GetInt(int index, int defValue)
        {
            string value = Resolved(index);
            return value == null ? defValue : resources.Table.ParseInteger(names[index], value);
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue)
        {
            string value = Resolved(index);
            return value == null ? defValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public int GetColor(int index, int defValue)
        {
            string value = Resolved(index);
            return value == null ? defValue : Color.ParseColor(value).ToArgb();
        }

        public int GetResourceId(int index, int defValue)
        {
            string value = Raw(index);
            if (value == null || !value.StartsWith("@", StringComparison.Ordinal))
                return defValue;
            int id = resources.Table.GetIdOfReference(value);
            return id == 0 ? defValue : id;
        }

        public float GetDimension(int index, float defValue)
        {
            string value = Resolved(index);
            return value == null ? defValue : resources.Table.ParseDimension(value, resources.DisplayMetrics);
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            string value = Resolved(index);
            // Math.Round rounds halves to even, so 2.5 px gives 2, and a size under 0.5 px gives
            // 0; Android rounds halves away from zero and turns any nonzero size into at least 1
            // px.
            return value == null ? defValue : (int)Math.Round(resources.Table.ParseDimension(value, resources.DisplayMetrics));
        }

        public Drawable GetDrawable(int index)
        {
            int id = GetResourceId(index, 0);
            if (id != 0)
                return resources.GetDrawable(id);
            string value = Resolved(index);
            return value != null && value.StartsWith("#", StringComparison.Ordinal) ? new ColorDrawable(Color.ParseColor(value)) : null;
        }

        /// <summary>
        /// This does nothing, so the array stays usable after recycling, and a second Recycle does
        /// not throw as it does on Android.
        /// </summary>
        public void Recycle()
        {
        }
    }

    #endregion

    #region ColorStateList

    public class ColorStateList : Java.Lang.Object
    {
        ColorStateList(Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }

    #endregion

    #region AssetManager

    /// <summary>The app's assets: the files under &lt;output&gt;/Assets.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal AssetManager(string root)
        {
            Root = root;
        }

        internal string Root { get; }

        string PathOf(string path) => System.IO.Path.Combine(Root, (path ?? string.Empty).Replace('/', System.IO.Path.DirectorySeparatorChar));

        /// <summary>Names of the files and folders in an asset folder ("" is the root).</summary>
        public string[] List(string path)
        {
            string folder = PathOf(path);
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.EnumerateFileSystemEntries(folder).Select(System.IO.Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        public Task<string[]> ListAsync(string path) => Task.Run(() => List(path));

        public Stream Open(string fileName)
        {
            string file = PathOf(fileName);
            if (!File.Exists(file))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(file);
        }
    }

    #endregion

    #region ResourceTable

    /// <summary>
    /// Ids and names from the app's generated Resource class, resource files from &lt;output&gt;/Resources and
    /// values (strings, colors, dimens, styles, attrs) from its values/*.xml.
    /// </summary>
    internal sealed class ResourceTable
    {
        /// <summary>Resource class nested type → resource type name.</summary>
        static readonly Dictionary<string, string> typeNames = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Attribute"] = "attr", ["Boolean"] = "bool", ["Color"] = "color",
            ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Font"] = "font", ["Id"] = "id", ["Integer"] = "integer",
            ["Layout"] = "layout", ["Mipmap"] = "mipmap", ["Raw"] = "raw", ["String"] = "string", ["Style"] = "style", ["Xml"] = "xml",
            ["Menu"] = "menu", ["Array"] = "array",
        };

        readonly Dictionary<(string Type, string Name), int> ids = new Dictionary<(string, string), int>();
        readonly Dictionary<int, (string Type, string Name)> names = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string Type, string Name), string> values = new Dictionary<(string, string), string>();
        readonly Dictionary<string, (string Parent, Dictionary<string, string> Items)> styles = new Dictionary<string, (string, Dictionary<string, string>)>();
        readonly Dictionary<string, Dictionary<string, int>> attrEnums = new Dictionary<string, Dictionary<string, int>>();

        public ResourceTable(Type resourceClass, string resourcesDirectory)
        {
            Directory = resourcesDirectory;
            Add("id", "content", Android.Resource.Id.Content);
            if (resourceClass != null)
            {
                foreach (var nested in resourceClass.GetNestedTypes())
                {
                    if (!typeNames.TryGetValue(nested.Name, out var type))
                        continue;
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (field.FieldType == typeof(int))
                            Add(type, field.Name, (int)field.GetValue(null));
                }
            }
            // Every values* folder is loaded, qualified ones such as values-night or values-fr
            // included, and a later file overwrites an earlier entry of the same name; Android
            // picks values by the device's configuration.
            if (System.IO.Directory.Exists(resourcesDirectory))
                foreach (var folder in System.IO.Directory.GetDirectories(resourcesDirectory, "values*"))
                    foreach (var file in System.IO.Directory.GetFiles(folder, "*.xml"))
                        LoadValues(XDocument.Load(file));
        }

        public string Directory { get; }

        void Add(string type, string name, int id)
        {
            ids[(type, name)] = id;
            names.TryAdd(id, (type, name));
        }

        void LoadValues(XDocument document)
        {
            foreach (var element in document.Root.Elements())
            {
                string name = (string)element.Attribute("name");
                if (name == null)
                    continue;
                switch (element.Name.LocalName)
                {
                    case "style":
                        string parent = (string)element.Attribute("parent");
                        if (parent == null && name.Contains('.'))
                            parent = name.Substring(0, name.LastIndexOf('.'));
                        styles[Normalize(name)] = (parent == null ? null : Normalize(parent.Replace("@style/", string.Empty)),
                            element.Elements("item").ToDictionary(item => (string)item.Attribute("name"), item => item.Value.Trim()));
                        break;
                    case "declare-styleable":
                        foreach (var attr in element.Elements("attr"))
                            LoadAttr(attr);
                        break;
                    case "attr":
                        LoadAttr(element);
                        break;
                    case "item":
                        values[((string)element.Attribute("type"), name)] = element.Value.Trim();
                        break;
                    default:
                        values[(element.Name.LocalName, name)] = element.Value.Trim();
                        break;
                }
            }
        }

        void LoadAttr(XElement attr)
        {
            var options = attr.Elements().Where(option => option.Name.LocalName == "enum" || option.Name.LocalName == "flag").ToList();
            if (options.Count > 0)
                attrEnums[(string)attr.Attribute("name")] = options.ToDictionary(option => (string)option.Attribute("name"), option => ParseNumber((string)option.Attribute("value")));
        }

        static string Normalize(string styleName) => styleName.Replace('.', '_');

        static int ParseNumber(string text) => text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? unchecked((int)Convert.ToUInt32(text.Substring(2), 16))
            : int.Parse(text, CultureInfo.InvariantCulture);

        public int GetId(string type, string name)
        {
            if (type == null || name == null)
                return 0;
            if (type == "style")
                name = Normalize(name);
            return ids.TryGetValue((type, name), out var id) ? id : 0;
        }

        public bool TryGetName(int id, out string type, out string name)
        {
            bool found = names.TryGetValue(id, out var entry);
            type = entry.Type;
            name = entry.Name;
            return found;
        }

        public string ReferenceTo(int id) => TryGetName(id, out var type, out var name) ? $"@{type}/{name}" : null;

        /// <summary>The id named by "@type/name", "@+id/name" or "@android:id/name"; 0 when unknown.</summary>
        public int GetIdOfReference(string reference)
        {
            if (reference == null || !reference.StartsWith("@", StringComparison.Ordinal))
                return 0;
            string body = reference.TrimStart('@', '+');
            int colon = body.IndexOf(':');
            if (colon >= 0)
                body = body.Substring(colon + 1);
            int slash = body.IndexOf('/');
            return slash < 0 ? 0 : GetId(body.Substring(0, slash), body.Substring(slash + 1));
        }

        /// <summary>The value of a values/*.xml resource by id (string, color, dimen...), or null.</summary>
        public string GetValue(int id) => TryGetName(id, out var type, out var name) && values.TryGetValue((type, name), out var value) ? ResolveValue(value) : null;

        /// <summary>Follows @string/@color/@dimen/@integer/@bool references to the value; other text is returned as is.</summary>
        public string ResolveValue(string value)
        {
            // Only @ references are followed here; theme references such as ?attr/x come back as
            // text, where Android resolves them against the theme. Of the framework colors, only
            // transparent, white and black are known.
            for (int depth = 0; depth < 10 && value != null && value.StartsWith("@", StringComparison.Ordinal); depth++)
            {
                string body = value.Substring(1);
                if (body.StartsWith("android:color/", StringComparison.Ordinal))
                    return body.Substring("android:color/".Length) switch { "transparent" => "#00000000", "white" => "#FFFFFFFF", "black" => "#FF000000", _ => value };
                int slash = body.IndexOf('/');
                if (slash < 0 || !values.TryGetValue((body.Substring(0, slash), body.Substring(slash + 1)), out var next))
                    return value;
                value = next;
            }
            return value;
        }

        /// <summary>An item of a style (following its parents) by attribute name; style is "@style/x" or null.</summary>
        public string GetStyleItem(string style, string attribute)
        {
            string name = style?.Replace("@style/", string.Empty);
            for (int depth = 0; depth < 20 && name != null; depth++)
            {
                if (!styles.TryGetValue(Normalize(name), out var entry))
                    return null;
                if (entry.Items.TryGetValue(attribute, out var value) || entry.Items.TryGetValue("android:" + attribute, out value))
                    return value;
                name = entry.Parent;
            }
            return null;
        }

        /// <summary>An integer attribute value: a number, or an enum/flag name declared in attrs.xml.</summary>
        public int ParseInteger(string attribute, string value)
        {
            if (attribute != null && attrEnums.TryGetValue(attribute, out var options))
            {
                var parts = value.Split('|').Select(part => part.Trim()).ToList();
                if (parts.All(options.ContainsKey))
                    return parts.Aggregate(0, (result, part) => result | options[part]);
            }
            return ParseNumber(value);
        }

        public float ParseDimension(string value, DisplayMetrics metrics)
        {
            value = ResolveValue(value).Trim();
            int split = value.Length;
            while (split > 0 && !char.IsDigit(value[split - 1]) && value[split - 1] != '.')
                split--;
            float number = float.Parse(value.Substring(0, split), CultureInfo.InvariantCulture);
            return value.Substring(split) switch
            {
                "dp" or "dip" => TypedValue.ApplyDimension(ComplexUnitType.Dip, number, metrics),
                "sp" => TypedValue.ApplyDimension(ComplexUnitType.Sp, number, metrics),
                "pt" => TypedValue.ApplyDimension(ComplexUnitType.Pt, number, metrics),
                "in" => TypedValue.ApplyDimension(ComplexUnitType.In, number, metrics),
                "mm" => TypedValue.ApplyDimension(ComplexUnitType.Mm, number, metrics),
                _ => number,
            };
        }

        /// <summary>The file of a file-based resource (layout, drawable, anim, font...), or null.</summary>
        public string GetFile(int id)
        {
            if (!TryGetName(id, out var type, out var name) || !System.IO.Directory.Exists(Directory))
                return null;
            // The matching folder with the shortest name wins, e.g. drawable before drawable-hdpi,
            // and drawable names are also searched in mipmap folders. Android instead picks the
            // folder whose qualifiers best match the device.
            var folders = System.IO.Directory.GetDirectories(Directory)
                .Where(folder => { string folderName = System.IO.Path.GetFileName(folder); return folderName == type || folderName.StartsWith(type + "-", StringComparison.Ordinal) || (type == "drawable" && folderName.StartsWith("mipmap", StringComparison.Ordinal)); })
                .OrderBy(folder => System.IO.Path.GetFileName(folder).Length);
            foreach (var folder in folders)
            {
                var file = System.IO.Directory.GetFiles(folder, name + ".*").FirstOrDefault(path => System.IO.Path.GetFileNameWithoutExtension(path) == name);
                if (file != null)
                    return file;
            }
            return null;
        }
    }

    #endregion
}
