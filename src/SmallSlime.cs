/*
 * Defines a small slime that a player can eat, and the AI that steers slimes. Each bite on
 * SmallSlime kills it if it is still alive and pulls it toward the eater. The third bite lets the
 * player eat it, and a slime whose creatureType is "Poison Slime" then stuns the eater. SlimeAI
 * registers its tracker modules in the constructor. Each Update picks a behavior from whichever
 * module has the highest utility and then sets a destination or hops. Idle spots come from
 * getNewIdlePos, which samples random tiles scored by IdlePosScore, and a falling roomInterest
 * eventually sends the slime out through MakeCreatureLeaveRoom.
 */
using RWCustom;
using System;
using UnityEngine;

namespace Slimes;

public class SmallSlime : Slime, Player.IPlayerEdible
{
    /// <summary>
    /// Counts down once per bite, so three bites go 3, 2, 1, 0, and the eating logic runs only when
    /// this reaches 0.
    /// </summary>
    private int bites = 3;
    public SmallSlime(AbstractCreature acrit) : base(acrit) { }

    public int BitesLeft => bites;
    public int FoodPoints => 1;

    bool Player.IPlayerEdible.Edible => true;
    bool Player.IPlayerEdible.AutomaticPickUp => false;
    void Player.IPlayerEdible.ThrowByPlayer() { }

    void Player.IPlayerEdible.BitByPlayer(Creature.Grasp grasp, bool eu)
    {
        bites--;
        biteTimes++;
        if (!dead)
            Die();
        // Bites that leave some left play the bite sound, and the bite that reaches 0 plays the
        // eat sound.
        room.PlaySound(bites == 0 ? SoundID.Slugcat_Eat_Water_Nut : SoundID.Slugcat_Bite_Water_Nut, firstChunk.pos);
        firstChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
        if (bites == 0 && grasp.grabber is Player s)
        {
            s.ObjectEaten(this);
            grasp.Release();
            if (creatureType == "Poison Slime")
            {
                // Integer Random.Range excludes the maximum, so time is 30 to 44. A slugpup dies
                // only on 41 to 44 and has its time doubled. For example, with time 42 a slugpup
                // dies, time becomes 84, the stun lasts 336 and the spasm lasts 252.
                int time = UnityEngine.Random.Range(30, 45);
                bool dangerous = false;
                if (s.isSlugpup)
                {
                    if (time > 40)
                    {
                        dangerous = true;
                        s.Die();
                    }
                    time *= 2;
                }
                s.Stun(time * 4);
                room.AddObject(new CreatureSpasmer(s, dangerous, time * 3));
            }
            this.Destroy();
        }
    }
}

public class SlimeAI : ArtificialIntelligence, Creature.IUseARelationshipTracker
{
    public class Behavior : ExtEnum<SlimeAI.Behavior>
    {
        public Behavior(string value, bool register = false) : base(value, register) { }

        public static SlimeAI.Behavior Idle = new SlimeAI.Behavior("Idle", true);

        public static SlimeAI.Behavior GetUnstuck = new SlimeAI.Behavior("GetUnstuck", true);

        public static SlimeAI.Behavior EscapeRain = new SlimeAI.Behavior("EscapeRain", true);

        public static SlimeAI.Behavior Fear = new SlimeAI.Behavior("Fear", true);

        public static SlimeAI.Behavior Hunt = new SlimeAI.Behavior("Hunt", true);
    }

    public Tracker.CreatureRepresentation focusCreature;

    public Slime slime;

    public SlimeAI.Behavior behavior;

    public WorldCoordinate CurrentIdlePos;

    public int idleBoredomCountdown;

    public float fearCounter;

    public int roomInterest;

    public bool aimAtPrey;

    public int tiredOfHuntingCounter;

    public AbstractCreature tiredOfHuntingCreature;

    private int behaviorCounter;

    private WorldCoordinate tempIdlePos;

