/*
 * A result that says whether an entity may be removed, with a reason to display when it may not.
 */
namespace GalsaNia.Core.Game.Entities.Modules {
  public abstract class EntityRemovalCancelResult {
    public abstract bool CanEntityBeRemoved { get; }

    public abstract string ReasonDisplay { get; }

    // The empty object is default;
    public static readonly EntityRemovalCancelResult Empty = new EmptyResult();
    private class EmptyResult : EntityRemovalCancelResult { 
      public override bool CanEntityBeRemoved {
        get { return true; }
      }

      public override string ReasonDisplay
      {
        get { return null; }
      }

    }
  }
}
