/*
 * Checks that adding the plug-in registers its replacement type as the config file says. For each
 * case the config folder points at a fresh temporary one, and a file is written under the suits
 * section unless the case has none. The API's static registrations are cleared, and the plug-in's
 * Awake runs as AddComponent adds it. The test then compares the override, default and suit
 * registrations. The middle case expects the empty names in "A, , B,," to be dropped.
 */
using System.IO;
using BepInEx;
using ModelReplacement;
using UnityEngine;
using VenaChraesV4ModelReplacement;
using Xunit;

// The code keeps static state (time, registrations, the loaded bundle), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    [Theory]
    [InlineData(null, false, "Vena Chraes 3")]
    [InlineData("Enable Model for all Suits = true\nEnable Model as default = true\nSuits to enable Model for = A, , B,,", true, "A|B")]
    [InlineData("Suits to enable Model for =", false, "")]
    public void LoadingRegistersTheConfiguredSuits(string config, bool flags, string suits)
    {
        // Set before the plug-in is added, since the base constructor builds the config path from
        // it; a new random folder keeps files from earlier cases from being read.
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string file = Path.Combine(Paths.ConfigPath, "com.lorviria.venachraesv4.cfg");
        if (config != null)
        {
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(file, "[Suits to Replace Settings]\n" + config);
        }
        // The registrations are static, so a previous case's types would remain without this.
        ModelReplacementAPI.OverrideType = ModelReplacementAPI.DefaultType = null;
        ModelReplacementAPI.SuitTypes.Clear();

        new GameObject("BepInEx_Manager").AddComponent<Plugin>();

        Assert.Equal(flags ? typeof(MRVENACHRAES_V4) : null, ModelReplacementAPI.OverrideType);
        Assert.Equal(flags ? typeof(MRVENACHRAES_V4) : null, ModelReplacementAPI.DefaultType);
        Assert.Equal(suits, string.Join("|", ModelReplacementAPI.SuitTypes.Keys));
        Assert.All(ModelReplacementAPI.SuitTypes.Values, type => Assert.Equal(typeof(MRVENACHRAES_V4), type));
        // With no file, every Bind writes its default back, so the new file must hold the default
        // suit name.
        if (config == null) Assert.Contains("Suits to enable Model for = Vena Chraes 3", File.ReadAllText(file));
    }
}
