using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Sections are handed over in manifest order; a section whose name has no loader is skipped.
    /// One loader may be added under several names.
    /// </summary>
    public class ManifestLoader : IManifestLoader
    {
        private readonly Dictionary<string, IGraphLoader> _loaders = new Dictionary<string, IGraphLoader>();

        public void AddLoader(string name, IGraphLoader loader)
        {
            _loaders[name] = loader;
        }

        public void Load(IGraphSerializer element)
        {
            foreach (var section in element.GetChildNodes())
            {
                IGraphLoader loader;
                if (_loaders.TryGetValue(section.Name, out loader))
                {
                    loader.Load(section);
                }
            }
        }
    }
}
