namespace Slimes;

/// <summary>
/// Loads the mod's atlases from its atlases folder through Futile the first time one is asked for,
/// and hands back the loaded atlas after that.
/// </summary>
public class CustomAtlases
{
    public FAtlas LoadAtlases(string name)
    {
        return Futile.atlasManager.GetAtlasWithName(name) ?? Futile.atlasManager.LoadAtlas("atlases/" + name);
    }
}
