/*
 * Mini-task template data. Image can only be set, and the small and big sprite names are read
 * through their own methods.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface IMiniTask
    {
        string Category { get; set; }
        string Condition { get; set; }
        int Id { get; set; }
        string Image { set; }
        int Importance { get; set; }
        string Name { get; set; }
        string Task { get; set; }
        int Xp { get; set; }

        string GetSmallSpriteName();
        string GetBigSpriteName();
    }
}
