using System.Linq;
using BepInEx;
using Pathfinding;
using UnityEngine;

namespace RRRCore.prefabs._0_2_0
{
    /// <summary>
    /// Configuration data for a creature's BaseAI. Nullable fields left null keep the template's
    /// own value when applied.
    /// </summary>
    public class RRRCfgBaseAI
    {
        // Configurable Fields

        public float? fViewRange = 50f;                         // Sight Distance
        public float? fViewAngle = 90f;                         // Field of View
        public float? fHearRange = 9999.0f;                     // Hearing Distance, also radius of bat's swarming
        public AgentType sPathAgentType = AgentType.Humanoid;   // Path Agent Type
        public float? fRandomCircleInterval = 2f;               // Interval between randomly changing strafe direction during combat
        public float? fRandomMoveInterval = 5f;                 // Interval between = goblins and greydwarf's idling locations (0 to disable)
        public float? fRandomMoveRange = 4f;                    // Maximum distance from current position for = goblins and greydwarfs idling
        public bool? bAvoidFire = false;                        // whether the mob avoids fire at all
        public bool? bAfraidOfFire = false;                     // whether the mob runs when aggravated, and will charge back into the fire if set to true otherwise
        public bool? bAvoidWater = true;                        // if true, probably needs NavMesh to make it do anything = goblins and greydwarves patrolling stay out of the water
        public string sSpawnMessage = "";
        public string sDeathMessage = "";

        // Make Function

        internal static bool MakeBaseAI(GameObject clone, RRRCfgBaseAI cB)
        {
            // The component must already exist on the clone, since nothing here adds one.
            BaseAI baseAI = clone.GetComponent<BaseAI>();
            // A false result tells the caller the clone could not be set up. The failure is also
            // reported with the clone's name.
            if (baseAI == null) { RRRMobData.FailMake("No BaseAI component in '" + clone.name + "'.", clone.name); return false; }

            // Customization configs
            if (cB.fViewRange != null) { baseAI.m_viewRange = (float)cB.fViewRange; }
            if (cB.fViewAngle != null) { baseAI.m_viewAngle = (float)cB.fViewAngle; }
            if (cB.fHearRange != null) { baseAI.m_hearRange = (float)cB.fHearRange; }
            // The path agent type is not nullable, so it is written whenever the utility check
            // passes.
            if (Util.IsNotNull(cB.sPathAgentType)) { baseAI.m_pathAgentType = cB.sPathAgentType; }
            if (cB.fRandomCircleInterval != null) { baseAI.m_randomCircleInterval = (float)cB.fRandomCircleInterval; }
            if (cB.fRandomMoveInterval != null) { baseAI.m_randomMoveInterval = (float)cB.fRandomMoveInterval; }
            if (cB.fRandomMoveRange != null) { baseAI.m_randomMoveRange = (float)cB.fRandomMoveRange; }
            if (cB.bAvoidFire != null) { baseAI.m_avoidFire = (bool)cB.bAvoidFire; }
            if (cB.bAfraidOfFire != null) { baseAI.m_afraidOfFire = (bool)cB.bAfraidOfFire; }
            if (cB.bAvoidWater != null) { baseAI.m_avoidWater = (bool)cB.bAvoidWater; }
            // The messages only have to pass the utility check to be copied, so an empty string
            // can still overwrite the template's message.
            if (Util.IsNotNull(cB.sSpawnMessage)) { baseAI.m_spawnMessage = cB.sSpawnMessage; }
            if (Util.IsNotNull(cB.sDeathMessage)) { baseAI.m_deathMessage = cB.sDeathMessage; }

            return true;
        }

        /// <summary>
        /// Converts a vanilla / modded prefab into its data configuration representation.
        /// </summary>
        internal static void ConvertBaseAI(GameObject prefab, RRRMobData output)
        {
            // A prefab without BaseAI leaves the category untouched, unlike ConvertCharacter,
            // which clears it.
            BaseAI baseAI = prefab.GetComponent<BaseAI>();
            if (Util.IsNotNull(baseAI))
            {
                // A fresh config replaces its field defaults with every value read from the
                // component, so a round trip reproduces the template.
                output.Category_BaseAI = new RRRCfgBaseAI();
                RRRCfgBaseAI cfg = output.Category_BaseAI;

                cfg.fViewRange = baseAI.m_viewRange;
                cfg.fViewAngle = baseAI.m_viewAngle;
                cfg.fHearRange = baseAI.m_hearRange;
                cfg.sPathAgentType = baseAI.m_pathAgentType;
                cfg.fRandomCircleInterval = baseAI.m_randomCircleInterval;
                cfg.fRandomMoveInterval = baseAI.m_randomMoveInterval;
                cfg.fRandomMoveRange = baseAI.m_randomMoveRange;
                cfg.bAvoidFire = baseAI.m_avoidFire;
                cfg.bAfraidOfFire = baseAI.m_afraidOfFire;
                cfg.bAvoidWater = baseAI.m_avoidWater;
                cfg.sSpawnMessage = baseAI.m_spawnMessage;
                cfg.sDeathMessage = baseAI.m_deathMessage;
            }
        }
    }
}
