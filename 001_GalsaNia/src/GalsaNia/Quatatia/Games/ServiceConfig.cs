/*
 * Holds a config graph that answers key lookups, and registers each content loader with the
 * manifest loader. Both LoadConfig overloads replace the stored graph, then add child nodes
 * maxRetries, timeout and maxTimeout with fixed text. GetValue reads a child node's text.
 * RegisterManifestLoaders fetches every loader from the locator, so those services must already be
 * registered when it is called.
 */
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tips;
namespace GalsaNia.Quatatia.Games
{
  public class ServiceConfig : IConfig, IServiceLocatorConfig
  {
    private IGraphSerializer _configData;

    public ServiceConfig()
    {      
    }

    public void LoadConfig(string data)
    {
      var factory = new XmlGraphSerializerFactory();
      // The string overload builds its graph from the raw data under the root name "config".
      _configData = factory.CreateSerializer("config",data); ;
      var maxRetries =_configData.CreateChildNode("maxRetries"); // 3
      maxRetries.Text = "3";
      var timeout =_configData.CreateChildNode("timeout"); // 20
      timeout.Text = "20";
      var maxTimeout =_configData.CreateChildNode("maxTimeout"); // 30;
      maxTimeout.Text = "30";
      
    }

    public void LoadConfig(IGraphSerializer data)
    {
      _configData = data;
      var maxRetries =_configData.CreateChildNode("maxRetries"); // 3
      maxRetries.Text = "3";
      var timeout =_configData.CreateChildNode("timeout"); // 20
      timeout.Text = "20";
      var maxTimeout =_configData.CreateChildNode("maxTimeout"); // 30;
      maxTimeout.Text = "30";
    }

    public virtual void ConfigureServiceLocator(ServiceManager locator)
    {  
    }

    public void RegisterManifestLoaders(ServiceManager locator)
    {
      var manifestLoader = locator. GetService<IManifestLoader>();
      manifestLoader.AddLoader("resources", locator.GetService<IResourceManager>());
      manifestLoader.AddLoader("gameobjects", locator.GetService<GameObjectDefinitionsLoader>());
      // Unlike the other keys, this one gets a new GameComponentLoader wrapping the repository
      // rather than a located service.
      manifestLoader.AddLoader("gamecomponents", new GameComponentLoader(locator.GetService<GameComponentRepository>()));
      manifestLoader.AddLoader("spritesheets", locator.GetService<SpriteArrayRepository>());
      manifestLoader.AddLoader("tutorial", locator.GetService<TutorialFactory>());
      // Three manifest keys all route to TutorialFactory.
      manifestLoader.AddLoader("tutorials", locator.GetService<TutorialFactory>());
      manifestLoader.AddLoader("tutorialPresets", locator.GetService<TutorialFactory>());
      manifestLoader.AddLoader("tipps", locator.GetService<ITipManager>());
      manifestLoader.AddLoader("animationSets", locator.GetService<AnimationRepository>());
    }



    // IConfig

    public string GetValue(string p) {
      // A null graph means neither LoadConfig has run. This case logs at Debug, while an unknown
      // key logs a Warning, and both return null.
      if (_configData != null){
        var node = _configData.GetChildNode(p);
        if (node != null) 
        {
          return node.Text;
        }
        Logger.Log("Tried to get unknown config value: " + p, LogLevel.Warning);
        return null;
      }
      Logger.Log("_configData not loaded, yet! Trying to get Value: "+ p, LogLevel.Debug);
      return null;
    }
  }
}
