/*
 * Checks that the XML graph serializer reads an inline document and takes new children, and that
 * the manifest loader routes sections to loaders by their element name. The second test registers
 * two loaders and feeds a manifest that also holds an unregistered section. It expects each
 * matching section to reach its loader in document order and the unregistered one to be passed
 * over without error.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class ResourceTests {
    [Fact]
    public void XmlGraphReadsAndWrites() {
      var graph = new XmlGraphSerializerFactory().CreateSerializer("config",
        "<manifest><tip id=\"a\"><loca>hello</loca></tip><tip id=\"b\"/><other/></manifest>");
      Assert.Equal("manifest", graph.Name);
      // Only elements named tip are returned, in document order, so the other element is left out.
      Assert.Equal(new[] { "a", "b" }, graph.GetChildNodes("tip").Select(t => t.GetAttribute("id")));
      Assert.Equal("hello", graph.GetChildNode("tip").GetChildNode("loca").Text);
      // The star matches any element name, and the index counts from zero over all children: tip a
      // is 0, tip b is 1 and other is 2.
      Assert.Equal("other", graph.GetChildNode("*", 2).Name);
      // The second tip carries no attributes, so the given default comes back instead.
      Assert.Equal("x", graph.GetChildNode("tip", 1).GetAttribute("missing", "x"));
      Assert.False(graph.GetChildNode("tip", 1).HasAttribute("missing"));
      Assert.Null(graph.GetChildNode("none"));

      graph.CreateChildNode("timeout").Text = "20";
      Assert.Equal("20", graph.GetChildNode("timeout").Text);
      // Three children were parsed; the created timeout element makes four.
      Assert.Equal(4, graph.GetChildNodes().Count());
    }

    [Fact]
    public void ManifestSectionsReachTheirLoaders() {
      var manifest = new XmlGraphSerializerFactory().CreateSerializer("manifest",
        "<manifest><tipps n=\"1\"/><unknown/><resources><resource name=\"click\" type=\"sound\" lowMem=\"true\"/></resources><tipps n=\"2\"/></manifest>");
      var tips = new Recorder();
      var resources = new ResourceManager();
      var loader = new ManifestLoader();
      loader.AddLoader("tipps", tips);
      loader.AddLoader("resources", resources);

      loader.Load(manifest);

      Assert.Equal(new[] { "1", "2" }, tips.Seen);
      Assert.True(resources.GetResourceDefinition("click").lowMem);
      Assert.Null(resources.GetResourceDefinition("none"));
    }

    /// <summary>
    /// Records the n attribute of every section handed to it, so the test can check both the order
    /// and the count of the calls.
    /// </summary>
    private class Recorder : IGraphLoader {
      public readonly List<string> Seen = new List<string>();
      public void Load(IGraphSerializer element) { Seen.Add(element.GetAttribute("n")); }
    }
  }
}
