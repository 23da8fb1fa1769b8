// Replacement for the Fisobs library: it registers custom creatures (critobs) and items (fisobs) and
// answers the game's questions about them: templates, relationships, realization, world-file names,
// item properties and save data.
using System;
using System.Collections.Generic;
using System.Linq;
using Fisobs.Creatures;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace Fisobs.Core
{
    /// <summary>
    /// Empty in this stub. In Fisobs, Icon declares abstract members that give a sprite name, a
    /// sprite colour and a data value for an object, and SimpleIcon answers them from the element
    /// name and colour it stores.
    /// </summary>
    public abstract class Icon
    {
    }

    public sealed class SimpleIcon : Icon
    {
        public readonly string ElementName;
        public readonly Color Color;

        public SimpleIcon(string elementName, Color color)
        {
            ElementName = elementName;
            Color = color;
        }
    }

    /// <summary>What critobs and fisobs share: an icon and sandbox unlocks.</summary>
    public abstract class IContent
    {
        public Icon Icon;
        public readonly List<SandboxUnlock> SandboxUnlocks = new();

        public void RegisterUnlock(KillScore killScore, MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent = null, int data = 0)
        {
            SandboxUnlocks.Add(new SandboxUnlock(type, parent, data, killScore));
        }
    }

    public static class Ext
    {
        public static readonly Color MenuGrey = new(0.6627451f, 0.6431373f, 0.6980392f);

        public const string Separator = "<oA>";

        /// <summary>An object's save string: its ID, type and position, then the custom data of its fisob.</summary>
        public static string SaveToString(this AbstractPhysicalObject self, string customData)
        {
            return string.Join(Separator, self.ID.ToString(), self.type.value, self.pos.SaveToString(), customData);
        }
    }

    public readonly struct EntitySaveData
    {
        public readonly AbstractPhysicalObject.AbstractObjectType Type;
        public readonly EntityID ID;
        public readonly WorldCoordinate Pos;
        public readonly string CustomData;

        public EntitySaveData(AbstractPhysicalObject.AbstractObjectType type, EntityID id, WorldCoordinate pos, string customData)
        {
            Type = type;
            ID = id;
            Pos = pos;
            CustomData = customData;
        }
    }

    public static class Content
    {
        public static readonly List<Critob> Critobs = new();
        public static readonly List<Fisob> Fisobs = new();

        public static void Register(params IContent[] content)
        {
            foreach (var c in content)
            {
                if (c is Critob critob)
                    Critobs.Add(critob);
                else if (c is Fisob fisob)
                    Fisobs.Add(fisob);
            }
        }

        public static Critob CritobFor(CreatureTemplate.Type type) => Critobs.FirstOrDefault(c => c.Type == type);

        public static Fisob FisobFor(AbstractPhysicalObject.AbstractObjectType type) => Fisobs.FirstOrDefault(f => f.Type == type);

        /// <summary>Called at the end of the game's world start: adds every critob's template, then sets every relationship.</summary>
        internal static void AddTemplates(List<CreatureTemplate> templates)
        {
            foreach (var critob in Critobs)
                templates.Add(critob.CreateTemplate());
            foreach (var critob in Critobs)
                critob.EstablishRelationships();
        }

        internal static CreatureTemplate.Type TypeFromWorldFile(string name) =>
            Critobs.FirstOrDefault(c => c.WorldFileAliases().Contains(name))?.Type;

        internal static ItemProperties PropertiesOf(PhysicalObject obj) => obj switch
        {
            Creature crit => CritobFor(crit.abstractCreature.creatureTemplate.type)?.Properties(crit),
            _ => FisobFor(obj.abstractPhysicalObject.type)?.Properties(obj)
        };
    }
}

namespace Fisobs.Sandbox
{
    public readonly struct KillScore
    {
        public readonly int Value;
        public readonly bool IsConfigurable;

        KillScore(int value, bool configurable)
        {
            Value = value;
            IsConfigurable = configurable;
        }

        public static KillScore Configurable(int defaultScore) => new(defaultScore, true);
    }

