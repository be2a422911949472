// Stand-in for UnityEngine.AssetBundle: the game only keeps them by name (Game.assetBundles); nothing is ever loaded.
namespace UnityEngine
{
    /// <summary>
    /// Empty, unlike Unity's AssetBundle, which offers LoadAsset and Unload.
    /// </summary>
    public class AssetBundle : Object { }
}
