/*
 * Converts a location's position relative to the local player into a compass sector and a
 * horizontal distance, then into readable text. getFor(string) finds the closest location with
 * that name and delegates to getFor(LocationInstance), which does the geometry using the Msg
 * direction names. toLocationTip turns the distance into one of the configured phrases inside the
 * locationTip template. ToShortLocationTip gives a terse "direction, metres" form for the console.
 * Both need Player.m_localPlayer to be set.
 */
using System;
using UnityEngine;

namespace MerchantWhereabouts
{
    public class TargetDirection
    {
        public String direction;
        public float distance;

        public static TargetDirection getFor(string targetName)
        {
            ZoneSystem.instance.FindClosestLocation(targetName, Player.m_localPlayer.transform.position, out var targetLocation);
            return getFor(targetLocation);
        }
        public static TargetDirection getFor(ZoneSystem.LocationInstance targetLocation)
        {
            var targetV2 = new Vector2(targetLocation.m_position.x, targetLocation.m_position.z);
            var playerV3 = Player.m_localPlayer.transform.position;
            var playerV2 = new Vector2(playerV3.x, playerV3.z);
            var dirV2 = new Vector2(targetV2.x - playerV2.x, targetV2.y - playerV2.y);
            // The angle is measured from +x, treated as east, to the target. It is
            // counterclockwise-positive in the range -180 to 180, with world z treated as north.
            // For example, a target 100 east and 100 north gives 45, which is North-East.
            var angle = Vector2.SignedAngle(Vector2.right, dirV2);
            var distance = Vector2.Distance(playerV2, targetV2);
            // East is the fallback and covers angles strictly between -22 and 22.
            String dirName = Msg.directionE.Value;
            if (angle >= 22 && angle < 67)
            {
                dirName = Msg.directionNE.Value;
            }
            else if (angle >= 67 && angle < 112)
            {
                dirName = Msg.directionN.Value;
            }
            else if (angle >= 112 && angle < 157)
            {
                dirName = Msg.directionNW.Value;
            }
            else if (angle >= 157 || angle <= -157)
            {
                // West is split across the wrap point, so it needs both ends of the range.
                dirName = Msg.directionW.Value;
            }
            else if (angle <= -112 && angle > -157)
            {
                dirName = Msg.directionSW.Value;
            }
            else if (angle <= -67 && angle > -112)
            {
                dirName = Msg.directionS.Value;
            }
            else if (angle <= -22 && angle > -67)
            {
                dirName = Msg.directionSE.Value;
            }

            return new TargetDirection { direction = dirName, distance = distance };
        }
        public String toLocationTip(String targetname)
        {
            // Under 50 metres the text is returned as is, without the locationTip template.
            if (distance < 50) return Msg.distanceTipTooClose.Value;
            String distanceTip = "";

            // The first bound that the distance is under wins. For example, 700 m falls through
            // 400 and 600 and gets distanceTip900.
            if (distance < 400)
            {
                distanceTip = Msg.distanceTip400.Value;
            }else if(distance < 600){
                distanceTip = Msg.distanceTip600.Value;
            }else if(distance < 900){
                distanceTip = Msg.distanceTip900.Value;
            }
            else if (distance < 1800)
            {
                distanceTip = Msg.distanceTip1800.Value;
            }else if(distance < 2800)
            {
                distanceTip = Msg.distanceTip2800.Value;
            }else if(distance < 3800)
            {
                distanceTip = Msg.distanceTip3800.Value;
            }
            else if (distance < 5000)
            {
                distanceTip = Msg.distanceTip5000.Value;
            }
            else {
                distanceTip = Msg.distanceTipLong.Value;
            }
            return String.Format(Msg.locationTip.Value, targetname, direction, distanceTip);
        }
        public string ToShortLocationTip()
        {
            // The distance is truncated toward zero, and the caller appends "m". For example,
            // 1234.9 gives " North, 1234".
            return String.Format(" {0}, {1}", direction, ((int)distance).ToString());
        }
    }
}
