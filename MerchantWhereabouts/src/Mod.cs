/*
 * Registers the plugin, binds its settings and message texts, and builds the table of paid
 * location tips that the patches read. Start binds default values and the Msg texts. If the mod is
 * enabled, it applies every Harmony patch in the assembly and binds any extra "Targets" keys
 * already present in the config file. It then turns each complete, enabled target into a
 * LocationTipTarget in the static targets map, keyed by payment item. The patches read that map
 * and the static config entries, so Start has to run before any patch fires. sendRavenMessage and
 * summonRaven show text through the game's tutorial system, and availableTips turns the map into
 * the offer list shown to the player.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Config = BepInEx.Configuration.ConfigFile;

namespace MerchantWhereabouts
{
    [BepInPlugin("ralnodex.MerchantWhereabouts", "Merchant Whereabouts Mod","1.4.0")]
    public class Mod : BaseUnityPlugin
    {
        /// <summary>
        /// The id passed to this Harmony instance lets UnpatchSelf in OnDestroy remove only the
        /// patches this instance applied.
        /// </summary>
        internal readonly Harmony harmony;
        /// <summary>
        /// PatchAll scans this assembly for classes marked with HarmonyPatch, which is how every
        /// patch class is activated.
        /// </summary>
        internal readonly Assembly assembly;
        public static ConfigEntry<bool> modEnabled;
        public static ConfigEntry<bool> useOnlyStackItems;
        public static ConfigEntry<bool> bonfireSummonEnabled;
        public static ConfigEntry<bool> campFireSummonEnabled;
        public static ConfigEntry<bool> hoverTextTipEnabled;
        public static ConfigEntry<int> summonRavenItemAmount;
        public static ConfigEntry<String> summonRavenItemName;
        /// <summary>
        /// The key is "$item_" plus the price item name, for example "$item_amber" for Bonemass. It
        /// matches item.m_shared.m_name in the raven patch. Dictionary.Add throws if two enabled
        /// targets share the same payment item.
        /// </summary>
        public static Dictionary<String, LocationTipTarget> targets = new Dictionary<String, LocationTipTarget>();
        
        public Mod()
        {
            this.harmony = new Harmony("ralnodex.MerchantWhereabouts");
            this.assembly = Assembly.GetExecutingAssembly();
        }
        public void Start()
        {

            this.Config.Bind<int>("General", "NexusID", 179, "Nexus mod ID");
            
            modEnabled = Config.Bind<bool>("General", "enabled", true, "Enable this mod");
            useOnlyStackItems = Config.Bind<bool>("General", "useOnlyStackItems", true, "Pay only with items in current stack. Disable if you want to set a price which exceeds items-stack limit.");
            // The "doubled amount" is applied in the fireplace patch, which multiplies
            // summonRavenItemAmount by 2.
            bonfireSummonEnabled = Config.Bind<bool>("General", "bonfireSummonEnabled", true, "If enabled - you can lit a bonfire and try to call the raven by burning a doubled amount of required 'summonRavenItemName' at it.");
            hoverTextTipEnabled = Config.Bind<bool>("General", "hoverTextTipEnabled", true);
            campFireSummonEnabled = Config.Bind<bool>("General", "campFireSummonEnabled", false, "If enabled - you can lit a campfire and try to call the raven by burning a doubled amount of required 'summonRavenItemName' at it.");
            summonRavenItemName = Config.Bind<String>("General", "summonRavenItemName", "carrotseeds");
            summonRavenItemAmount = Config.Bind<int>("General", "summonRavenItemAmount", 5);
            // The part between "target." and the next dot, for example "Vendor_BlackForest",
            // becomes LocationTipTarget.name. That name is later passed to
            // ZoneSystem.FindClosestLocation, so it has to be a location prefab name.
            Config.Bind<bool>("Targets", "target.Vendor_BlackForest.enabled", true);
            Config.Bind<String>("Targets", "target.Vendor_BlackForest.name", "Merchant The Haldor");
            Config.Bind<String>("Targets", "target.Vendor_BlackForest.priceItemReadableName", "Shiny Pearl");
            Config.Bind<String>("Targets", "target.Vendor_BlackForest.priceItemName", "amberpearl", "Item name required to pay for Merchant location tip. Could be 'amberpearl', 'ruby', 'amber', 'coins' (or possibly other ingame item).");
            Config.Bind<int>("Targets", "target.Vendor_BlackForest.priceItemAmount", 1, "Number of items required to receive location tip.");

            Config.Bind<bool>("Targets", "target.Bonemass.enabled", true);
            Config.Bind<String>("Targets", "target.Bonemass.name", "Filthy Bonemass");
            Config.Bind<String>("Targets", "target.Bonemass.priceItemReadableName", "Amber");
            Config.Bind<String>("Targets", "target.Bonemass.priceItemName", "amber");
            Config.Bind<int>("Targets", "target.Bonemass.priceItemAmount", 20);

            Config.Bind<bool>("Targets", "target.GoblinKing.enabled", true);
            Config.Bind<String>("Targets", "target.GoblinKing.name", "Goblin king");
            Config.Bind<String>("Targets", "target.GoblinKing.priceItemReadableName", "Ruby");
            Config.Bind<String>("Targets", "target.GoblinKing.priceItemName", "ruby");
            Config.Bind<int>("Targets", "target.GoblinKing.priceItemAmount", 20);

            Config.Bind<bool>("Targets", "target.Dragonqueen.enabled", true);
            Config.Bind<String>("Targets", "target.Dragonqueen.name", "Dragon queen");
            Config.Bind<String>("Targets", "target.Dragonqueen.priceItemReadableName", "Silver Necklace");
            Config.Bind<String>("Targets", "target.Dragonqueen.priceItemName", "silvernecklace");
            Config.Bind<int>("Targets", "target.Dragonqueen.priceItemAmount", 2);
            // Msg entries are bound before the enabled check, so they exist even when the mod is
            // disabled.
            Msg.Init(this.Config);

            // When disabled, no patches are applied and targets stays empty.
            if (!modEnabled.Value)
                return;
            this.harmony.PatchAll(assembly);
            // OrphanedEntries is a non-public property of the BepInEx ConfigFile and is reached by
            // reflection. It holds key/value pairs read from disk that no Bind call has claimed
            // yet. Binding them here lets a user add a target such as "target.X.*" by editing the
            // file alone.
            var allData = (Dictionary<ConfigDefinition, string>)typeof(ConfigFile).GetProperty("OrphanedEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Config, null);
            // Binding a key can take it out of the orphan dictionary, so the loop walks a copy to
            // keep the enumeration valid.
            foreach (KeyValuePair<ConfigDefinition, string> kvp in new Dictionary<ConfigDefinition, string>(allData))
            {
                if (kvp.Key.Section.Equals("Targets"))
                {
                    // Keys are sorted by suffix. Each branch binds with the type that the lookup
                    // further down asks for, so those lookups can find the entries.
                    if (kvp.Key.Key.EndsWith("enabled")) {
                        // bool.Parse throws on any text other than true or false
                        // (case-insensitive), which aborts the rest of Start.
                        Config.Bind<bool>(kvp.Key.Section, kvp.Key.Key, bool.Parse(kvp.Value));
                    }
                    else if (kvp.Key.Key.EndsWith("priceItemName"))
                    {
                        Config.Bind<String>(kvp.Key.Section, kvp.Key.Key, kvp.Value);

                    }else if (kvp.Key.Key.EndsWith("name"))
                    {
                        Config.Bind<String>(kvp.Key.Section, kvp.Key.Key, kvp.Value);
                    }else if (kvp.Key.Key.EndsWith("priceItemReadableName"))
                    {
                        Config.Bind<String>(kvp.Key.Section, kvp.Key.Key, kvp.Value);
                    }
                    else if (kvp.Key.Key.EndsWith("priceItemAmount"))
                    {
                        // int.Parse throws on non-numeric text, for example "5x", which aborts the
                        // rest of Start.
                        Config.Bind<int>(kvp.Key.Section, kvp.Key.Key, int.Parse(kvp.Value));
                    }
                }
            }
            // Collects one name per target from every bound key that starts with "target", taking
            // the second dot-separated segment. For example, "target.Bonemass.priceItemAmount"
            // gives "Bonemass", and Distinct leaves a single pass per target.
            foreach (String targetName in this.Config.Keys.Where(itemKey => itemKey.Key.StartsWith("target")).Select(itemKey => itemKey.Key.Split('.')[1]).Distinct())
            {
                // All five entries must be present for the target to be used. A target missing any
                // of them is skipped without notice.
                if (this.Config.TryGetEntry<String>("Targets", "target."+ targetName + ".priceItemName", out var priceItemName) 
                    && this.Config.TryGetEntry<int>("Targets", "target." + targetName + ".priceItemAmount", out var priceItemAmount)
                    && this.Config.TryGetEntry<String>("Targets", "target." + targetName + ".name", out var targetReadableName)
                    && this.Config.TryGetEntry<String>("Targets", "target." + targetName + ".priceItemReadableName", out var priceItemReadableName)
                    && this.Config.TryGetEntry<Boolean>("Targets", "target." + targetName + ".enabled", out var enabled))
                {
                    // Disabled targets are left out, so they can neither be bought nor appear in
                    // availableTips.
                    if(enabled.Value)
                        targets.Add("$item_"+priceItemName.Value, new LocationTipTarget() { name = targetName, priceItemReadableName =  priceItemReadableName.Value, readableName = targetReadableName.Value, itemPriceName = priceItemName.Value, itemPriceAmount = priceItemAmount.Value });
                }
            }
        }
        /// <summary>
        /// Removes this plugin's patches, empties the shared map and rereads the config file, so a
        /// later Start rebuilds targets from the current file.
        /// </summary>
        private void OnDestroy()
        {
            this.harmony.UnpatchSelf();
            targets?.Clear();
            Config.Reload();
        }

        /// <summary>
        /// Builds a tutorial entry with the configured label and topic, adds it to the game's
        /// tutorial list if not already there, and shows it to the local player by name. The entry
        /// is returned so the caller can remove it again.
        /// </summary>
        public static Tutorial.TutorialText sendRavenMessage(String messageName, String messageText)
        {
            var tutorialText = new Tutorial.TutorialText
            {
                m_label = Msg.tutorialLabel.Value,
                m_name = messageName,
                m_text = messageText,
                m_topic = Msg.tutorialTopic.Value                
            };
            if (!Tutorial.instance.m_texts.Contains(tutorialText))
            {
                Tutorial.instance.m_texts.Add(tutorialText);
            }
            Player.m_localPlayer.ShowTutorial(tutorialText.m_name, false);
            return tutorialText;
        }
        /// <summary>
        /// Produces a leading newline plus one formatted line per target, in dictionary order. With
        /// the Bonemass defaults a line reads "- Direction to the Filthy Bonemass for the [20 of
        /// Amber]". An empty map yields just "\n".
        /// </summary>
        public static string availableTips() {
            string tips = "\n";
            foreach (LocationTipTarget item in targets.Values)
            {
                tips += String.Format(Msg.availableTips.Value, item.readableName, item.itemPriceAmount, item.priceItemReadableName);
            }
            return tips;
        }

        /// <summary>
        /// Shows a centre-screen notice, then a tutorial whose body is the given header followed by
        /// the intro and the offer list.
        /// </summary>
        public static void summonRaven(String message)
        {
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, Msg.huginSummoned.Value);

            // The name gets the current Unix time in milliseconds appended, so each summon shows
            // under a fresh name instead of one the player has already seen.
            Tutorial.TutorialText pointerText = sendRavenMessage(
                    "locationTip" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                    message + String.Format(Msg.huginIntroMsg.Value, availableTips()));
            Tutorial.instance.m_texts.Remove(pointerText);//Makes possible to send exactly same message again
        }
    }
    /// <summary>
    /// Runtime data for one purchasable tip. name is the config segment used as the location lookup
    /// name. readableName and priceItemReadableName are only displayed. itemPriceName is stored
    /// without the "$item_" prefix.
    /// </summary>
    public class LocationTipTarget
    {
        public String readableName;
        public String name;
        public String itemPriceName;
        public String priceItemReadableName;
        public int itemPriceAmount;
    }

    /// <summary>
    /// Every player-facing text is a config entry in the "Messages" section so it can be edited or
    /// translated. The {n} placeholders in each default must keep matching the String.Format
    /// arguments at the places that use them.
    /// </summary>
    public static class Msg
    {

        public static ConfigEntry<string> tutorial;
        public static ConfigEntry<string> tutorialLabel;
        public static ConfigEntry<string> tutorialTopic;
        public static ConfigEntry<string> availableTips;
        public static ConfigEntry<string> notEnough;
        public static ConfigEntry<string> huginSummoned;
        public static ConfigEntry<string> huginIrritatedSummoned;
        public static ConfigEntry<String> huginIntroHeader;
        public static ConfigEntry<String> huginIntroIrritatedHeader;
        public static ConfigEntry<String> huginIntroMsg;
        public static ConfigEntry<String> burnedAtBonfire;
        public static ConfigEntry<String> ravenNotInterested;
        public static ConfigEntry<String> ravenFed;
        public static ConfigEntry<String> ravenDealNotEnough;
        public static ConfigEntry<String> ravenDealAccepted;
        public static ConfigEntry<String> locationTip;
        public static ConfigEntry<string> distanceTip400;
        public static ConfigEntry<string> distanceTip600;
        public static ConfigEntry<string> distanceTip900;
        public static ConfigEntry<string> distanceTip1800;
        public static ConfigEntry<string> distanceTip2800;
        public static ConfigEntry<string> distanceTip3800;
        public static ConfigEntry<string> distanceTip5000;
        public static ConfigEntry<string> distanceTipLong;
        public static ConfigEntry<string> distanceTipTooClose;


        public static ConfigEntry<string> directionN;
        public static ConfigEntry<string> directionNW;
        public static ConfigEntry<string> directionNE;
        public static ConfigEntry<string> directionE;
        public static ConfigEntry<string> directionW;
        public static ConfigEntry<string> directionS;
        public static ConfigEntry<string> directionSE;
        public static ConfigEntry<string> directionSW;

        public static void Init(ConfigFile config)
        {

            // {0} is the summon amount and {1} the summon item name, which the rune stone patch
            // pluralises. {2} is the availableTips block.
            tutorial = config.Bind("Messages", "tutorial", "Hello stranger! My brothers fly high and can tip you to the closest location of several useful targets such as Merchant The Haldor and others." +
                "You can always summon us on any rune-stone like this by putting [ {0} {1} ] on it." + "\n" +
                "(Same as placing a trophy: just put it into inventory-slot and use it with a corresponding hotkey.)"
                +" Our offerings are: {2} \n" + "Pay for the selected offering to me or my brothers by the same approach. Dont throw valuables on the stone!","{0} is summonRavenItemAmount, {1} is summonRavenItemName, {2} is 'availableTips'");
            tutorialLabel = config.Bind("Messages", "tutorialLabel", "Location hints");
            tutorialTopic = config.Bind("Messages", "tutorialTopic", "Location hints in exchange for the valuables!");
            availableTips =config.Bind("Messages", "availableTips", "- Direction to the {0} for the [{1} of {2}]\n", "multiline msg where each line describes its target. {0} is Target.readableName, {1} is Target.itemPriceAmount, {2} is Target.priceItemReadableName");
            notEnough = config.Bind("Messages", "notEnough", "Not enough {0} s to attract ravens attention!", "multiline msg where each line describes its target. {0} is summonRavenItemName");
            huginSummoned = config.Bind("Messages", "huginSummoned", "Hugin will appear in a moment! Look around.");
            huginIrritatedSummoned = config.Bind("Messages", "huginIrritatedSummoned", "You hear frustrated ravens cry");
            huginIntroHeader = config.Bind("Messages", "huginIntroHeader", "Thanks for the offering!");
            huginIntroIrritatedHeader = config.Bind("Messages", "huginIntroIrritatedHeader", "Please stop doing this!\n");
            huginIntroMsg = config.Bind("Messages", "huginIntroMsg", "I fly high and can tip you to the closest location of {0} Choose wisely!", "{0} is 'availableTips'");
            burnedAtBonfire = config.Bind("Messages", "burnedAtBonfire", "You've burned some {0} at the bonfire.");
            ravenNotInterested = config.Bind("Messages", "ravenNotInterested", "Some {0}? Not interested. \nMy offerings are: {1}", "{1} is 'availableTips'");
            ravenFed = config.Bind("Messages", "ravenFed", "Thanks for the seeds! My offerings are: {0}", "{0} is 'availableTips'");
            ravenDealNotEnough = config.Bind("Messages", "ravenDealNotEnough", "Good, some {0}. But not enough to cover the price. My offerings are: {1}", "{1} is 'availableTips'");
            ravenDealAccepted = config.Bind("Messages", "ravenDealAccepted", "Good, some {0}. {1}", "{1} is 'locationTip'");
            // Filled by TargetDirection.toLocationTip with the target's readable name, a compass
            // name and one of the distanceTip texts.
            locationTip = config.Bind("Messages", "locationTip", "Nearest {0} is to the {1} from here!\n\n{2}", "{2} - 'distanceTip'");
            // The number in each key is the exclusive upper bound, in metres, that toLocationTip
            // uses to pick that text. Distances of 5000 and above use distanceTipLong, and
            // distances under 50 use distanceTipTooClose.
            distanceTip400 = config.Bind("Messages", "distanceTip400", "You are almost there!");
            distanceTip600 = config.Bind("Messages", "distanceTip600", "Not so far from this point.");
            distanceTip900 = config.Bind("Messages", "distanceTip900", "Less than a day from this point");
            distanceTip1800 = config.Bind("Messages", "distanceTip1800", "A day or a bit more from this point");
            distanceTip2800 = config.Bind("Messages", "distanceTip2800", "Two or three days from this point");
            distanceTip3800 = config.Bind("Messages", "distanceTip3800", "Three or more days from this point");
            distanceTip5000 = config.Bind("Messages", "distanceTip5000", "Four or even more days from this point");
            distanceTipLong = config.Bind("Messages", "distanceTipLong", "A long way ahead awaits you.");
            distanceTipTooClose = config.Bind("Messages", "distanceTipTooClose", "I think you are blind. He is right here");


            // TargetDirection.getFor picks one of these eight names by 45-degree sector around the
            // player.
            directionN = config.Bind("Messages", "directionN", "North");
            directionW = config.Bind("Messages", "directionW", "West");
            directionS = config.Bind("Messages", "directionS", "South");
            directionE = config.Bind("Messages", "directionE", "East");
            directionNE = config.Bind("Messages", "directionNE", "North-East");
            directionNW = config.Bind("Messages", "directionNW", "North-West");
            directionSW = config.Bind("Messages", "directionSW", "South-West");
            directionSE = config.Bind("Messages", "directionSE", "South-East");

     }
}
}
