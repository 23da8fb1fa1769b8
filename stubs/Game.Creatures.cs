// Stand-in for the game Rain World: creatures (health, stun, death, grasps, shortcuts), the slugcat
// (grabbing, eating and throwing by Fisobs' item properties) and the room effects the mod adds.
using System;
using System.Collections.Generic;
using System.Linq;
using Fisobs.Core;
using RWCustom;
using UnityEngine;

public class Creature : PhysicalObject
{
    public class DamageType : ExtEnum<DamageType>
    {
        public DamageType(string value, bool register = false) : base(value, register) { }

        public static readonly DamageType Blunt = new("Blunt", true);
        public static readonly DamageType Bite = new("Bite", true);
        public static readonly DamageType Explosion = new("Explosion", true);
    }

    public interface IUseARelationshipTracker
    {
        AIModule ModuleToTrackRelationship(CreatureTemplate.Relationship relationship);
        RelationshipTracker.TrackedCreatureState CreateTrackedCreatureState(RelationshipTracker.DynamicRelationship rel);
        CreatureTemplate.Relationship UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation);
    }

    public class Grasp
    {
        public class Shareability : ExtEnum<Shareability>
        {
            public Shareability(string value, bool register = false) : base(value, register) { }

            public static readonly Shareability CanOnlyShareWithNonExclusive = new("CanOnlyShareWithNonExclusive", true);
        }

        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed, chunkGrabbed;
        public Shareability shareability;
        public float dominance;
        public bool pacifying;

        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed, int chunkGrabbed, Shareability shareability, float dominance, bool pacifying)
        {
            this.grabber = grabber;
            this.grabbed = grabbed;
            this.graspUsed = graspUsed;
            this.chunkGrabbed = chunkGrabbed;
            this.shareability = shareability;
            this.dominance = dominance;
            this.pacifying = pacifying;
        }

        public BodyChunk grabbedChunk => grabbed.bodyChunks[chunkGrabbed];

        public void Release()
        {
            for (int i = 0; i < grabber.grasps.Length; i++)
                if (grabber.grasps[i] == this)
                    grabber.grasps[i] = null;
            grabbed.grabbedBy.Remove(this);
        }
    }

    public Grasp[] grasps;
    public int stun;
    public bool dead;
    public IntVector2? enteringShortCut;
    public int shortcutDelay;
    public bool inShortcut;
    public WorldCoordinate NPCTransportationDestination;
    public Player LickedByPlayer;

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature)
    {
        grasps = new Grasp[abstractCreature.creatureTemplate.grasps];
        collisionLayer = 1;
        bodyChunks = new[] { new BodyChunk(this, 0, default, 8f, 0.5f) };
    }

    public AbstractCreature abstractCreature => (AbstractCreature)abstractPhysicalObject;
    public CreatureTemplate Template => abstractCreature.creatureTemplate;
    public CreatureState State => abstractCreature.state;
    public BodyChunk mainBodyChunk => bodyChunks[0];
    public bool Consious => !dead && stun <= 0;
    public virtual Vector2 VisionPoint => mainBodyChunk.pos;

    public override void Update(bool eu)
    {
        if (stun > 0)
            stun--;
        if (shortcutDelay > 0)
            shortcutDelay--;
        base.Update(eu);
        if (enteringShortCut is IntVector2 entrance)
        {
            if (room.GetTilePosition(mainBodyChunk.pos) == entrance)
                room.EnterShortcut(this, entrance);
            else
                mainBodyChunk.vel = Custom.DirVec(mainBodyChunk.pos, room.MiddleOfTile(entrance)) * 3f;
        }
    }

    public override void PlaceInRoom(Room placeRoom)
    {
        base.PlaceInRoom(placeRoom);
        abstractCreature.abstractAI.RealAI?.NewRoom(placeRoom);
    }

    public virtual Color ShortCutColor() => Color.white;

    /// <summary>Comes out of a shortcut at this entrance of the room.</summary>
    public virtual void SpitOutOfShortCut(IntVector2 pos, Room newRoom, bool spitOutAllSticks)
    {
        inShortcut = false;
        PlaceAtTile(newRoom, pos);
    }

    public void Stun(int st) => stun = Math.Max(stun, st);

    public virtual void Die()
    {
        dead = true;
        State.alive = false;
    }

    /// <summary>Health falls by the damage over the template's resistance to it, and the creature is stunned.</summary>
    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, object hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (directionAndMomentum.HasValue && hitChunk != null)
            hitChunk.vel += directionAndMomentum.Value / hitChunk.mass;
        float damageResistance = Template.baseDamageResistance * Template.damageResistances.GetValueOrDefault(type, 1f);
        float stunResistance = Template.baseStunResistance * Template.stunResistances.GetValueOrDefault(type, 1f);
        if (State is HealthState health)
        {
            health.health -= damage / damageResistance;
            if (health.health <= 0f && !dead)
                Die();
        }
        Stun((int)((damage * 30f + stunBonus) / stunResistance));
    }

    /// <summary>
    /// This stub grants every grab and returns true, ignoring dominance and overrideEquallyDominant
    /// and storing shareability unread; the game can refuse a grab that loses out to another
    /// creature's grasp on the same object.
    /// </summary>
    public bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying)
    {
        grasps[graspUsed]?.Release();
        var grasp = new Grasp(this, obj, graspUsed, chunkGrabbed, shareability, dominance, pacifying);
        grasps[graspUsed] = grasp;
        obj.grabbedBy.Add(grasp);
        return true;
    }

    public void LoseAllGrasps()
    {
        foreach (var grasp in grasps.ToArray())
            grasp?.Release();
    }
}

