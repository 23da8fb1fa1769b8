using System.Runtime.CompilerServices;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Slimes.Tests;

/// <summary>The game's part for the tests: the mod is loaded once, as the game loads it, before any test runs.</summary>
static class Given
{
    [ModuleInitializer]
    internal static void LoadMod() => Host.LoadMod();

    public static Room Room(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        return Host.StartRoom();
    }

    public static T Spawn<T>(Room room, string worldFileName, int x, int y = 1) where T : Creature =>
        (T)Host.Spawn(room, WorldLoader.CreatureTypeFromString(worldFileName), x, y).realizedCreature;

    public static Player Slugcat(Room room, int x, int y = 1) => Spawn<Player>(room, "Slugcat", x, y);
}