    public BodyChunk aimForChunk;
    public SlimeAI(AbstractCreature abstractCreature, Slime slime): base(abstractCreature, abstractCreature.world)
	{
		this.slime = slime;
		slime.AI = this;
		// The Tracker is added before RelationshipTracker and NoiseTracker because both take it in
		// their constructors. The stuck submodule is attached only after StuckTracker exists.
		AddModule(new StandardPather(this, abstractCreature.world, abstractCreature));
		pathFinder.stepsPerFrame = 20;
		AddModule(new Tracker(this, 10, 10, 250, 0.5f, 5, 5, 20));
		AddModule(new ThreatTracker(this, 3));
		AddModule(new RainTracker(this));
		AddModule(new DenFinder(this, abstractCreature));
		AddModule(new StuckTracker(this, true, true));
		AddModule(new RelationshipTracker(this, tracker));
		AddModule(new PreyTracker(this, 5, 1f, 5f, 150f, 0.05f));
		AddModule(new NoiseTracker(this, tracker));
		stuckTracker.AddSubModule(new StuckTracker.GetUnstuckPosCalculator(stuckTracker));
		AddModule(new UtilityComparer(this));
		utilityComparer.AddComparedModule(threatTracker, null, 1f, 1.1f);
		// Prey utility gets weight 0.7 against 1 for the other modules, so hunting wins only when
		// prey utility clearly beats fear, rain and being stuck. Update overwrites the threat
		// weight every frame.
		utilityComparer.AddComparedModule(preyTracker, null, 0.7f, 1.1f);
		utilityComparer.AddComparedModule(rainTracker, null, 1f, 1.1f);
		utilityComparer.AddComparedModule(stuckTracker, null, 1f, 1.1f);
		// Gives 2 to 6, while NewRoom later draws 3 to 6. getNewIdlePos chooses roomInterest + 1
		// idle spots before it makes the slime leave.
		roomInterest = UnityEngine.Random.Range(2, 7);
	}
	
