// Stand-in for the game Rain World: creature AI and its modules, each doing the plainest version of its
// job: seeing, sorting creatures into prey and threats, rain, dens, getting unstuck, and one-tile paths.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public abstract class AIModule
{
    public ArtificialIntelligence AI;

    protected AIModule(ArtificialIntelligence AI)
    {
        this.AI = AI;
    }

    public virtual void Update()
    {
    }

    public virtual float Utility() => 0f;

    protected Room Room => AI.creature.realizedCreature?.room;

    // A creature can stand on an open tile with a solid tile under it.
    protected static bool Standable(Room room, IntVector2 tile) => !room.GetTile(tile).Solid && room.GetTile(tile + new IntVector2(0, -1)).Solid;

    protected static float TileDistance(WorldCoordinate a, WorldCoordinate b) => Vector2.Distance(a.Tile.ToVector2(), b.Tile.ToVector2());
}

public class ArtificialIntelligence
{
    public AbstractCreature creature;
    public List<AIModule> modules = new();
    public PathFinder pathFinder;
    public Tracker tracker;
    public ThreatTracker threatTracker;
    public RainTracker rainTracker;
    public DenFinder denFinder;
    public StuckTracker stuckTracker;
    public RelationshipTracker relationshipTracker;
    public PreyTracker preyTracker;
    public NoiseTracker noiseTracker;
    public UtilityComparer utilityComparer;
    public bool stranded;

    public ArtificialIntelligence(AbstractCreature creature, World world)
    {
        this.creature = creature;
        creature.abstractAI.RealAI = this;
    }

    public void AddModule(AIModule module)
    {
        modules.Add(module);
        switch (module)
        {
            case PathFinder m: pathFinder = m; break;
            case Tracker m: tracker = m; break;
            case ThreatTracker m: threatTracker = m; break;
            case RainTracker m: rainTracker = m; break;
            case DenFinder m: denFinder = m; break;
            case StuckTracker m: stuckTracker = m; break;
            case RelationshipTracker m: relationshipTracker = m; break;
            case PreyTracker m: preyTracker = m; break;
            case NoiseTracker m: noiseTracker = m; break;
            case UtilityComparer m: utilityComparer = m; break;
        }
    }

    public virtual void Update()
    {
        foreach (var module in modules)
            module.Update();
    }

    public virtual void NewRoom(Room room)
    {
    }

    /// <summary>
    /// Sight here is only a distance check against the template's visualRadius: targetSpeed is
    /// ignored and no wall blocks the view, whereas the game also checks that nothing in the room
    /// stands between the creature and the point.
    /// </summary>
    public virtual float VisualScore(Vector2 lookAtPoint, float targetSpeed) =>
        Custom.DistLess(creature.realizedCreature.VisionPoint, lookAtPoint, creature.creatureTemplate.visualRadius) ? 1f : 0f;

    public virtual Tracker.CreatureRepresentation CreateTrackerRepresentationForCreature(AbstractCreature otherCreature) =>
        new Tracker.SimpleCreatureRepresentation(tracker, otherCreature, 0f, false);

    public virtual PathCost TravelPreference(MovementConnection coord, PathCost cost) => cost;

    public CreatureTemplate.Relationship StaticRelationship(AbstractCreature otherCreature) =>
        creature.creatureTemplate.CreatureRelationship(otherCreature.creatureTemplate);
}

public class PathFinder : AIModule
{
    public int stepsPerFrame;
    public bool walkPastPointOfNoReturn;

    public PathFinder(ArtificialIntelligence AI) : base(AI)
    {
    }

    public WorldCoordinate GetDestination => AI.creature.abstractAI.destination;

    public bool CoordinateReachable(WorldCoordinate coord) => Room != null && coord.room == Room.abstractRoom.index && !Room.GetTile(coord).Solid;
    public bool CoordinateReachableAndGetbackable(WorldCoordinate coord) => CoordinateReachable(coord);
    public bool CoordinatePossibleToGetBackFrom(WorldCoordinate coord) => CoordinateReachable(coord);
}

public class StandardPather : PathFinder
{
    public StandardPather(ArtificialIntelligence AI, World world, AbstractCreature creature) : base(AI)
    {
    }

