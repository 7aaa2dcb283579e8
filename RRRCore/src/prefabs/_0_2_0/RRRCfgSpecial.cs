namespace RRRCore.prefabs._0_2_0
{
    /// <summary>
    /// Settings RRRMobCustomization applies when a mob spawns: taming, and sounds taken out.
    /// </summary>
    public class RRRCfgSpecial
    {
        public bool? bCanTame = false;              // Can be tamed like a wolf
        public bool? bAlwaysTame = false;           // Spawns tamed
        public bool bCommandableWhenTame = false;   // Follows the player when tamed
        public bool? bCanProcreateWhenTame = false; // Breeds when tamed, like a wolf
        public bool? bFxNoTame = false;             // No taming, petting or birth effects
        public bool? bSfxNoAlert = false;           // No alert sounds
        public bool? bSfxNoIdle = false;            // No idle sounds
        public bool? bSfxNoHit = false;             // No hit sounds
        public bool? bSfxNoDeath = false;           // No death sounds
    }
}
