using System.Linq;
using JigglePhysics;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The placeholder bundle is blank, so the host adds in place of the art a rig with just the
    /// bones that the replacement looks up.
    /// </summary>
    public static class Art
    {
        public static GameObject AddModel(AssetBundle bundle)
        {
            var model = new GameObject("VenaChraes_Outfit4");
            Transform hips = Bone("j_hips", model.transform), head = Bone("j_head", hips);
            Bone("j_f_mabup_01_l", head);
            Bone("j_f_mabup_01_r", head);
            Bone("j_f_ago", head);
            Bone("n_sippo_a", hips).gameObject.AddComponent<JiggleRigBuilder>();
            bundle.AddAsset(model.name, model);
            return model;
        }

        public static Transform Find(GameObject model, string boneName) =>
            model.GetComponentsInChildren<Transform>(true).First(t => t.name == boneName);

        private static Transform Bone(string boneName, Transform parent)
        {
            Transform bone = new GameObject(boneName).transform;
            bone.SetParent(parent);
            return bone;
        }
    }
}