    public sealed class SandboxUnlock
    {
        public readonly MultiplayerUnlocks.SandboxUnlockID Type;
        public readonly MultiplayerUnlocks.SandboxUnlockID Parent;
        public readonly int Data;
        public readonly KillScore KillScore;

        public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data, KillScore killScore)
        {
            Type = type;
            Parent = parent;
            Data = data;
            KillScore = killScore;
        }
    }
}

namespace Fisobs.Properties
{
    /// <summary>Answers the game's questions about an object; each method leaves the game's value unless overridden.</summary>
    public abstract class ItemProperties
    {
        public virtual void Throwable(Player player, ref bool throwable) { }
        public virtual void ScavCollectScore(Scavenger scavenger, ref int score) { }
        public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score) { }
        public virtual void ScavWeaponUseScore(Scavenger scav, ref int score) { }
        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
        public virtual void Nourishment(Player player, ref int quarterPips) { }
    }
}

namespace Fisobs.Items
{
    public abstract class Fisob : Core.IContent
    {
        public readonly AbstractPhysicalObject.AbstractObjectType Type;

        protected Fisob(AbstractPhysicalObject.AbstractObjectType type)
        {
            Type = type;
        }

        public abstract AbstractPhysicalObject Parse(World world, Core.EntitySaveData saveData, SandboxUnlock? unlock);

        public virtual ItemProperties? Properties(PhysicalObject forObject) => null;
    }
}

namespace Fisobs.Creatures
{
    public enum ShelterDanger
    {
        Safe,
        Hostile
    }

    public readonly struct SandboxPerformanceCost
    {
        public readonly float Linear;
        public readonly float Exponential;

        public SandboxPerformanceCost(float linear, float exponential)
        {
            Linear = linear;
            Exponential = exponential;
        }
    }

    public readonly struct PreBakedPathing
    {
        public readonly CreatureTemplate.Type Ancestor;

        PreBakedPathing(CreatureTemplate.Type ancestor)
        {
            Ancestor = ancestor;
        }

        public static PreBakedPathing Ancestral(CreatureTemplate.Type ancestor) => new(ancestor);
    }

    public struct TileResist
    {
        public PathCost Air, OffScreen, Floor, Wall, Ceiling, Corridor;
    }

    public struct ConnectionResist
    {
        public PathCost Standard, OpenDiagonal, ShortCut, NPCTransportation, OffScreenMovement, BetweenRooms;
    }

    public struct AttackResist
    {
        public float Base, Explosion, Blunt;
    }

    public abstract class Critob : Core.IContent
    {
        public readonly CreatureTemplate.Type Type;
        public float LoadedPerformanceCost;
        public SandboxPerformanceCost SandboxPerformanceCost;
        public ShelterDanger ShelterDanger;
        public string CreatureName;

        protected Critob(CreatureTemplate.Type type)
        {
            Type = type;
            CreatureName = type.value;
        }

