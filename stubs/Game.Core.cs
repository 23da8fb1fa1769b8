// Stand-in for the game Rain World: its extensible enums, coordinates, IDs and the helpers of RWCustom.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtEnum<T> where T : ExtEnum<T>
{
    public static readonly List<string> values = new();
    public readonly string value;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register && !values.Contains(value))
            values.Add(value);
    }

    public override string ToString() => value;
    public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool register = false) : base(value, register) { }

    public static readonly SoundID Bomb_Explode = new("Bomb_Explode", true);
    public static readonly SoundID Daddy_And_Bro_Tentacle_Grab_Creature = new("Daddy_And_Bro_Tentacle_Grab_Creature", true);
    public static readonly SoundID Daddy_And_Bro_Tentacle_Release_Creature = new("Daddy_And_Bro_Tentacle_Release_Creature", true);
    public static readonly SoundID Fire_Spear_Explode = new("Fire_Spear_Explode", true);
    public static readonly SoundID Fly_Caught = new("Fly_Caught", true);
    public static readonly SoundID Slugcat_Bite_Water_Nut = new("Slugcat_Bite_Water_Nut", true);
    public static readonly SoundID Slugcat_Eat_Water_Nut = new("Slugcat_Eat_Water_Nut", true);
    public static readonly SoundID Slugcat_Roll_Init = new("Slugcat_Roll_Init", true);
    public static readonly SoundID Slugcat_Wall_Jump = new("Slugcat_Wall_Jump", true);
}

public static class ModManager
{
    /// <summary>
    /// Only a field here, false unless the host sets it; in the game it tells whether the
    /// MoreSlugcats content is active.
    /// </summary>
    public static bool MSC;
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
    {
        public SandboxUnlockID(string value, bool register = false) : base(value, register) { }

        public static readonly SandboxUnlockID Slugcat = new("Slugcat", true);
    }
}

public class SlugcatStats
{
    public class Name : ExtEnum<Name>
    {
        public Name(string value, bool register = false) : base(value, register) { }

        public static readonly Name White = new("White", true);
    }
}

public struct PathCost
{
    public enum Legality
    {
        Allowed
    }

    public float resistance;
    public Legality legality;

    public PathCost(float resistance, Legality legality)
    {
        this.resistance = resistance;
        this.legality = legality;
    }
}

public struct EntityID
{
    public int spawner;
    public int number;

    public EntityID(int spawner, int number)
    {
        this.spawner = spawner;
        this.number = number;
    }

    /// <summary>
    /// Always the number in this stub; the game's ID can also carry an alternate seed that takes
    /// the number's place when it is set.
    /// </summary>
    public int RandomSeed => number;

    public override string ToString() => $"ID.{spawner}.{number}";

    public static EntityID FromString(string s)
    {
        string[] parts = s.Split('.');
        return new EntityID(int.Parse(parts[1]), int.Parse(parts[2]));
    }
}

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;

    public WorldCoordinate(int room, int x, int y, int abstractNode)
    {
        this.room = room;
        this.x = x;
        this.y = y;
        this.abstractNode = abstractNode;
    }

    public RWCustom.IntVector2 Tile => new(x, y);

    public static bool operator ==(WorldCoordinate a, WorldCoordinate b) => a.room == b.room && a.x == b.x && a.y == b.y && a.abstractNode == b.abstractNode;
    public static bool operator !=(WorldCoordinate a, WorldCoordinate b) => !(a == b);
    public override bool Equals(object obj) => obj is WorldCoordinate c && c == this;
    public override int GetHashCode() => HashCode.Combine(room, x, y, abstractNode);

    public string SaveToString() => $"{room}.{x}.{y}.{abstractNode}";

    public static WorldCoordinate FromString(string s)
    {
        string[] parts = s.Split('.');
        return new WorldCoordinate(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVector2() => new(x, y);

        public static IntVector2 operator +(IntVector2 a, IntVector2 b) => new(a.x + b.x, a.y + b.y);
        public static bool operator ==(IntVector2 a, IntVector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is IntVector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x}, {y})";
    }

    public static class Custom
    {
        public static Vector2 DirVec(Vector2 from, Vector2 to) => (to - from).normalized;

        public static bool DistLess(Vector2 a, Vector2 b, float dist) => Vector2.Distance(a, b) < dist;

        public static Vector2 DegToVec(float degrees)
        {
            float rad = degrees * MathF.PI / 180f;
            return new Vector2(MathF.Sin(rad), MathF.Cos(rad));
        }

        // A random unit vector.
        public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);

        public static Vector2 IntVector2ToVector2(IntVector2 v) => v.ToVector2();

        public static float LerpMap(float val, float fromA, float fromB, float toA, float toB, float exponent = 1f) =>
            Mathf.Lerp(toA, toB, MathF.Pow(Mathf.InverseLerp(fromA, fromB, val), exponent));

        // A value within maxVariation of baseValue, kept between 0 and 1.
        public static float ClampedRandomVariation(float baseValue, float maxVariation, float k) =>
            Mathf.Clamp01(baseValue + Mathf.Lerp(-maxVariation, maxVariation, UnityEngine.Random.value));
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class CreatureTemplateType
        {
            public static readonly CreatureTemplate.Type BigJelly = new("BigJelly", true);
            public static readonly CreatureTemplate.Type EelLizard = new("EelLizard", true);
            public static readonly CreatureTemplate.Type HunterDaddy = new("HunterDaddy", true);
            public static readonly CreatureTemplate.Type Inspector = new("Inspector", true);
            public static readonly CreatureTemplate.Type JungleLeech = new("JungleLeech", true);
            public static readonly CreatureTemplate.Type MirosVulture = new("MirosVulture", true);
            public static readonly CreatureTemplate.Type MotherSpider = new("MotherSpider", true);
            public static readonly CreatureTemplate.Type ScavengerElite = new("ScavengerElite", true);
            public static readonly CreatureTemplate.Type ScavengerKing = new("ScavengerKing", true);
            public static readonly CreatureTemplate.Type SlugNPC = new("SlugNPC", true);
            public static readonly CreatureTemplate.Type SpitLizard = new("SpitLizard", true);
            public static readonly CreatureTemplate.Type StowawayBug = new("StowawayBug", true);
            public static readonly CreatureTemplate.Type TerrorLongLegs = new("TerrorLongLegs", true);
            public static readonly CreatureTemplate.Type TrainLizard = new("TrainLizard", true);
            public static readonly CreatureTemplate.Type Yeek = new("Yeek", true);
        }

        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Saint = new("Saint", true);
        }
    }
}

namespace DevInterface
{
    public class RoomAttractivenessPanel
    {
        public class Category : ExtEnum<Category>
        {
            public Category(string value, bool register = false) : base(value, register) { }

            public static readonly Category LikesWater = new("LikesWater", true);
            public static readonly Category LikesOutside = new("LikesOutside", true);
        }
    }
}

namespace HUD
{
    // The game's HUD namespace; the mod imports it without using any of its types.
    public class HUD
    {
    }
}
