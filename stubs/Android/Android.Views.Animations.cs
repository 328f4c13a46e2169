// Stand-in for Android.Views.Animations (Mono.Android): view animations loaded from Resources/anim (kept with
// their duration, not played).
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        /// <summary>The anim resource name (e.g. "fade_in").</summary>
        public string ResourceName { get; internal set; }

        public long Duration { get; set; }

        public override string ToString() => "Animation " + ResourceName;
    }

    public static class AnimationUtils
    {
        /// <summary>Reads an animation resource (its name and android:duration).</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            var resources = context.Resources;
            string path = resources.Table.GetFile(id) ?? throw new Android.Content.Res.Resources.NotFoundException(id);
            var document = XDocument.Load(path);
            string duration = document.Descendants().Select(element => (string)element.Attribute(XName.Get("duration", Android.Util.LayoutAttributes.AndroidNamespace))).FirstOrDefault(value => value != null);
            return new Animation
            {
                ResourceName = System.IO.Path.GetFileNameWithoutExtension(path),
                Duration = duration != null && long.TryParse(resources.Table.ResolveValue(duration), out var milliseconds) ? milliseconds : 0,
            };
        }
    }
}
