// Stand-in for the game Rain World: creature templates, the static world, and the abstract world of
// rooms, objects and creatures, with realization through Fisobs and save strings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fisobs.Core;

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }

        public static readonly Type Slugcat = new("Slugcat", true);
        public static readonly Type Fly = new("Fly", true);
        public static readonly Type Leech = new("Leech", true);
        public static readonly Type SeaLeech = new("SeaLeech", true);
        public static readonly Type Spider = new("Spider", true);
        public static readonly Type BigEel = new("BigEel", true);
        public static readonly Type BigSpider = new("BigSpider", true);
        public static readonly Type BrotherLongLegs = new("BrotherLongLegs", true);
        public static readonly Type CicadaA = new("CicadaA", true);
        public static readonly Type CicadaB = new("CicadaB", true);
        public static readonly Type DaddyLongLegs = new("DaddyLongLegs", true);
        public static readonly Type DropBug = new("DropBug", true);
        public static readonly Type EggBug = new("EggBug", true);
        public static readonly Type GarbageWorm = new("GarbageWorm", true);
        public static readonly Type GreenLizard = new("GreenLizard", true);
        public static readonly Type Hazer = new("Hazer", true);
        public static readonly Type JetFish = new("JetFish", true);
        public static readonly Type KingVulture = new("KingVulture", true);
        public static readonly Type LanternMouse = new("LanternMouse", true);
        public static readonly Type LizardTemplate = new("LizardTemplate", true);
        public static readonly Type MirosBird = new("MirosBird", true);
        public static readonly Type Overseer = new("Overseer", true);
        public static readonly Type PoleMimic = new("PoleMimic", true);
        public static readonly Type RedLizard = new("RedLizard", true);
        public static readonly Type Salamander = new("Salamander", true);
        public static readonly Type Scavenger = new("Scavenger", true);
        public static readonly Type SmallCentipede = new("SmallCentipede", true);
        public static readonly Type SpitterSpider = new("SpitterSpider", true);
        public static readonly Type TentaclePlant = new("TentaclePlant", true);
        public static readonly Type TubeWorm = new("TubeWorm", true);
        public static readonly Type Vulture = new("Vulture", true);
        public static readonly Type VultureGrub = new("VultureGrub", true);
    }

    public class WaterRelationship : ExtEnum<WaterRelationship>
    {
        public WaterRelationship(string value, bool register = false) : base(value, register) { }

        public static readonly WaterRelationship AirAndSurface = new("AirAndSurface", true);
    }

    public struct Relationship
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }

            public static readonly Type Ignores = new("Ignores", true);
            public static readonly Type Eats = new("Eats", true);
            public static readonly Type Afraid = new("Afraid", true);
            public static readonly Type Attacks = new("Attacks", true);
            public static readonly Type Uncomfortable = new("Uncomfortable", true);
        }

        public Type type;
        public float intensity;

        public Relationship(Type type, float intensity)
        {
            this.type = type;
            this.intensity = intensity;
        }

        public override string ToString() => $"{type} {intensity}";
    }

    public Type type;
    public string name;
    public Relationship defaultRelationship;
    public Dictionary<Type, Relationship> relationships = new();
    public bool AI, quantified, smallCreature, canFly, stowFoodInDen;
    public float instantDeathDamageLimit = float.PositiveInfinity, baseDamageResistance = 1f, baseStunResistance = 1f;
    public Dictionary<Creature.DamageType, float> damageResistances = new(), stunResistances = new();
    public Dictionary<string, PathCost> pathingPreferencesTiles = new();
    public Dictionary<MovementConnection.MovementType, PathCost> pathingPreferencesConnections = new();
    public Type preBakedPathingAncestor;
    public float offScreenSpeed, roamBetweenRoomsChance, bodySize = 1f, visualRadius = 800f, movementBasedVision, communityInfluence, waterPathingResistance, dangerousToPlayer;
    public int abstractedLaziness, shortcutSegments = 1, grasps = 1, meatPoints;
    public WaterRelationship waterRelationship;

    public CreatureTemplate(Type type, string name, Relationship defaultRelationship)
    {
        this.type = type;
        this.name = name;
        this.defaultRelationship = defaultRelationship;
    }

    public Relationship CreatureRelationship(CreatureTemplate other) =>
        relationships.TryGetValue(other.type, out var r) ? r : defaultRelationship;
}

