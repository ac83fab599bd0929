/*
 * Holds an entity's ground material name and transition material name. InstanceCount counts
 * instances created and not yet finalized.
 */
namespace GalsaNia.Core.Game.Entities.Modules {
  public class GroundModule : IGameEntityModule {

    #region Constuctors

    public GroundModule() {
      InstanceCount ++;
    }

    ~GroundModule() {
      InstanceCount --;
    }

    #endregion // Constuctors

    #region Members

    public static int InstanceCount;
    public GameEntity Owner { get; set; }

    public string MaterialName { get; set; }
    public string TransitionMaterialName { get; set; }
    #endregion // Members
  }
}
