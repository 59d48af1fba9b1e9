/*
 * Acts as the BepInEx plugin entry point. Awake binds three config entries, loads the embedded
 * bundle, and, only if it loaded, registers MRVENACHRAES_V4 with the ModelReplacementAPI.
 * Registration can be an override for every suit, a default for unregistered suits, and per-suit
 * registration for each listed name. It then applies Harmony patches from this assembly. The
 * static config must be assigned before InitConfig, because every Bind goes through it.
 */
using BepInEx;
using BepInEx.Configuration;
using ModelReplacement;

namespace VenaChraesV4ModelReplacement
{
    /// <summary>
    /// The hard dependency stops BepInEx from loading this plugin unless ModelReplacementAPI is
    /// present.
    /// </summary>
    [BepInPlugin("com.lorviria.venachraesv4", "VenaChraesV4", "0.1.0")]
    [BepInDependency("meow.ModelReplacementAPI", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake and stays null until then.
        /// </summary>
        public static ConfigFile config;
        public static ConfigEntry<bool> enableModelForAllSuits { get; private set; }
        public static ConfigEntry<bool> enableModelAsDefault { get; private set; }
        public static ConfigEntry<string> suitNamesToEnableModel { get; private set; }

        static void InitConfig()
        {
            // Each Bind creates or reads an entry in the same section, with the shown default used
            // when it is absent.
            enableModelForAllSuits = config.Bind("Suits to Replace Settings", "Enable Model for all Suits", false, "Enable to model replace every suit.");
            enableModelAsDefault = config.Bind("Suits to Replace Settings", "Enable Model as default", false, "Enable to model replace every suit that hasn't been otherwise registered.");
            suitNamesToEnableModel = config.Bind("Suits to Replace Settings", "Suits to enable Model for", "Vena Chraes 3", "Enter a comma separated list of suit names.");
        }

        void Awake()
        {
            config = this.Config;
            InitConfig();

            Assets.PopulateAssets();
            // On failure, Awake returns before any suit registration and before Harmony patching.
            if (Assets.MainAssetBundle == null)
            {
                Logger.LogError("Vena V4 bundle did not load; suit registration skipped.");
                return;
            }

            if (enableModelForAllSuits.Value)
            {
                ModelReplacementAPI.RegisterModelReplacementOverride(typeof(MRVENACHRAES_V4));
            }

            if (enableModelAsDefault.Value)
            {
                ModelReplacementAPI.RegisterModelReplacementDefault(typeof(MRVENACHRAES_V4));
            }

            // Splits on commas, trims each name and skips blanks, so "Vena Chraes 3, Other ,,"
            // registers "Vena Chraes 3" and "Other".
            string[] suits = suitNamesToEnableModel.Value.Split(',');
            foreach (string suit in suits)
            {
                string shortSuit = suit.Trim();
                if (!string.IsNullOrEmpty(shortSuit))
                {
                    ModelReplacementAPI.RegisterSuitModelReplacement(shortSuit, typeof(MRVENACHRAES_V4));
                }
            }

            var harmony = new HarmonyLib.Harmony("com.lorviria.venachraesv4");
            // PatchAll applies the Harmony patch classes declared in this assembly.
            harmony.PatchAll();

            Logger.LogInfo("VenaChraes V2 is loaded!");
        }
    }
}