	public override void Update()
	{
		base.Update();
        // A player who licked the slime is forced into the tracker even without sight.
        if (slime.LickedByPlayer != null)
            tracker.SeeCreature(slime.LickedByPlayer.abstractCreature);
        // Boredom counts down only while the destination is in the current room and the slime
        // isn't hunting.
        if (creature.abstractAI.destination.room == slime.room.abstractRoom.index && behavior != Behavior.Hunt)
			idleBoredomCountdown--;
		if (idleBoredomCountdown <= 0)
			getNewIdlePos(20);
		// The pather may walk into places it can't return from when stranded, when there is no
		// den, when the den can't be reached back, or when threat utility exceeds 0.95.
		pathFinder.walkPastPointOfNoReturn = stranded || !denFinder.GetDenPosition().HasValue || !pathFinder.CoordinatePossibleToGetBackFrom(denFinder.GetDenPosition().Value) || threatTracker.Utility() > 0.95f;
		// Maps the threat of the current tile from 0.1..2 onto a weight of 0.1..1 with exponent
		// 0.5, so threat 0.1 gives weight 0.1 and threat 2 or more gives weight 1.
		utilityComparer.GetUtilityTracker(threatTracker).weight = Custom.LerpMap(threatTracker.ThreatOfTile(creature.pos, true), 0.1f, 2f, 0.1f, 1f, 0.5f);
		// When no module reaches 0.02 utility, and a hunting slime has no prey left, the slime goes
		// Idle; coming back to Idle from another mode resets idleBoredomCountdown to 120.
		if (utilityComparer.HighestUtility() < 0.02f && (behavior != Behavior.Hunt || preyTracker.MostAttractivePrey == null))
		{
            if (behavior != Behavior.Idle)
            {
                idleBoredomCountdown = 120;
            }
            behavior = Behavior.Idle;
        }
        else
		{
			AIModule highestUtilityModule = utilityComparer.HighestUtilityModule();
			// Priority when a module wins: StuckTracker, then RainTracker, then ThreatTracker,
			// then PreyTracker; any other module leaves behavior as it was.
			behavior = highestUtilityModule is StuckTracker ? Behavior.GetUnstuck : highestUtilityModule is RainTracker ? Behavior.EscapeRain : highestUtilityModule is ThreatTracker ? Behavior.Fear : highestUtilityModule is PreyTracker ? Behavior.Hunt : behavior;
		}
		if (behavior == Behavior.Idle)
		{
			// A destination in another room, such as one set by migration, is adopted as the idle
			// target so that idling doesn't pull the slime back.
			if (CurrentIdlePos != slime.abstractCreature.abstractAI.destination && slime.abstractCreature.abstractAI.destination.room != slime.room.abstractRoom.index)
				CurrentIdlePos = slime.abstractCreature.abstractAI.destination;
			if (CurrentIdlePos != slime.abstractCreature.abstractAI.destination)
                creature.abstractAI.SetDestination(CurrentIdlePos);
        }
		else if (behavior == Behavior.Fear)
		{
			// Fear rises by 0.005 per frame and reaches its cap of 1 after 200 frames of fear or
			// rain escape.
			fearCounter += 0.005f;
            if (fearCounter > 1f)
				fearCounter = 1f;
			idleBoredomCountdown = 40;
			focusCreature = null;
			if (slime.OnGround)
				creature.abstractAI.SetDestination(threatTracker.FleeTo(creature.pos, 10, 90, true));
            // Within 80 units of a threat in the same room, each frame has a 60% chance of a hop.
            if (threatTracker.mostThreateningCreature != null && threatTracker.mostThreateningCreature.BestGuessForPosition().room == slime.room.abstractRoom.index && Vector2.Distance(slime.mainBodyChunk.pos, slime.room.MiddleOfTile(threatTracker.mostThreateningCreature.BestGuessForPosition().Tile)) < 80f && UnityEngine.Random.value < 0.6f)
			{
				// The hop follows the current velocity direction, scaled to 10 sideways and 25
				// vertically.
				Vector2 hopDir = Custom.DirVec(default(Vector2), slime.mainBodyChunk.vel);
				hopDir.x *= 10f;
				hopDir.y *= 25f;
				slime.Hop(slime.mainBodyChunk.pos, slime.mainBodyChunk.pos + hopDir, false, false, false);
			}
        }
		else if (behavior == Behavior.EscapeRain)
		{
			fearCounter += 0.005f;
            if (fearCounter > 1f)
				fearCounter = 1f;
			focusCreature = null;
			idleBoredomCountdown = 40;
			if (denFinder.GetDenPosition().HasValue)
				creature.abstractAI.SetDestination(denFinder.GetDenPosition().Value);
        }
		else if (behavior == Behavior.GetUnstuck)
		{
			idleBoredomCountdown = 40;
			creature.abstractAI.SetDestination(stuckTracker.getUnstuckPosCalculator.unstuckGoalPosition);
            // The hop target is the unstuck goal tile scaled by 20, shifted by up to 10 sideways
            // and raised by 60.
            slime.Hop(slime.firstChunk.pos, stuckTracker.getUnstuckPosCalculator.unstuckGoalPosition.Tile.ToVector2() * 20f + new Vector2(UnityEngine.Random.Range(-10f, 10f), 60f), 24f);
		}
		else
		{
            // Any behavior that isn't Hunt ends the update here.
            if (behavior != Behavior.Hunt)
                return;
            if (preyTracker.MostAttractivePrey != null)
            {
                creature.abstractAI.SetDestination(preyTracker.MostAttractivePrey.BestGuessForPosition());
                if (slime.canSpit && preyTracker.MostAttractivePrey.representedCreature.realizedCreature != null)
                {
                    // Picks a random body chunk of the prey to aim at; this reads the realized
                    // creature, so the aim is kept while the prey is not realized.
                    int id = UnityEngine.Random.Range(0, preyTracker.MostAttractivePrey.representedCreature.realizedCreature.bodyChunks.Length);
                    aimForChunk = preyTracker.MostAttractivePrey.representedCreature.realizedCreature.bodyChunks[id];
                }
            }
        }
    }

	/// <summary>
	/// Eats relationships feed the prey tracker and Afraid relationships feed the threat tracker.
	/// Every other relationship is left untracked.
	/// </summary>
	AIModule Creature.IUseARelationshipTracker.ModuleToTrackRelationship(CreatureTemplate.Relationship relationship)
	{
		if (relationship.type == CreatureTemplate.Relationship.Type.Eats)
			return preyTracker;
		return relationship.type == CreatureTemplate.Relationship.Type.Afraid ? threatTracker : null;
	}

