// An asset of the update manifests. Its members come with the asset update issue; the battle only keeps lists of it.
public class AssetInfo
{
}