public static class StaticWorld
{
    public static List<CreatureTemplate> creatureTemplates = new();

    static readonly CreatureTemplate.Type[] quantified =
        { CreatureTemplate.Type.Fly, CreatureTemplate.Type.Leech, CreatureTemplate.Type.SeaLeech, CreatureTemplate.Type.Spider };

    /// <summary>Makes a template for each of the game's creatures (MoreSlugcats ones while it is on), then lets Fisobs add its own and their relationships.</summary>
    public static void InitStaticWorld()
    {
        var gameTypes = typeof(CreatureTemplate.Type).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Concat(ModManager.MSC ? typeof(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType).GetFields(BindingFlags.Public | BindingFlags.Static) : Array.Empty<FieldInfo>())
            .Select(f => (CreatureTemplate.Type)f.GetValue(null));
        // Every template here is bare: each one ignores all creatures by default, and only
        // quantified and grasps are set. The game fills in each creature's full data and
        // relationships.
        creatureTemplates = gameTypes.Select(type => new CreatureTemplate(type, type.value, new(CreatureTemplate.Relationship.Type.Ignores, 0f))
        {
            quantified = quantified.Contains(type),
            grasps = type == CreatureTemplate.Type.Slugcat ? 2 : 1
        }).ToList();
        Content.AddTemplates(creatureTemplates);
    }

    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type) => creatureTemplates.FirstOrDefault(t => t.type == type);
}

public static class WorldLoader
{
    /// <summary>The creature type a world file means by this name, or null.</summary>
    public static CreatureTemplate.Type CreatureTypeFromString(string name) =>
        Content.TypeFromWorldFile(name) ?? (CreatureTemplate.Type.values.Contains(name) ? new CreatureTemplate.Type(name) : null);
}

public static class SaveState
{
    /// <summary>Reads back a string that an object's ToString wrote; objects of a registered fisob are parsed by it.</summary>
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string s)
    {
        string[] parts = s.Split(Ext.Separator);
        var type = new AbstractPhysicalObject.AbstractObjectType(parts[1]);
        var id = EntityID.FromString(parts[0]);
        var pos = WorldCoordinate.FromString(parts[2]);
        string customData = string.Join(Ext.Separator, parts.Skip(3));
        var fisob = Content.FisobFor(type);
        // Only fisob objects get their own parsing here, and any other type becomes a plain
        // AbstractPhysicalObject, where the game builds its own item types with their saved data.
        return fisob != null
            ? fisob.Parse(world, new EntitySaveData(type, id, pos, customData), null)
            : new AbstractPhysicalObject(world, type, null, pos, id);
    }
}

public class RainWorldGame
{
    public World world;
    public RoomCamera[] cameras;
    public bool devToolsActive;
    int lastID;

    public RainWorldGame()
    {
        world = new World(this);
        cameras = new[] { new RoomCamera(this) };
    }

    public EntityID GetNewID() => new(-1, ++lastID);
}

public class RainCycle
{
    public int timer;
    /// <summary>
    /// A fixed length in this stub; the game picks a new cycle length for each cycle.
    /// </summary>
    public int cycleLength = 24000;

    public int TimeUntilRain => cycleLength - timer;
}

public class World
{
    public RainWorldGame game;
    public List<AbstractRoom> abstractRooms = new();
    public RainCycle rainCycle = new();

    public World(RainWorldGame game)
    {
        this.game = game;
    }

    public AbstractRoom GetAbstractRoom(int room) => abstractRooms.FirstOrDefault(r => r.index == room);
}

