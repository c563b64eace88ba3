using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace ComfortHelper
{
    /// <summary>
    /// The mod's start: its settings, its console command and its patches.
    /// </summary>
    [BepInPlugin(Guid, "ComfortHelper", "1.0.0")]
    public class ComfortHelperPlugin : BaseUnityPlugin
    {
        public const string Guid = "prirotra.comforthelper";

        public static ManualLogSource Log;

        /// <summary>Whether the build menu gets a Comfort tab.</summary>
        public static ConfigEntry<bool> ComfortTab;

        /// <summary>The Comfort tab's name.</summary>
        public static ConfigEntry<string> TabName;

        /// <summary>Whether the piece info gets comfort notes.</summary>
        public static ConfigEntry<bool> HoverInfo;

        /// <summary>Whether the check marks show in every tab, not only the Comfort tab.</summary>
        public static ConfigEntry<bool> ChecksInAllTabs;

        private void Awake()
        {
            Log = this.Logger;
            ComfortTab = this.Config.Bind("General", "ComfortTab", true, "Add a Comfort tab to the build menu.");
            TabName = this.Config.Bind("General", "TabName", "Comfort", "The Comfort tab's name.");
            HoverInfo = this.Config.Bind("General", "HoverInfo", true, "Add comfort notes to the piece info.");
            ChecksInAllTabs = this.Config.Bind("General", "ChecksInAllTabs", false,
                "Show the check marks in every tab, not only the Comfort tab.");

            Commands.Register();
            new Harmony(Guid).PatchAll(typeof(ComfortHelperPlugin).Assembly);
        }
    }
}
