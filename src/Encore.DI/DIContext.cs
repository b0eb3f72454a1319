using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Encore.Exception;

namespace Encore.DI
{
    /// <summary>
    /// Hands out the objects that objects.xml, beside the running program, names:
    /// &lt;object id="…" type="Namespace.Type, Assembly"/&gt;. Each id has one instance, made on its first request.
    /// </summary>
    public static class DIContext
    {
        private static readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

        public static object GetObject(string name)
        {
            // One lock covers lookup, creation and caching, so concurrent first requests for an id
            // still yield a single instance.
            lock (Objects)
            {
                object instance;
                if (!Objects.TryGetValue(name, out instance))
                {
                    // objects.xml is re-read on every cache miss; if ids repeat, the first match
                    // wins.
                    var definition = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "objects.xml")).Descendants("object")
                        .FirstOrDefault(element => (string)element.Attribute("id") == name);
                    if (definition == null)
                        throw new EncoreNetException("DIContext: no object with id '" + name + "' in objects.xml");

                    // Throws if the type can't be resolved; a failure caches nothing, so the next
                    // request retries.
                    instance = Activator.CreateInstance(Type.GetType((string)definition.Attribute("type"), true));
                    Objects.Add(name, instance);
                }

                return instance;
            }
        }
    }
}