public struct AbstractRoomNode
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }

        public static readonly Type Exit = new("Exit", true);
    }

    public Type type;
}

public class AbstractRoom
{
    public int index;
    public World world;
    public Room realizedRoom;
    public AbstractRoomNode[] nodes = new AbstractRoomNode[0];
    public int[] connections = new int[0];
    public List<AbstractWorldEntity> entities = new();

    public AbstractRoom(World world, int index)
    {
        this.world = world;
        this.index = index;
    }

    public void AddEntity(AbstractWorldEntity entity)
    {
        entity.pos.room = index;
        entities.Add(entity);
    }

    public int ExitIndex(int targetRoom) => Array.IndexOf(connections, targetRoom);
}

public abstract class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;
    public EntityID ID;
    public bool slatedForDeletion;

    protected AbstractWorldEntity(World world, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        this.pos = pos;
        this.ID = ID;
    }

    public AbstractRoom Room => world.GetAbstractRoom(pos.room);

    public virtual void Destroy()
    {
        slatedForDeletion = true;
        Room?.entities.Remove(this);
    }
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }

        public static readonly AbstractObjectType Creature = new("Creature", true);
    }

    public AbstractObjectType type;
    public PhysicalObject realizedObject;

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, pos, ID)
    {
        this.type = type;
        this.realizedObject = realizedObject;
    }

    /// <summary>
    /// This is empty in this stub, so an object whose type does not override it stays unrealized
    /// and RealizeInRoom places nothing; the game creates the realized object for each of its
    /// types.
    /// </summary>
    public virtual void Realize()
    {
    }

    /// <summary>Realizes the object if it is not yet, and places it in its room.</summary>
    public void RealizeInRoom()
    {
        if (realizedObject == null)
            Realize();
        realizedObject?.PlaceInRoom(Room.realizedRoom);
    }
}

public class AbstractConsumable : AbstractPhysicalObject
{
    /// <summary>
    /// This stub drops originRoom, placedObjectIndex and consumableData, which the game keeps to
    /// track where the item was placed.
    /// </summary>
    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData)
        : base(world, type, realizedObject, pos, ID)
    {
    }
}

public class CreatureState
{
    public bool alive = true;
}

public class HealthState : CreatureState
{
    public float health = 1f;
}

public struct Personality
{
    public float energy;
}

public class AbstractCreatureAI
{
    public AbstractCreature parent;
    public WorldCoordinate destination;
    public ArtificialIntelligence RealAI;

    public AbstractCreatureAI(AbstractCreature parent)
    {
        this.parent = parent;
        destination = parent.pos;
    }

    public void SetDestination(WorldCoordinate destination) => this.destination = destination;

    public void MigrateTo(WorldCoordinate destination) => SetDestination(destination);
}

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state = new HealthState();
    public AbstractCreatureAI abstractAI;
    public Personality personality;
    public bool controlled;
    public WorldCoordinate? spawnDen;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
        : base(world, AbstractObjectType.Creature, realizedCreature, pos, ID)
    {
        this.creatureTemplate = creatureTemplate;
        abstractAI = new AbstractCreatureAI(this);
        personality.energy = (float)new System.Random(ID.RandomSeed).NextDouble();
    }

    public Creature realizedCreature => realizedObject as Creature;

    /// <summary>A registered critob makes the body and the AI; the game's own creatures get a plain body.</summary>
    public override void Realize()
    {
        // The game realizes each of its own creature types as that creature's class, with its own
        // AI. This stub gives them a plain Creature, or a Player for slugcats, and no AI.
        var critob = Content.CritobFor(creatureTemplate.type);
        realizedObject = critob?.CreateRealizedCreature(this)
            ?? (creatureTemplate.type == CreatureTemplate.Type.Slugcat ? new Player(this, world) : new Creature(this, world));
        if (critob != null && creatureTemplate.AI)
            critob.CreateRealizedAI(this);
    }
}