public class AirBreatherCreature : Creature
{
    public AirBreatherCreature(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
    }
}

public class Scavenger : Creature
{
    public Scavenger(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
    }
}

public class Player : Creature
{
    public class ObjectGrabability : ExtEnum<ObjectGrabability>
    {
        public ObjectGrabability(string value, bool register = false) : base(value, register) { }

        public static readonly ObjectGrabability CantGrab = new("CantGrab", true);
        public static readonly ObjectGrabability OneHand = new("OneHand", true);
        public static readonly ObjectGrabability TwoHands = new("TwoHands", true);
        public static readonly ObjectGrabability Drag = new("Drag", true);
    }

    public interface IPlayerEdible
    {
        int BitesLeft { get; }
        int FoodPoints { get; }
        bool Edible { get; }
        bool AutomaticPickUp { get; }
        void BitByPlayer(Grasp grasp, bool eu);
        void ThrowByPlayer();
    }

    public SlugcatStats.Name SlugCatClass = SlugcatStats.Name.White;
    public bool isSlugpup;
    public Grasp dangerGrasp;
    public int lowerBodyFramesOffGround;
    public int quarterFoodPoints;
    public int flipDirection = 1;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, default, 9f, 0.7f) };
    }

    /// <summary>How the slugcat can hold an object: Fisobs' item properties decide, else creatures can't be grabbed.</summary>
    public ObjectGrabability Grabability(PhysicalObject obj)
    {
        // Every creature, dead or alive, starts as CantGrab and every other object as OneHand; the
        // game decides by the object's kind, so a slugcat there can carry some creatures, such as
        // dead ones.
        var grabability = obj is Creature ? ObjectGrabability.CantGrab : ObjectGrabability.OneHand;
        Content.PropertiesOf(obj)?.Grabability(this, ref grabability);
        return grabability;
    }

    /// <summary>Grabs with a free hand, or with both hands for a two-handed object; false when it can't.</summary>
    public bool SlugcatGrab(PhysicalObject obj)
    {
        var grabability = Grabability(obj);
        int free = Array.IndexOf(grasps, null);
        if (grabability == ObjectGrabability.CantGrab || free < 0 || grabability == ObjectGrabability.TwoHands && grasps.Any(g => g != null))
            return false;
        Grab(obj, free, 0, Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.5f, false, false);
        if (grabability == ObjectGrabability.TwoHands)
            grasps[1 - free] = grasps[free];
        return true;
    }

    /// <summary>Takes a bite of the first edible object held.</summary>
    public void BiteEdibleObject(bool eu)
    {
        var grasp = grasps.FirstOrDefault(g => g?.grabbed is IPlayerEdible edible && edible.Edible);
        (grasp?.grabbed as IPlayerEdible)?.BitByPlayer(grasp, eu);
    }

    public void ObjectEaten(IPlayerEdible edible)
    {
        int quarterPips = edible.FoodPoints * 4;
        if (edible is PhysicalObject obj)
            Content.PropertiesOf(obj)?.Nourishment(this, ref quarterPips);
        quarterFoodPoints += quarterPips;
    }

    /// <summary>Throws what the hand holds when Fisobs' item properties call it throwable.</summary>
    public void ThrowObject(int grasp, bool eu)
    {
        var obj = grasps[grasp]?.grabbed;
        bool throwable = false;
        if (obj != null)
            Content.PropertiesOf(obj)?.Throwable(this, ref throwable);
        if (!throwable)
            return;
        grasps[grasp].Release();
        obj.firstChunk.vel = new Vector2(flipDirection * 40f, 4f);
        (obj as IPlayerEdible)?.ThrowByPlayer();
    }
}

public class Explosion : UpdatableAndDeletable
{
    public class ExplosionLight : UpdatableAndDeletable
    {
        public Vector2 pos;
        public float rad, alpha;
        public int lifeTime;
        public Color color;

        public ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color color)
        {
            this.pos = pos;
            this.rad = rad;
            this.alpha = alpha;
            this.lifeTime = lifeTime;
            this.color = color;
        }
    }

    public PhysicalObject sourceObject;
    public Vector2 pos;
    public float rad, force, damage, stun;

    /// <summary>
    /// This stub has no Update, so unlike the game nothing within rad is pushed, damaged or
    /// stunned; lifeTime, deafen, the kill tag holder and the arguments after it are not kept.
    /// </summary>
    public Explosion(Room room, PhysicalObject sourceObject, Vector2 pos, int lifeTime, float rad, float force, float damage, float stun, float deafen, Creature killTagHolder, float killTagHolderDmgFactor, float minStun, float backgroundNoise)
    {
        this.sourceObject = sourceObject;
        this.pos = pos;
        this.rad = rad;
        this.force = force;
        this.damage = damage;
        this.stun = stun;
    }
}

public class ExplosionSpikes : UpdatableAndDeletable
{
    public Vector2 pos;
    public Color color;

    public ExplosionSpikes(Room room, Vector2 pos, int spikes, float innerRad, float lifeTime, float width, float length, Color color)
    {
        this.pos = pos;
        this.color = color;
    }
}

public class ShockWave : UpdatableAndDeletable
{
    public Vector2 pos;
    public float size;

    public ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer)
    {
        this.pos = pos;
        this.size = size;
    }
}

public class CreatureSpasmer : UpdatableAndDeletable
{
    public Creature crit;
    public bool allowDead;
    public int duration;

    /// <summary>
    /// Nothing here makes the creature twitch; the arguments are only stored.
    /// </summary>
    public CreatureSpasmer(Creature crit, bool allowDead, int duration)
    {
        this.crit = crit;
        this.allowDead = allowDead;
        this.duration = duration;
    }
}
