/*
 * Loads an AssetBundle embedded in this assembly as a manifest resource and caches it in a static
 * field that the rest of the mod checks for null. The resource name is the assembly name with
 * spaces replaced by underscores, then a dot and mainAssetBundleName. For example, an assembly
 * named "Vena Mod" gives "Vena_Mod.venachraesv4bundle". On failure the field stays null, so a
 * later call to PopulateAssets tries again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using UnityEngine;

namespace VenaChraesV4ModelReplacement
{
    public static class Assets
    {
        private static string GetAssemblyName() => Assembly.GetExecutingAssembly().GetName().Name.Replace(" ", "_");

        public static string mainAssetBundleName = "venachraesV4bundle";

        /// <summary>
        /// Null until PopulateAssets succeeds.
        /// </summary>
        public static AssetBundle MainAssetBundle = null;

        public static void PopulateAssets()
        {
            // Loads at most once after success; repeat calls then do nothing.
            if (MainAssetBundle == null)
            {
                Console.WriteLine(GetAssemblyName() + "." + mainAssetBundleName);
                string bundleName = GetAssemblyName() + "." + mainAssetBundleName;
                var executingAssembly = Assembly.GetExecutingAssembly();
                using (Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(bundleName))
                {
                    if (manifestResourceStream == null)
                    {
                        // Lists every embedded resource name so a mismatched bundle name is easy
                        // to spot in the log.
                        Debug.LogError($"[Vena V4] Embedded bundle missing: {bundleName}. Available resources: {string.Join(", ", executingAssembly.GetManifestResourceNames())}");
                        return;
                    }
                    // Loading happens inside the using block, while the stream is still open.
                    MainAssetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
                    if (MainAssetBundle == null) Debug.LogError($"[Vena V4] Could not load embedded AssetBundle: {bundleName}");
                }
            }
        }
    }
}
