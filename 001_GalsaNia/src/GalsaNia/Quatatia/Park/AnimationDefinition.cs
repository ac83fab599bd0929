/*
 * Plain data record naming an animation and its start and end frames.
 */
namespace GalsaNia.Quatatia.Park
{
  public class AnimationDefinition
  {
    public string Name { get; set; }

    public int StartFrame { get; set; }

    public int EndFrame { get; set; }
  }
}