    /// <summary>
    /// The next step toward the destination: a shortcut when standing on an entrance whose other end is
    /// nearer the destination, else one open tile along x or y, whichever the AI prefers; none when there.
    /// </summary>
    public MovementConnection FollowPath(WorldCoordinate originPos, bool actuallyFollowingThisPath)
    {
        var room = Room;
        var dest = GetDestination;
        // No step is returned when the destination lies in another room, and otherwise only one
        // adjacent open tile is offered; the game's pathfinder plans whole routes around walls and
        // across rooms, so here a creature whose x and y steps are both solid is given no move.
        if (room == null || dest.room != originPos.room || dest.Tile == originPos.Tile)
            return default;
        if (room.GetTile(originPos).Terrain == Room.Tile.TerrainType.ShortcutEntrance)
        {
            foreach (var exit in room.ShortcutEntrances())
                if (exit != originPos.Tile && TileDistance(room.GetWorldCoordinate(exit), dest) < TileDistance(originPos, dest))
                    return new MovementConnection(MovementConnection.MovementType.ShortCut, originPos, room.GetWorldCoordinate(exit), 1);
        }
        var steps = new[] { new IntVector2(System.Math.Sign(dest.x - originPos.x), 0), new IntVector2(0, System.Math.Sign(dest.y - originPos.y)) }
            .Where(step => step != default && !room.GetTile(originPos.Tile + step).Solid)
            .Select(step => new MovementConnection(MovementConnection.MovementType.Standard, originPos, room.GetWorldCoordinate(originPos.Tile + step), 1));
        return steps.OrderBy(c => AI.TravelPreference(c, new PathCost(1f, PathCost.Legality.Allowed)).resistance).FirstOrDefault();
    }
}

public class Tracker : AIModule
{
    public abstract class CreatureRepresentation
    {
        public Tracker parent;
        public AbstractCreature representedCreature;
        public bool VisualContact;

        protected CreatureRepresentation(Tracker parent, AbstractCreature representedCreature)
        {
            this.parent = parent;
            this.representedCreature = representedCreature;
        }

        public WorldCoordinate BestGuessForPosition() => representedCreature.pos;
    }

    public class SimpleCreatureRepresentation : CreatureRepresentation
    {
        public SimpleCreatureRepresentation(Tracker parent, AbstractCreature representedCreature, float priority, bool forgetWhenNotVisible) : base(parent, representedCreature)
        {
        }
    }

    public class ElaborateCreatureRepresentation : CreatureRepresentation
    {
        public ElaborateCreatureRepresentation(Tracker parent, AbstractCreature representedCreature, float priority, int ghosts) : base(parent, representedCreature)
        {
        }
    }

    public List<CreatureRepresentation> creatures = new();

    /// <summary>
    /// Every limit passed here is ignored: the list keeps each creature once seen until it is
    /// deleted, whereas the game caps how many it tracks and forgets creatures after they stay out
    /// of sight.
    /// </summary>
    public Tracker(ArtificialIntelligence AI, int maxTrackedCreatures, int maxSeenCreatures, int framesToRememberCreatures, float ghostSpeed, int ghostsPerRep, int maxGhosts, int ghostsToSpawn) : base(AI)
    {
    }

    /// <summary>Sees every other creature in the room that the AI's visual score allows; forgets the deleted.</summary>
    public override void Update()
    {
        creatures.RemoveAll(c => c.representedCreature.slatedForDeletion);
        foreach (var rep in creatures)
            rep.VisualContact = false;
        var room = Room;
        if (room == null)
            return;
        foreach (var other in room.updateList.OfType<Creature>())
            if (other.abstractCreature != AI.creature && !other.slatedForDeletion && AI.VisualScore(other.mainBodyChunk.pos, 0f) > 0f)
                SeeCreature(other.abstractCreature);
    }

    public void SeeCreature(AbstractCreature creature)
    {
        var rep = creatures.FirstOrDefault(c => c.representedCreature == creature);
        if (rep == null)
            creatures.Add(rep = AI.CreateTrackerRepresentationForCreature(creature));
        rep.VisualContact = true;
    }
}

public class RelationshipTracker : AIModule
{
    public class TrackedCreatureState
    {
        public bool alive = true;
    }

    public class DynamicRelationship
    {
        public Tracker.CreatureRepresentation trackerRep;
        public TrackedCreatureState state;
        public CreatureTemplate.Relationship currentRelationship;
    }

    public Tracker tracker;
    public List<DynamicRelationship> relationships = new();

    public RelationshipTracker(ArtificialIntelligence AI, Tracker tracker) : base(AI)
    {
        this.tracker = tracker;
    }

