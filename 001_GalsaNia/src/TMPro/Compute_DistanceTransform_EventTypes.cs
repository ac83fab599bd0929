/*
 * Reports whether a distance-transform computation is still processing or has completed.
 */
namespace TMPro
{
  public enum Compute_DistanceTransform_EventTypes
  {
    Processing,
    Completed
  }
}
