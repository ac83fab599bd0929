using System;
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Reads the manifest's resources section and loads resources on request. The core has no
    /// engine: the game plugs in how data is loaded (DataLoader, e.g. through the engine's
    /// Resources) and which handler takes each resource type (AddTypeHandler). A handler's
    /// coroutine is run to its end at once.
    /// </summary>
    public class ResourceManager : IResourceManager
    {
        private readonly Dictionary<string, ResourceDefinition> _definitions = new Dictionary<string, ResourceDefinition>();
        private readonly Dictionary<string, IResourceTypeHandler> _handlers = new Dictionary<string, IResourceTypeHandler>();

        /// <summary>
        /// Loads a resource's data; with none set, every resource loads as null.
        /// </summary>
        public Func<ResourceDefinition, object> DataLoader { get; set; }

        public void AddTypeHandler(string type, IResourceTypeHandler handler)
        {
            _handlers[type] = handler;
        }

        public void Load(IGraphSerializer element)
        {
            foreach (var node in element.GetChildNodes("resource"))
            {
                var def = new ResourceDefinition
                {
                    name = node.GetAttribute("name", string.Empty),
                    type = node.GetAttribute("type", string.Empty),
                    lowMem = bool.Parse(node.GetAttribute("lowMem", "false"))
                };
                def.path = node.GetAttribute("path", def.name);
                _definitions[def.name] = def;
            }
        }

        public ResourceDefinition GetResourceDefinition(string name)
        {
            ResourceDefinition def;
            return _definitions.TryGetValue(name, out def) ? def : null;
        }

        /// <summary>
        /// An unknown name, or a type with no handler, loads nothing.
        /// </summary>
        public void LoadResource(string name)
        {
            var def = GetResourceDefinition(name);
            IResourceTypeHandler handler;
            if (def == null || !_handlers.TryGetValue(def.type, out handler))
            {
                return;
            }
            var data = DataLoader == null ? null : DataLoader(def);
            IEnumerator steps = handler.Handle(def, data);
            while (steps.MoveNext())
            {
            }
        }
    }
}
