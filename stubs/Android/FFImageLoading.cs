// Stand-in for the FFImageLoading library (FFImageLoading, FFImageLoading.Work, FFImageLoading.Svg.Platform):
// it only draws, so a load keeps what it was given (source, resolver, target view) and does nothing else.
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        ImageService()
        {
        }

        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(ImageSource.Url, url);

        public TaskParameter LoadFileFromApplicationBundle(string filepath) => new TaskParameter(ImageSource.ApplicationBundle, filepath);
    }
}

namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        Url,
        ApplicationBundle,
    }

    /// <summary>Turns a source into image data.</summary>
    public interface IDataResolver
    {
    }

    /// <summary>What to load and where.</summary>
    public class TaskParameter
    {
        internal TaskParameter(ImageSource source, string path)
        {
            Source = source;
            Path = path;
        }

        public ImageSource Source { get; }

        public string Path { get; }

        public IDataResolver CustomDataResolver { get; private set; }

        public Android.Widget.ImageView Target { get; private set; }

        public TaskParameter WithCustomDataResolver(IDataResolver resolver)
        {
            CustomDataResolver = resolver;
            return this;
        }

        /// <summary>Keeps the view the image is for.</summary>
        public void Into(Android.Widget.ImageView imageView) => Target = imageView;
    }
}

namespace FFImageLoading.Svg.Platform
{
    /// <summary>Renders SVG data at the given size (0 keeps the aspect ratio).</summary>
    public class SvgDataResolver : IDataResolver
    {
        public SvgDataResolver(int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true)
        {
            VectorWidth = vectorWidth;
            VectorHeight = vectorHeight;
            UseDipUnits = useDipUnits;
        }

        public int VectorWidth { get; }

        public int VectorHeight { get; }

        public bool UseDipUnits { get; }
    }
}