	RelationshipTracker.TrackedCreatureState Creature.IUseARelationshipTracker.CreateTrackedCreatureState(RelationshipTracker.DynamicRelationship rel)
	{
		return new SlimeTrackedState();
	}

	CreatureTemplate.Relationship Creature.IUseARelationshipTracker.UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation)
	{
		// States of any other type return a default relationship.
		if (!(dRelation.state is SlimeTrackedState))
			return default;
		if (dRelation.trackerRep.VisualContact)
		{
			dRelation.state.alive = dRelation.trackerRep.representedCreature.state.alive;
		}
		return StaticRelationship(dRelation.trackerRep.representedCreature);
	}

	public float IdlePosScore(IntVector2 pos)
	{
		// Scoring starts at 1000. Each noise source adds 200 at 40 units or closer, falling to 0
		// at 400 units, and the total is capped at 1000. For example, one noise 220 units away
		// adds 100, giving 1100 and then 1000 after the cap.
		WorldCoordinate worldCoordinate = new WorldCoordinate(slime.room.abstractRoom.index, pos.x, pos.y, -1);
		float score = 1000f;
		for (int i = 0; i < noiseTracker.sources.Count; i++)
			score += Custom.LerpMap(Mathf.Clamp(Vector2.Distance(slime.room.MiddleOfTile(pos), noiseTracker.sources[i].pos), 40f, 400f), 40f, 400f, 200f, 0f);
        // A tile that can be reached but not returned from loses 20%.
        if (pathFinder.CoordinateReachable(worldCoordinate) && !pathFinder.CoordinateReachableAndGetbackable(worldCoordinate))
			score *= 0.8f;
        if (threatTracker.mostThreateningCreature != null && threatTracker.mostThreateningCreature.BestGuessForPosition().room == worldCoordinate.room)
            score /= Mathf.InverseLerp(400f, 100f, Vector2.Distance(threatTracker.mostThreateningCreature.BestGuessForPosition().Tile.ToVector2(), worldCoordinate.Tile.ToVector2()));
        // Only an open tile with solid ground directly below and no worm grass can score above
        // zero.
        if (!(!slime.room.GetTile(pos).Solid && slime.room.GetTile(new IntVector2(pos.x, pos.y - 1)).Solid) || slime.room.GetTile(pos).wormGrass)
			score = 0f;
		if (score > 1000f)
			score = 1000f;
		return score;
	}

	public override void NewRoom(Room room)
	{
		base.NewRoom(room);
		roomInterest = UnityEngine.Random.Range(3, 7);
		idleBoredomCountdown = 0;
		CurrentIdlePos = slime.abstractCreature.pos;
	}

	public void getNewIdlePos(int chances)
	{
		// The check runs before the decrement, so with roomInterest 0 the call still picks a spot
		// and drops it to -1, and the next call leaves. The countdown isn't reset on leaving, so
		// Update keeps calling this every frame.
		if (roomInterest < 0)
		{
			MakeCreatureLeaveRoom();
			return;
		}
		roomInterest--;
		WorldCoordinate bestPos = CurrentIdlePos;
		// With bestScore at 0, zero-score tiles are never chosen. If all samples score 0, the
		// current idle position stays.
		float bestScore = 0f;
        for (int i = 0; i < chances; i++)
        {
			IntVector2 tile = slime.room.RandomTile();
			float score = IdlePosScore(tile);
			if (score > bestScore)
			{
				bestPos = new WorldCoordinate(slime.room.abstractRoom.index, tile.x, tile.y, -1);
				bestScore = score;
				if (score == 1000f)
					break;
			}
        }
		// Energy 0 gives 1200 to 1700 frames and energy 1 gives 700 to 1200 frames, truncated to
		// int.
		idleBoredomCountdown = (int)(UnityEngine.Random.Range(400f, 900f) + Mathf.Lerp(800f, 300f, slime.abstractCreature.personality.energy));
		CurrentIdlePos = bestPos;
	}

	public override float VisualScore(Vector2 lookAtPoint, float targetSpeed)
	{
		// Visual score is full within 190 units of the vision point and fades to zero at 500.
		return base.VisualScore(lookAtPoint, targetSpeed) * Mathf.InverseLerp(500f, 190f, Vector2.Distance(slime.VisionPoint, lookAtPoint));
	}

	/// <summary>
	/// Calls through Creature.IUseARelationshipTracker reach the explicit implementations above.
	/// This public method and the next one run only when called on SlimeAI directly.
	/// </summary>
	public RelationshipTracker.TrackedCreatureState CreateTrackedCreatureState(RelationshipTracker.DynamicRelationship rel)
	{
		return new RelationshipTracker.TrackedCreatureState();
	}

	public CreatureTemplate.Relationship UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation)
	{
		if (dRelation.trackerRep.VisualContact)
		{
			dRelation.state.alive = dRelation.trackerRep.representedCreature.state.alive;
		}
		CreatureTemplate.Relationship result = StaticRelationship(dRelation.trackerRep.representedCreature);
		if (result.type == CreatureTemplate.Relationship.Type.Afraid)
		{
			// Threats known to be dead lose all intensity.
			if (!dRelation.state.alive)
				result.intensity = 0f;
			else if (dRelation.trackerRep.BestGuessForPosition().room == slime.room.abstractRoom.index && !dRelation.trackerRep.representedCreature.creatureTemplate.canFly)
			{
				float num = Mathf.Lerp(0f, 1.2f, Mathf.InverseLerp(-100f, 500f, slime.room.MiddleOfTile(dRelation.trackerRep.BestGuessForPosition().Tile).y - slime.mainBodyChunk.pos.y));
                float dist = Mathf.InverseLerp(50f, 500f, float.MaxValue);
				num = Mathf.Lerp(num, 1f, dist);
				result.intensity *= num;
			}
		}
		// The flag is reset on every call, so it reflects only the relationship updated last.
		aimAtPrey = false;
		if (dRelation.trackerRep.VisualContact && dRelation.state.alive && preyTracker.MostAttractivePrey != null && dRelation.trackerRep.representedCreature == preyTracker.MostAttractivePrey.representedCreature)
			aimAtPrey = true;
		return result;
	}

	public override Tracker.CreatureRepresentation CreateTrackerRepresentationForCreature(AbstractCreature otherCreature)
	{
		// Small creatures get a simple representation, and other creatures get an elaborate one
		// with priority 1.
		if (otherCreature.creatureTemplate.smallCreature)
		{
			return new Tracker.SimpleCreatureRepresentation(tracker, otherCreature, 0f, false);
		}
		return new Tracker.ElaborateCreatureRepresentation(tracker, otherCreature, 1f, 3);
	}

	public void MakeCreatureLeaveRoom()
	{
		// The migration is skipped once the destination has already left this room, so repeated
		// calls don't re-migrate.
		if (slime.abstractCreature.abstractAI.destination.room == slime.room.abstractRoom.index)
		{
			int exit = slime.AI.threatTracker.FindMostAttractiveExit();
			// The exit index must be valid and point to an Exit node before the connections array
			// is used.
			if (exit > -1 && exit < slime.room.abstractRoom.nodes.Length && slime.room.abstractRoom.nodes[exit].type == AbstractRoomNode.Type.Exit)
			{
				// Looks up which node of the neighbouring room leads back here, so the migration
				// enters through it.
				int entrance = slime.room.world.GetAbstractRoom(slime.room.abstractRoom.connections[exit]).ExitIndex(slime.room.abstractRoom.index);
				if (entrance > -1)
				{
					slime.AI.creature.abstractAI.MigrateTo(new WorldCoordinate(slime.room.abstractRoom.connections[exit], -1, -1, entrance));
				}
			}
		}
	}

	public override PathCost TravelPreference(MovementConnection coord, PathCost cost)
	{
		// Only while afraid does each step gain threat times 100 resistance, which steers paths
		// away from threatening tiles.
		if (behavior != Behavior.Fear)
			return cost;
		return new PathCost(cost.resistance + threatTracker.ThreatOfTile(coord.destinationCoord, true) * 100f, cost.legality);
	}

	/// <summary>
	/// This type marks states created by the explicit CreateTrackedCreatureState, and the explicit
	/// UpdateDynamicRelationship checks for it.
	/// </summary>
	private sealed class SlimeTrackedState : RelationshipTracker.TrackedCreatureState
    {
        public SlimeTrackedState() { }
    }
}
