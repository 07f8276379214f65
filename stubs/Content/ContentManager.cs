// Stand-in for the XNA Framework 3.1: ContentManager (Windows asset names resolved case-insensitively, placeholders loaded and cached).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message)
        {
        }
    }

    public class ContentManager
    {
        private IServiceProvider serviceProvider;
        private Dictionary<string, object> loaded = new Dictionary<string, object>();

        /// <summary>
        /// This stub accepts a null service provider, and Load then reads assets with no device.
        /// XNA's constructor throws ArgumentNullException for null.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            RootDirectory = "";
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.serviceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get { return serviceProvider; } }
        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            List<string> segments = new List<string>(assetName.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            segments.RemoveAll(segment => segment == ".");
            string name = string.Join("/", segments);
            string file = ResolvePath((string.IsNullOrEmpty(RootDirectory) ? "" : RootDirectory + "/") + name + ".xnb");
            object asset;
            if (!loaded.TryGetValue(file, out asset))
            {
                if (!File.Exists(file))
                    throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + file);
                GraphicsDevice device = serviceProvider == null ? null : serviceProvider.GetService(typeof(GraphicsDevice)) as GraphicsDevice;
                asset = PlaceholderReader.Read(file, name, device);
                loaded[file] = asset;
            }
            if (!(asset is T))
                throw new ContentLoadException("Error loading \"" + assetName + "\". The asset is a " + asset.GetType().Name + ", not a " + typeof(T).Name + ".");
            return (T)asset;
        }

        public virtual void Unload()
        {
            // Only the cache is cleared here. XNA's Unload also disposes each disposable asset the
            // manager loaded.
            loaded.Clear();
        }

        // Folds a Windows path (`.\`, `\\`, `\`) to `/` and matches each segment against the directory
        // entries ignoring letter case; a segment that matches nothing is kept as written.
        internal static string ResolvePath(string path)
        {
            string folded = path.Replace('\\', '/');
            string result = folded.StartsWith("/") ? "/" : "";
            foreach (string segment in folded.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (segment == ".")
                    continue;
                string dir = result.Length == 0 ? "." : result;
                string match = segment;
                if (segment != ".." && Directory.Exists(dir))
                {
                    string[] entries = Directory.GetFileSystemEntries(dir);
                    string loose = null;
                    foreach (string entry in entries)
                    {
                        string entryName = Path.GetFileName(entry);
                        if (entryName == segment)
                        {
                            loose = entryName;
                            break;
                        }
                        if (loose == null && string.Equals(entryName, segment, StringComparison.OrdinalIgnoreCase))
                            loose = entryName;
                    }
                    if (loose != null)
                        match = loose;
                }
                result = result.Length == 0 ? match : result.EndsWith("/") ? result + match : result + "/" + match;
            }
            return result;
        }
    }
}
