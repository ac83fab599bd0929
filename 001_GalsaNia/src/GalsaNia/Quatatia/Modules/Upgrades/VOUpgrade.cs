/*
 * One upgrade owned on a building instance: Upgrade_Id points to its template, which is resolved
 * into Template, while Finished and the timer track its progress.
 */
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class VOUpgrade
    {
        public VOUpgrade() { }
        public int Id { get; set; }
        public int Upgrade_Id { get; set; }
        public DeltaTime Completion_Delta_Time { get; set; }
        public bool Finished { get; set; }
        public int Building_Instance_Id { get; set; }

        public VOUpgradeTemplate Template { get; set; }

        public bool WaitingForCompletion { get; set; }
    }
}
