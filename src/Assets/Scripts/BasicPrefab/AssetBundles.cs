// The asset-bundle namespace that the animator-event scripts import; no type of it is used by the game's C#.
namespace AssetBundles
{
}
