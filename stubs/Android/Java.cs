// Stand-in for the Android host (Mono.Android's Java types): the base of every Android object,
// the boxed values that Android hands back, and files as java.io.File sees them.
namespace Java.Lang
{
    /// <summary>
    /// The base of every object that Android hands to the app.
    /// </summary>
    public class Object
    {
    }

    public sealed class String : Object
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value)
        {
            BooleanValue = value;
        }

        public bool BooleanValue { get; }

        public override string ToString() => BooleanValue ? "true" : "false";
    }
}

namespace Java.IO
{
    /// <summary>
    /// A path on the device. As in Java, Delete removes a file or an empty folder only, and says
    /// whether it did; the data folder itself and the device's record in it are the system's, which
    /// the app can't remove.
    /// </summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public bool Delete()
        {
            if (Android.AndroidHost.Device.IsSystemPath(AbsolutePath))
            {
                return false;
            }

            try
            {
                if (System.IO.File.Exists(AbsolutePath))
                {
                    System.IO.File.Delete(AbsolutePath);
                    return true;
                }

                if (System.IO.Directory.Exists(AbsolutePath) && !System.IO.Directory.EnumerateFileSystemEntries(AbsolutePath).Any())
                {
                    System.IO.Directory.Delete(AbsolutePath);
                    return true;
                }
            }
            catch (System.IO.IOException)
            {
            }

            return false;
        }

        /// <summary>
        /// The folder's entries, or null when this is not a folder.
        /// </summary>
        public File[] ListFiles() =>
            System.IO.Directory.Exists(AbsolutePath)
                ? System.IO.Directory.EnumerateFileSystemEntries(AbsolutePath).Select(entry => new File(entry)).ToArray()
                : null;

        public override string ToString() => AbsolutePath;
    }
}
