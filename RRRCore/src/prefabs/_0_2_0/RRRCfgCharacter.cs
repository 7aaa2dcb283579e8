using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    /// <summary>
    /// Configuration data for a creature's Character component: identity, faction, boss settings,
    /// speeds, tolerances, health and damage modifiers.
    /// </summary>
    public class RRRCfgCharacter
    {
        /// <summary>
        /// The name is always written, even when null or empty, unlike the other string settings.
        /// </summary>
        public string sName = "Ulf the Forgemaster"; // Monster name
        public Character.Faction sFaction = Character.Faction.AnimalsVeg; // Monster faction
        public bool? bBoss = false; // If true, sets the creature to a boss
        public string sBossEvent = ""; // Boss event to start when hitting the "Create Boss encounter" button on the target point
        public string sDefeatSetGlobalKey = "killed_ulf"; // Boss event defeat key.
        public float? fMoveSpeedMulti = 1; // Multiplier for all speeds

        public bool? bToleratesWater = true; // if true, will not drown, heal in swamps, or be hurt by ocean
        public bool? bToleratesFire = false; // if true, tolerates fire, movement speed over fire, and will go invulnerable if they die in fire (and will heal over fire)
        public bool? bToleratesSmoke = true; // if true, will be translucent in smoke

        public float? fHealth = 10f;

        /// <summary>
        /// When null, the template's damage modifiers are kept.
        /// </summary>
        public HitData.DamageModifiers dDamageTaken;

        internal static bool MakeCharacter(GameObject clone, RRRCfgCharacter cC)
        {
            Character character = clone.GetComponent<Character>();
            if (character == null) { RRRMobData.FailMake("No Character component in '" + clone.name + "'.", clone.name); return false; }

            // Assigned without the null check the other string fields get.
            character.m_name = cC.sName;

            character.m_faction = cC.sFaction;
            // An enum cast from a value like -1 is only caught here. The name is written before
            // this check, so a failed make leaves it changed.
            if ((int)character.m_faction == -1) { RRRMobData.FailMake($"Unknown Faction '{character.m_faction}' for '{clone.name}'.", clone.name); return false; }
            if (cC.bBoss != null) { character.m_boss = (bool)cC.bBoss; }
            if (Util.IsNotNull(cC.sBossEvent)) { character.m_bossEvent = cC.sBossEvent; }
            if (Util.IsNotNull(cC.sDefeatSetGlobalKey)) { character.m_defeatSetGlobalKey = cC.sDefeatSetGlobalKey; }
            // The speeds are multiplied, not set, so repeated calls on the same clone compound.
            // Example: 2 applied twice gives a walk speed of 5 × 4 = 20.
            if (cC.fMoveSpeedMulti != null)
            {
                character.m_crouchSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_walkSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_speed *= (float)cC.fMoveSpeedMulti;
                character.m_turnSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_runSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_runTurnSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_flySlowSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_flyFastSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_flyTurnSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_acceleration *= (float)cC.fMoveSpeedMulti;
                character.m_airControl *= (float)cC.fMoveSpeedMulti;
                character.m_swimSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_swimTurnSpeed *= (float)cC.fMoveSpeedMulti;
                character.m_swimAcceleration *= (float)cC.fMoveSpeedMulti;
            }
            if (cC.bToleratesWater != null) { character.m_tolerateWater = (bool)cC.bToleratesWater; }
            if (cC.bToleratesFire != null) { character.m_tolerateFire = (bool)cC.bToleratesFire; }
            if (cC.bToleratesSmoke != null) { character.m_tolerateSmoke = (bool)cC.bToleratesSmoke; }
            // Sets the base health value only. The multiplier above does not affect it.
            if (cC.fHealth != null) { character.m_health = (float)cC.fHealth; }
            if (Util.IsNotNull(cC.dDamageTaken)) { character.m_damageModifiers = cC.dDamageTaken; }

            return true;
        }

        /// <summary>
        /// Reads the Character component back into config. If the component is missing, the
        /// category is cleared.
        /// </summary>
        internal static void ConvertCharacter(GameObject prefab, RRRMobData output)
        {
            Character character = prefab.GetComponent<Character>();
            if (Util.IsNotNull(character))
            {
                output.Category_Character = new RRRCfgCharacter();
                RRRCfgCharacter cfg = output.Category_Character;

                cfg.sName = character.m_name;
                cfg.sFaction = character.m_faction;
                cfg.bBoss = character.m_boss;
                cfg.sBossEvent = character.m_bossEvent;
                cfg.sDefeatSetGlobalKey = character.m_defeatSetGlobalKey;
                // Since a value of 1 leaves speeds unchanged, converting and then re-applying
                // keeps the prefab's speeds.
                cfg.fMoveSpeedMulti = 1f; // Defaulted because there's no way to auto-calculate this accurately due to accel/other factors
                cfg.bToleratesWater = character.m_tolerateWater;
                cfg.bToleratesFire = character.m_tolerateFire;
                cfg.bToleratesSmoke = character.m_tolerateSmoke;
                cfg.fHealth = character.m_health;
                cfg.dDamageTaken = character.m_damageModifiers;
            }
            else
            {
                // Clear out the config, just in case
                output.Category_Character = null;
            }
        }
    }
}
