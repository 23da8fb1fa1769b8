/*
 * Runs the blue-slime mod outside the game from the command line. It loads the plugins once and
 * builds a room from a text map. It spawns a slugcat plus one creature for each world-file name
 * given, then steps the room one frame at a time. Every 20 frames it prints each creature's tile,
 * behaviour, life state and held object. At the end it kills the live slimes, runs one more frame
 * and lists what is left in the room and the sounds played.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using Fisobs.Core;
using RWCustom;
using Slimes;

namespace Example;

/// <summary>
/// The game's part: loads the mod from its plugins folder, starts the world, builds a room from a
/// text map and puts creatures into it by their world-file names.
/// </summary>
public static class Host
{
    // A floor, a platform, a one-tile corridor on the left and a shortcut entrance at each end of the floor.
    public static readonly string[] Map =
    {
        "##############################",
        "#............................#",
        "#............................#",
        "#............................#",
        "#.........------.............#",
        "#............................#",
        "#............................#",
        "######.......................#",
        "o............................o",
        "##############################",
    };

    /// <summary>
    /// Set when Host is first used; if no folder is found, FindModFolder's exception surfaces as a
    /// TypeInitializationException on that first use.
    /// </summary>
    public static readonly string ModFolder = FindModFolder();
    static bool loaded;

    static string FindModFolder()
    {
        // Walks from the executable's folder up to the root, and the nearest ancestor holding
        // mod/modinfo.json wins.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "mod", "modinfo.json")))
                return Path.Combine(dir.FullName, "mod");
        throw new DirectoryNotFoundException("No mod folder above " + AppContext.BaseDirectory);
    }

    public static void LoadMod()
    {
        // Both Main and StartRoom call this, so the flag makes the second call a no-op instead of
        // loading and enabling every plugin twice.
        if (loaded)
            return;
        loaded = true;
        // Set before the plugins are loaded, so it is already in place while they are created and
        // enabled.
        Futile.atlasManager.modFolder = ModFolder;
        Chainloader.LoadPlugins(Path.Combine(ModFolder, "plugins"));
    }

    /// <summary>Starts the world and returns a new room from the map, shown by the game's camera.</summary>
    public static Room StartRoom(string[] map = null)
    {
        LoadMod();
        // Runs after LoadMod so the mod's critobs are already registered when the world start adds
        // their templates; Spawn also needs these templates.
        StaticWorld.InitStaticWorld();
        var game = new RainWorldGame();
        var room = new Room(game, map ?? Map);
        // Run draws through camera 0, so the camera must be pointed at this room.
        game.cameras[0].room = room;
        return room;
    }

    public static AbstractCreature Spawn(Room room, CreatureTemplate.Type type, int x, int y)
    {
        var creature = new AbstractCreature(room.world, StaticWorld.GetCreatureTemplate(type), null, room.GetWorldCoordinate(new IntVector2(x, y)), room.game.GetNewID());
        // The creature joins the abstract room first, and only then is given a realized body in
        // the room.
        room.abstractRoom.AddEntity(creature);
        creature.RealizeInRoom();
        return creature;
    }

    public static void Run(Room room, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            room.Update();
            room.game.cameras[0].DrawUpdate();
        }
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        Host.LoadMod();
        // Only the last argument can set the frame count, but any argument that parses as an
        // integer is dropped from the names. Example: "bslm 200" gives 200 frames and the names
        // [bslm]. "5 bslm" gives 400 frames, and 5 is still dropped.
        int frames = args.Length > 0 && int.TryParse(args[^1], out int n) ? n : 400;
        var names = args.Where(a => !int.TryParse(a, out _)).ToArray();
        var types = names.Select(WorldLoader.CreatureTypeFromString).ToArray();
        for (int i = 0; i < names.Length; i++)
        {
            // An unknown name resolves to null here. The run then stops with exit code 1 and lists
            // the aliases of every registered critob.
            if (types[i] == null)
            {
                var known = Content.Critobs.SelectMany(c => c.WorldFileAliases());
                Console.Error.WriteLine($"'{names[i]}' is no world-file name; known names: {string.Join(", ", known)}");
                return 1;
            }
        }
        return RunRoom(types, frames);
    }

    static int RunRoom(CreatureTemplate.Type[] types, int frames)
    {
        var room = Host.StartRoom();
        Host.Spawn(room, CreatureTemplate.Type.Slugcat, 15, 1);
        for (int i = 0; i < types.Length; i++)
            Host.Spawn(room, types[i], 6 + i * 3 % 22, 1);

        for (int frame = 1; frame <= frames; frame++)
        {
            Host.Run(room, 1);
            if (frame % 20 == 0)
                foreach (var creature in room.updateList.OfType<Creature>())
                {
                    string behavior = creature is Slime slime ? slime.AI.behavior.value : "-";
                    var held = creature.grasps.FirstOrDefault(g => g != null)?.grabbed;
                    // Names the held creature's type, or else the held object's type, or "nothing"
                    // when every grasp is empty.
                    string holds = held is Creature prey ? prey.Template.type.value : held?.abstractPhysicalObject.type.value ?? "nothing";
                    Console.WriteLine($"{frame,5} {creature.Template.type.value,-12} tile {creature.abstractCreature.pos.Tile,-9} {behavior,-11} {(creature.dead ? "dead" : "alive"),-5} holds {holds}");
                }
        }

        // Copied into an array before the first Die call, and slimes that are already dead are
        // skipped.
        foreach (var slime in room.updateList.OfType<Slime>().Where(s => !s.dead).ToArray())
            slime.Die();
        // One extra frame lets whatever the deaths set off run before the room's contents are
        // listed.
        Host.Run(room, 1);
        Console.WriteLine("Left in the room: " + string.Join(", ", room.updateList.Select(o => o is Creature c ? c.Template.type.value : o.GetType().Name)));
        // Distinct prints each sound once, however often it played.
        Console.WriteLine("Sounds played: " + string.Join(", ", room.soundsPlayed.Distinct()));
        return 0;
    }
}