    /// <summary>Asks the AI for each tracked creature's relationship and hands the creature to the module the AI names.</summary>
    public override void Update()
    {
        var user = (Creature.IUseARelationshipTracker)AI;
        relationships.RemoveAll(r => !tracker.creatures.Contains(r.trackerRep));
        AI.preyTracker?.prey.Clear();
        AI.threatTracker?.threats.Clear();
        foreach (var rep in tracker.creatures)
        {
            var rel = relationships.FirstOrDefault(r => r.trackerRep == rep);
            if (rel == null)
            {
                relationships.Add(rel = new DynamicRelationship { trackerRep = rep });
                rel.state = user.CreateTrackedCreatureState(rel);
            }
            rel.currentRelationship = user.UpdateDynamicRelationship(rel);
            var module = user.ModuleToTrackRelationship(rel.currentRelationship);
            if (module is PreyTracker prey)
                prey.prey.Add((rep, rel.currentRelationship.intensity));
            else if (module is ThreatTracker threat)
                threat.threats.Add((rep, rel.currentRelationship.intensity));
        }
    }
}

public class PreyTracker : AIModule
{
    public List<(Tracker.CreatureRepresentation rep, float intensity)> prey = new();
    readonly float sureToGetPreyDistance, sureToLosePreyDistance;

    /// <summary>
    /// maxRememberedCreatures, persistanceBias and frustrationSpeed are ignored; only the two
    /// distances shape the score.
    /// </summary>
    public PreyTracker(ArtificialIntelligence AI, int maxRememberedCreatures, float persistanceBias, float sureToGetPreyDistance, float sureToLosePreyDistance, float frustrationSpeed) : base(AI)
    {
        this.sureToGetPreyDistance = sureToGetPreyDistance;
        this.sureToLosePreyDistance = sureToLosePreyDistance;
    }

    // Intensity, scaled down from full within sureToGetPreyDistance tiles to none at sureToLosePreyDistance.
    float Score((Tracker.CreatureRepresentation rep, float intensity) p) =>
        p.intensity * Mathf.InverseLerp(sureToLosePreyDistance, sureToGetPreyDistance, TileDistance(p.rep.BestGuessForPosition(), AI.creature.pos));

    public Tracker.CreatureRepresentation MostAttractivePrey => prey.Count == 0 ? null : prey.MaxBy(Score).rep;

    public override float Utility() => prey.Count == 0 ? 0f : prey.Max(Score);
}

public class ThreatTracker : AIModule
{
    public List<(Tracker.CreatureRepresentation rep, float intensity)> threats = new();

    public ThreatTracker(ArtificialIntelligence AI, int maxThreats) : base(AI)
    {
    }

    // Intensity, from full on the threat's tile to none 20 tiles away.
    static float Threat((Tracker.CreatureRepresentation rep, float intensity) t, WorldCoordinate coord) =>
        t.rep.BestGuessForPosition().room != coord.room ? 0f : t.intensity * Mathf.InverseLerp(20f, 0f, TileDistance(t.rep.BestGuessForPosition(), coord));

    public Tracker.CreatureRepresentation mostThreateningCreature =>
        threats.Count == 0 ? null : threats.MaxBy(t => Threat(t, AI.creature.pos)).rep;

    public override float Utility() => threats.Count == 0 ? 0f : threats.Max(t => Threat(t, AI.creature.pos));

    /// <summary>
    /// accountThreatCreatureAccessibility is ignored; the sum covers every threat in the same room
    /// as coord.
    /// </summary>
    public float ThreatOfTile(WorldCoordinate coord, bool accountThreatCreatureAccessibility) => threats.Sum(t => Threat(t, coord));

    /// <summary>The tile to stand on in this room that lies farthest from the most threatening creature.</summary>
    public WorldCoordinate FleeTo(WorldCoordinate pos, int reconsiderations, int minDistance, bool considerLeavingRoom)
    {
        // reconsiderations, minDistance and considerLeavingRoom are ignored, so the creature is
        // never sent out of the room to escape.
        var room = Room;
        var threat = mostThreateningCreature;
        if (room == null || threat == null)
            return pos;
        var from = threat.BestGuessForPosition();
        var standable = from x in Enumerable.Range(0, room.TileWidth)
                        from y in Enumerable.Range(0, room.TileHeight)
                        where Standable(room, new IntVector2(x, y))
                        select room.GetWorldCoordinate(new IntVector2(x, y));
        return standable.DefaultIfEmpty(pos).MaxBy(c => TileDistance(c, from));
    }

