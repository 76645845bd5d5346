// Stand-in for the Unity Ads network: a placement is ready once loaded, and showing it logs and uses it up.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static HashSet<string> loaded = new HashSet<string>();

        public static void Load(string placementId) => loaded.Add(placementId);
        public static bool IsReady(string placementId) => loaded.Contains(placementId);

        public static void Show(string placementId)
        {
            loaded.Remove(placementId);
            Debug.Log("Ads: showed " + placementId);
        }
    }
}