        public abstract CreatureTemplate CreateTemplate();
        public abstract void EstablishRelationships();
        public abstract ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit);
        public abstract Creature CreateRealizedCreature(AbstractCreature acrit);
        public virtual void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed) { }
        public virtual void TileIsAllowed(AImap map, RWCustom.IntVector2 tilePos, ref bool? allowed) { }
        public virtual IEnumerable<string> WorldFileAliases() => Enumerable.Empty<string>();
        public virtual IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction() => Enumerable.Empty<DevInterface.RoomAttractivenessPanel.Category>();
        public virtual string DevtoolsMapName(AbstractCreature acrit) => Type.value;
        public virtual Color DevtoolsMapColor(AbstractCreature acrit) => Color.white;
        public virtual ItemProperties? Properties(Creature crit) => null;
    }

    /// <summary>The values a new creature template is made from.</summary>
    public sealed class CreatureFormula
    {
        readonly Critob critob;
        public CreatureTemplate.Relationship DefaultRelationship = new(CreatureTemplate.Relationship.Type.Ignores, 0f);
        public bool HasAI;
        public float InstantDeathDamage = float.PositiveInfinity;
        public PreBakedPathing Pathing;
        public TileResist TileResistances;
        public ConnectionResist ConnectionResistances;
        public AttackResist DamageResistances;
        public AttackResist StunResistances;

        public CreatureFormula(Critob critob)
        {
            this.critob = critob;
        }

        public CreatureTemplate IntoTemplate()
        {
            var t = new CreatureTemplate(critob.Type, critob.CreatureName, DefaultRelationship)
            {
                AI = HasAI,
                instantDeathDamageLimit = InstantDeathDamage,
                preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(Pathing.Ancestor).type,
                baseDamageResistance = DamageResistances.Base,
                baseStunResistance = StunResistances.Base
            };
            var tiles = TileResistances;
            var connections = ConnectionResistances;
            t.pathingPreferencesTiles = new()
            {
                ["Air"] = tiles.Air, ["OffScreen"] = tiles.OffScreen, ["Floor"] = tiles.Floor,
                ["Wall"] = tiles.Wall, ["Ceiling"] = tiles.Ceiling, ["Corridor"] = tiles.Corridor
            };
            t.pathingPreferencesConnections = new()
            {
                [MovementConnection.MovementType.Standard] = connections.Standard,
                [MovementConnection.MovementType.OpenDiagonal] = connections.OpenDiagonal,
                [MovementConnection.MovementType.ShortCut] = connections.ShortCut,
                [MovementConnection.MovementType.NPCTransportation] = connections.NPCTransportation,
                [MovementConnection.MovementType.OffScreenMovement] = connections.OffScreenMovement,
                [MovementConnection.MovementType.BetweenRooms] = connections.BetweenRooms
            };
            t.damageResistances[Creature.DamageType.Explosion] = DamageResistances.Explosion;
            t.damageResistances[Creature.DamageType.Blunt] = DamageResistances.Blunt;
            t.stunResistances[Creature.DamageType.Explosion] = StunResistances.Explosion;
            t.stunResistances[Creature.DamageType.Blunt] = StunResistances.Blunt;
            return t;
        }
    }

    /// <summary>Sets relationships between this critob's type and others; a later call for a pair replaces an earlier one.</summary>
    public sealed class Relationships
    {
        readonly CreatureTemplate.Type self;

        public Relationships(CreatureTemplate.Type self)
        {
            this.self = self;
        }

        public void Eats(CreatureTemplate.Type other, float intensity) => Set(self, other, CreatureTemplate.Relationship.Type.Eats, intensity);
        public void Fears(CreatureTemplate.Type other, float intensity) => Set(self, other, CreatureTemplate.Relationship.Type.Afraid, intensity);
        public void Ignores(CreatureTemplate.Type other) => Set(self, other, CreatureTemplate.Relationship.Type.Ignores, 0f);
        public void Intimidates(CreatureTemplate.Type other, float intensity) => Set(self, other, CreatureTemplate.Relationship.Type.Attacks, intensity);
        public void EatenBy(CreatureTemplate.Type other, float intensity) => Set(other, self, CreatureTemplate.Relationship.Type.Eats, intensity);
        public void FearedBy(CreatureTemplate.Type other, float intensity) => Set(other, self, CreatureTemplate.Relationship.Type.Afraid, intensity);
        public void IgnoredBy(CreatureTemplate.Type other) => Set(other, self, CreatureTemplate.Relationship.Type.Ignores, 0f);
        public void MakesUncomfortable(CreatureTemplate.Type other, float intensity) => Set(other, self, CreatureTemplate.Relationship.Type.Uncomfortable, intensity);

        static void Set(CreatureTemplate.Type from, CreatureTemplate.Type to, CreatureTemplate.Relationship.Type type, float intensity)
        {
            var template = StaticWorld.GetCreatureTemplate(from);
            if (template != null)
                template.relationships[to] = new CreatureTemplate.Relationship(type, intensity);
        }
    }
}