    public int FindMostAttractiveExit()
    {
        var nodes = Room?.abstractRoom.nodes ?? new AbstractRoomNode[0];
        // Takes the first exit node in the room's list, or -1 when there is none, with no weighing
        // of threats near each exit.
        return System.Array.FindIndex(nodes, n => n.type == AbstractRoomNode.Type.Exit);
    }
}

public class RainTracker : AIModule
{
    public RainTracker(ArtificialIntelligence AI) : base(AI)
    {
    }

    // Rises from 0 with 1000 frames left before the rain to 1 when it comes.
    public override float Utility() => Mathf.InverseLerp(1000f, 0f, AI.creature.world.rainCycle.TimeUntilRain);
}

public class DenFinder : AIModule
{
    public DenFinder(ArtificialIntelligence AI, AbstractCreature creature) : base(AI)
    {
    }

    public WorldCoordinate? GetDenPosition() => AI.creature.spawnDen;
}

public class StuckTracker : AIModule
{
    public class GetUnstuckPosCalculator
    {
        public StuckTracker parent;
        public WorldCoordinate unstuckGoalPosition;

        public GetUnstuckPosCalculator(StuckTracker parent)
        {
            this.parent = parent;
        }

        /// <summary>Offers the nearest open tile with ground under it, other than the one the creature is on.</summary>
        public void Update()
        {
            var room = parent.Room;
            var here = parent.AI.creature.pos;
            var free = from dx in Enumerable.Range(-5, 11)
                       from dy in Enumerable.Range(-5, 11)
                       let tile = here.Tile + new IntVector2(dx, dy)
                       where (dx != 0 || dy != 0) && room.IsPositionInsideBoundries(tile) && Standable(room, tile)
                       select room.GetWorldCoordinate(tile);
            unstuckGoalPosition = free.DefaultIfEmpty(here).MinBy(c => TileDistance(c, here));
        }
    }

    public bool satisfiedWithThisPosition;
    public GetUnstuckPosCalculator getUnstuckPosCalculator;
    int framesOnTile;
    IntVector2 lastTile;

    /// <summary>
    /// Both sub-module flags are ignored; only the frame count on one tile and the calculator added
    /// later are used.
    /// </summary>
    public StuckTracker(ArtificialIntelligence AI, bool stuckCloseToShortcutModule, bool pastPositionsModule) : base(AI)
    {
    }

    public void AddSubModule(GetUnstuckPosCalculator module) => getUnstuckPosCalculator = module;

    public override void Update()
    {
        var tile = AI.creature.pos.Tile;
        framesOnTile = tile == lastTile && !satisfiedWithThisPosition ? framesOnTile + 1 : 0;
        lastTile = tile;
        if (Room != null && Utility() > 0f)
            getUnstuckPosCalculator?.Update();
    }

    // Rises from 0 after 40 frames on one tile to 1 after 120.
    public override float Utility() => Mathf.InverseLerp(40f, 120f, framesOnTile);
}

public class NoiseTracker : AIModule
{
    public class TheorizedSource
    {
        public Vector2 pos;
    }

    public List<TheorizedSource> sources = new();

    public NoiseTracker(ArtificialIntelligence AI, Tracker tracker) : base(AI)
    {
    }
}

public class UtilityComparer : AIModule
{
    public class UtilityTracker
    {
        public AIModule module;
        public float weight;
    }

    public List<UtilityTracker> trackers = new();

    public UtilityComparer(ArtificialIntelligence AI) : base(AI)
    {
    }

    /// <summary>
    /// smoother and exponent are ignored, so a module's score is its raw utility times weight, with
    /// no smoothing from frame to frame as in the game.
    /// </summary>
    public void AddComparedModule(AIModule module, object smoother, float weight, float exponent) =>
        trackers.Add(new UtilityTracker { module = module, weight = weight });

    public UtilityTracker GetUtilityTracker(AIModule module) => trackers.FirstOrDefault(t => t.module == module);

    public float HighestUtility() => trackers.Count == 0 ? 0f : trackers.Max(t => t.module.Utility() * t.weight);

    /// <summary>
    /// Gives null when no compared module has a utility above zero.
    /// </summary>
    public AIModule HighestUtilityModule() => trackers.Where(t => t.module.Utility() > 0f).MaxBy(t => t.module.Utility() * t.weight)?.module;
}
