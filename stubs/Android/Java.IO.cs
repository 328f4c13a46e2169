// Stand-in for Java.IO (Mono.Android): a file path and the not-found error.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }

        /// <summary>
        /// Here a relative path only gains a leading slash, while Java resolves it against the
        /// working directory.
        /// </summary>
        public string AbsolutePath => Path.StartsWith("/") ? Path : "/" + Path;

        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}
