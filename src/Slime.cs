/*
 * Runs a hopping slime creature whose stats are fixed in the constructor by its creature template
 * and which moves as a single physics chunk. Each tick, Update counts down the grab and spit
 * timers and cycles the danger grasp on a held player. It then works out the hop interval from
 * fear, behaviour, health and type, and calls CarryObject and Act while the slime is conscious.
 * Act asks SlimeAI for the next path step and turns it into Hop or Jump calls, which share
 * timeSinceHop and maxJumpCounter as a rate limit. Collide starts a grab through ReadyForSwallow,
 * and CarryObject counts swallowCounter down to Swallow. Die either explodes the slime or splits
 * it into gel items.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using RWCustom;
using System.Security.Permissions;
using Fisobs.Core;
using System;


namespace Slimes
{
    /// <summary>
    /// Splits the work so that this class applies forces and handles grasps, while its SlimeAI
    /// chooses behaviour, prey and the path it follows.
    /// </summary>
    public class Slime : AirBreatherCreature
    {
        /// <summary>
        /// Hop reads this to refuse hops in mid-air unless the caller forces them; it probes around
        /// the main chunk's current position through CheckOnGround.
        /// </summary>
        public bool OnGround => CheckOnGround(base.mainBodyChunk.pos);

        /// <summary>
        /// Act sets this when the path runs through narrow space. While it is set, Act shrinks
        /// bodySize to 70% and Hop refuses to hop.
        /// </summary>
        public bool tunnelCrawlingMode;
        /// <summary>
        /// Ticks since the last hop that went through. Hop acts only once this exceeds
        /// maxJumpCounter, and Jump sets it to 10000 so that the wait is skipped.
        /// </summary>
        public int timeSinceHop;
        /// <summary>
        /// Minimum number of ticks between hops, recomputed in Update whenever the slime is in a
        /// room and not entering a shortcut.
        /// </summary>
        public int maxJumpCounter;
        /// <summary>
        /// Update sets this to the number of tiles from the slime's tile up to the first solid
        /// tile, scanning 10 rows, or to bodySize if none is found. Hop caps upward speed at three
        /// times this value.
        /// </summary>
        public float ceilingClearance;
        /// <summary>
        /// Jump acts only when this exceeds 30, which limits jumps to one every 31 ticks.
        /// </summary>
        public int timeSinceJump;
        public float grabCooldown;
        /// <summary>
        /// Heading of the main chunk's velocity, smoothed by moving 30% of the way toward it on
        /// each tick.
        /// </summary>
        public Vector2 bodyDirection;
        public Vector2 lastbodyDirection;
        /// <summary>
        /// Holds the sign of bodyDirection.x as -1 or 1. Unity's Mathf.Sign returns 1 for zero, so
        /// when Update snaps a small x to 0 this becomes 1.
        /// </summary>
        public int hardFacingDir;
        public Vector2 controlledJumpVelocity;
        /// <summary>
        /// Upper limit on the speed Hop can add, ranging from 15 for small types to 50 for Red.
        /// </summary>
        public float maxJumpSpeed;
        /// <summary>
        /// When set, Die calls Explode instead of leaving gel behind; only the Pink and Red types
        /// set it.
        /// </summary>
        public bool canExplode;
        /// <summary>
        /// Base for the random swallowCounter that ReadyForSwallow sets, so a lower value means a
        /// faster swallow.
        /// </summary>
        public int swallowReadyTime;
        /// <summary>
        /// Ticks left before Swallow acts on the carried object. CarryObject lowers it by one per
        /// tick and keeps it at zero or above.
        /// </summary>
        public int swallowCounter;
        /// <summary>
        /// ReadyForSwallow records this object and chunk. Swallow uses them, and Update uses them
        /// to grab a held player again.
        /// </summary>
        public PhysicalObject grabbedObject;
        public int grabbedChunk;
        public bool eatPlayer;
        /// <summary>
        /// Collide grabs only while this is zero. Update counts it down, and sets it back to zero
        /// whenever nothing is held.
        /// </summary>
        public int grabCD;
        /// <summary>
        /// The slime's own grasp, found in the grabbed player's grabbedBy list.
        /// </summary>
        public Creature.Grasp grasp;
        public Player heldPlayer;
        public bool playerEscaped;
        /// <summary>
        /// True while a player is held. It drives the 28-tick grabCounter cycle in Update and is
        /// cleared when heavy stun makes the slime let go.
        /// </summary>
        public bool grabPlayer;
        public int grabCounter;
        /// <summary>
        /// Set when the cycle clears the player's dangerGrasp. On the next tick Update grabs again
        /// and restores dangerGrasp, which clears this flag.
        /// </summary>
        public bool fakeRelease;
        /// <summary>
        /// Mass and bodySize go into the single body chunk. bodySize is also the distance used by
        /// the tile probes in Act and CheckOnGround, and it changes with tunnel mode and death.
        /// </summary>
        public float mass;
        public float bodySize;
        /// <summary>
        /// Later code compares this display string against literals such as "Red Slime" to choose
        /// variant behaviour and gel type, so changing a value here changes behaviour.
        /// </summary>
        public string creatureType;
        public Color color;
        public bool forbidHop;
        /// <summary>
        /// Spit settings: setSpitTimes is the number of shots in a burst, spitTimes counts the
        /// shots fired in the current burst, spitCD is the base for the long pause after a burst,
        /// and spitCount is the number of ticks until the next shot.
        /// </summary>
        public bool canSpit;
        public int spitTimes;
        public int setSpitTimes;
        public int spitCD;
        public int spitCount;
        /// <summary>
        /// Number of gel items that Disintegrate spawns.
        /// </summary>
        public int gelNum;
        public int biteTimes;
        /// <summary>
        /// Size captured after the type stats are set. Act restores it when leaving tunnel mode,
        /// and Die shrinks the slime from it.
        /// </summary>
        public float orig_bodySize;

        /// <summary>
        /// Starts as null and is assigned elsewhere. Update and Act use it without a null check, so
        /// it must be set before the first Update that runs in a room.
        /// </summary>
        public SlimeAI AI = null;

        /// <summary>
        /// Picks the stats by matching the template type against each slime template. A type that
        /// matches none leaves mass and bodySize at zero, so the chunk is built with zero radius
        /// and mass.
        /// </summary>
        public Slime(AbstractCreature acrit) : base(acrit, acrit.world)
        {
            // Die does not call Disintegrate for the Small and Poison types, so their gelNum of 1
            // is not spent there.
            if (acrit.creatureTemplate.type == SmallSlimeCritob.SmallSlime)
            {
                maxJumpSpeed = 15f;
                swallowReadyTime = 80;
                canExplode = false;
                eatPlayer = true;
                mass = 0.2f;
                bodySize = 4.5f;
                creatureType = "Small Slime";
                color = Fisobs.Core.Ext.MenuGrey;
                gelNum = 1;
                canSpit = false;
            }
            else if (acrit.creatureTemplate.type == PoisonSlimeCritob.PoisonSlime)
            {
                maxJumpSpeed = 15f;
                swallowReadyTime = 80;
                canExplode = false;
                eatPlayer = true;
                mass = 0.2f;
                bodySize = 4.5f;
                creatureType = "Poison Slime";
                color = new Color(0.4f, 0.13f, 0.5f);
                gelNum = 1;
                canSpit = false;
            }
            else if (acrit.creatureTemplate.type == GreenSlimeCritob.GreenSlime)
            {
                maxJumpSpeed = 30f;
                swallowReadyTime = 50;
                canExplode = false;
                eatPlayer = true;
                mass = 0.7f;
                bodySize = 9f;
                creatureType = "Green Slime";
                color = new Color(0.1f, 0.8f, 0f);
                gelNum = 3;
                canSpit = false;
            }
            else if (acrit.creatureTemplate.type == YellowSlimeCritob.YellowSlime)
            {
                maxJumpSpeed = 25f;
                swallowReadyTime = 70;
                canExplode = false;
                eatPlayer = false;
                mass = 0.5f;
                bodySize = 7.5f;
                creatureType = "Yellow Slime";
                color = Color.yellow;
                gelNum = 3;
                canSpit = false;

            }

            else if (acrit.creatureTemplate.type == PinkSlimeCritob.PinkSlime)
            {
                maxJumpSpeed = 25f;
                swallowReadyTime = 70;
                canExplode = true;
                eatPlayer = false;
                mass = 0.5f;
                bodySize = 7.5f;
                creatureType = "Pink Slime";
                color = new Color(1f, 0.3f, 0.7f);
                gelNum = 3;
                canSpit = false;
            }

            else if (acrit.creatureTemplate.type == BlueSlimeCritob.BlueSlime)
            {
                maxJumpSpeed = 25f;
                swallowReadyTime = 70;
                canExplode = false;
                eatPlayer = true;
                mass = 0.45f;
                bodySize = 7.5f;
                creatureType = "Blue Slime";
                color = new Color(0.2f, 0.5f, 1f);
                gelNum = 3;
                // Blue fires bursts of 2 shots and then waits between 120 and 239 ticks, as worked
                // out in Spit.
                canSpit = true;
                spitCD = 120;
                setSpitTimes = 2;
            }
            else if (acrit.creatureTemplate.type == LargeSlimeCritob.LargeSlime)
            {
                maxJumpSpeed = 40f;
                swallowReadyTime = 30;
                canExplode = false;
                eatPlayer = true;
                mass = 2f;
                bodySize = 20f;
                creatureType = "Large Slime";
                color = new Color(0.5f, 0.3f, 0.33f);
                gelNum = 5;
                canSpit = true;
                spitCD = 160;
                setSpitTimes = 3;
            }
            else if (acrit.creatureTemplate.type == RedSlimeCritob.RedSlime)
            {
                // Red has the fastest hops, the shortest swallow and the shortest spit pause of
                // all types, and it explodes on death.
                maxJumpSpeed = 50f;
                swallowReadyTime = 10;
                canExplode = true;
                eatPlayer = true;
                mass = 2.2f;
                bodySize = 20f;
                creatureType = "Red Slime";
                color = Color.red;
                gelNum = 5;
                canSpit = true;
                spitCD = 80;
                setSpitTimes = 4;
            }

            // The slime uses one chunk, so no chunk connections are needed.
            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, new Vector2(0f, 0f), bodySize, mass);
            bodyChunkConnections = new BodyChunkConnection[0];
            // This must run after the type branches so that it stores the type's size and not
            // zero.
            orig_bodySize = bodySize;
            airFriction = 0.98f;
            gravity = 0.9f;
            bounce = 0.1f;
            surfaceFriction = 0.4f;
            collisionLayer = 1;
            waterFriction = 0.9f;
            buoyancy = 1.2f;
        }
        /// <summary>
        /// Returns the type colour for this slime.
        /// </summary>
        public override Color ShortCutColor()
        {
            return color;
        }
        /// <summary>
        /// Creates the graphics module once, and resets it on every call.
        /// </summary>
        public override void InitiateGraphicsModule()
        {
            if (graphicsModule == null)
            {
                graphicsModule = new SlimeGraphics(this);
            }

            graphicsModule.Reset();
        }

        // frame/think loop
        public override void Update(bool eu)
        {
            // Calls base.Update first and only then checks for a room, because the slime may no
            // longer have a room after the base update.
            base.Update(eu);
            if (room == null)
                return;


            // Because of the reset below, the grab cooldown lasts only while something is held.
            grabCD--;
            if (grabCD < 0 || grasps[0] == null)
            {
                grabCD = 0;
            }

            // spitCount counts down to zero and stops there; Spit fires only at zero.
            spitCount--;
            if (spitCount <= 0)
            {
                spitCount = 0;
            }
            // release grasped object
            if (stun > 50)
            {
                // Only stun above 50 breaks the grip, and it also ends the player grab cycle.
                // CarryObject gives a stun of 60 to trigger this.
                if (grasps[0] != null)
                {
                    grasps[0].Release();
                    grabPlayer = false;
                }
            }

            // Every 28 ticks of holding a player, the player's dangerGrasp is cleared and
            // fakeRelease is set. On the next tick the branch below grabs again and points
            // dangerGrasp back at the slime's grasp.
            if (grabPlayer)
            {
                grabCounter++;
                if (fakeRelease)
                {
                    // Grabs again with the same shareability and dominance of 0.6 that
                    // ReadyForSwallow uses. heldPlayer must still be set at this point.
                    Grab(grabbedObject, 0, grabbedChunk, Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.6f, false, false);
                    // If no Slime grasp is found on the player, fakeRelease stays true and the
                    // grab is tried again on the next tick.
                    foreach (Grasp g in heldPlayer.grabbedBy)
                    {
                        if (g.grabber is Slime)
                        {
                            heldPlayer.dangerGrasp = g;
                            fakeRelease = false;
                        }
                    }

                }
                if (grabCounter >= 28)
                {
                    heldPlayer.dangerGrasp = null;
                    fakeRelease = true;
                    grabCounter = 0;
                }

            }
            else
            {
                grabCounter = 0;
            }

            if (grabbedBy.Count == 0)
            {
                // Only when dev tools are active, the slime is not held, key B is down and camera
                // 0 shows this room: the slime is flung toward the mouse at 14 units of speed and
                // stunned for 12 ticks.
                if (room.game.devToolsActive && Input.GetKey("b") && this.room.game.cameras[0].room == this.room)
                {
                    // The mouse's screen position plus the camera position gives a point in room
                    // coordinates.
                    this.bodyChunks[0].vel += Custom.DirVec
                        (
                            this.bodyChunks[0].pos,
                            new Vector2(Input.mousePosition.x, Input.mousePosition.y)
                        + this.room.game.cameras[0].pos)
                        * 14f;

                    Stun(12);
                }
            }


            // Entering a shortcut resets the hop timer and skips all movement. room is already
            // known to be non-null here.
            if (this.room == null || enteringShortCut != null)
            {
                this.timeSinceHop = 0;
            }
            else
            {

                grabCooldown -= 0.01f;

                lastbodyDirection = this.bodyDirection;
                this.bodyDirection = Vector2.Lerp(this.bodyDirection, this.mainBodyChunk.vel.normalized, 0.3f);

                // Snaps a nearly vertical heading to zero x so that the facing does not flicker.
                if (Mathf.Abs(this.bodyDirection.x) < 0.04f)
                {
                    this.bodyDirection.x = 0f;
                }
                if (Mathf.Sign(this.bodyDirection.x) != 0f)
                {
                    this.hardFacingDir = (int)Mathf.Sign(this.bodyDirection.x);
                }
                this.timeSinceHop++;



                this.timeSinceJump++;
                this.ceilingClearance = bodySize;
                // Example: a solid tile two rows above the slime's tile sets clearance to 2, which
                // limits hop upward speed to 6.
                for (int l = 0; l < 10; l++)
                {
                    if (this.room.GetTile(this.abstractCreature.pos.Tile + new IntVector2(0, l)).Solid)
                    {
                        this.ceilingClearance = l;
                        break;
                    }
                }

                if (this.controlledJumpVelocity.y > 0f)
                {
                    this.controlledJumpVelocity.y = this.controlledJumpVelocity.y - gravity;
                    this.controlledJumpVelocity = Vector2.zero;
                }

                // With fearCounter at 0 the interval is 90 ticks, at 1 it is 45, and at 0.5 it is
                // 67.
                this.maxJumpCounter = (int)Mathf.Lerp(90f, 45f, this.AI.fearCounter);

                // Hunting replaces the fear value with a random interval from 45 to 74, since the
                // integer Random.Range excludes its upper bound.
                if (this.AI.behavior == SlimeAI.Behavior.Hunt)
                    this.maxJumpCounter = Random.Range(45, 75);

                // Below 0.9 health the interval grows by 120 times the missing health; for
                // example, health 0.5 adds 60 ticks.
                if ((this.State as HealthState).health < 0.9f)
                {
                    float healthMod = 1f - (this.State as HealthState).health;
                    this.maxJumpCounter += Mathf.FloorToInt(healthMod * 120f);
                }

                // Halving comes after the health penalty. A hunting Red at health 0.5 with a roll
                // of 60 gets (60 + 60) / 2 = 60.
                if (creatureType == "Red Slime")
                {
                    maxJumpCounter = maxJumpCounter / 2;
                }

                // An unconscious slime leaves tunnel mode and stops here, so CarryObject and Act
                // run only while it is conscious.
                if (!Consious)
                {
                    this.tunnelCrawlingMode = false;
                    return;
                }


                // Carrying runs before Act, so Act's check on grasps[0] sees the grip as it stands
                // after this tick's swallow attempt.
                if (grasps[0] != null)
                    CarryObject(eu);

                if (Consious)
                    Act();
                else
                    GoThroughFloors = grabbedBy.Any();
            }

        }
        /// <summary>
        /// Adds an explosion, two lights, spikes, a shock wave and a sound at the slime's position,
        /// then drops any grasps and destroys the slime. Red differs from Pink only in passing 3
        /// instead of 1.5 to the explosion.
        /// </summary>
        private void Explode()
        {

            room.AddObject(new Explosion(room, this, firstChunk.pos, 7, 150f, 4.2f, (creatureType == "Red Slime"
                ? 3f :
                1.5f),
                200f, 0.25f, this, 0.7f, 160f, 1f));
            room.AddObject(new Explosion.ExplosionLight(firstChunk.pos, 180f, 1f, 7, color));
            room.AddObject(new Explosion.ExplosionLight(firstChunk.pos, 130f, 1f, 3, Color.white));
            room.AddObject(new ExplosionSpikes(room, firstChunk.pos, 14, 30f, 9f, 7f, 170f, color));
            room.AddObject(new ShockWave(firstChunk.pos, 230f, 0.045f, 5, false));
            room.PlaySound(SoundID.Bomb_Explode, firstChunk.pos, 0.7f, 1.1f);
            LoseAllGrasps();
            Destroy();
        }

        /// <summary>
        /// Fires one shot at AI.aimForChunk once spitCount reaches zero. Example for Blue: the
        /// first shot sets a 15-tick gap and spitTimes 1, and the second shot sets a pause of 120
        /// to 239 ticks and resets spitTimes to 0.
        /// </summary>
        private void Spit()
        {
            if (spitCount <= 0)
            {
                Vector2 targetPos = AI.aimForChunk.pos;
                Vector2 aimDir = Custom.DirVec(firstChunk.pos, targetPos).normalized;

                // The shot travels at 44 units along the unit direction to the target.
                room.AddObject(new SlimeSpit(firstChunk.pos, aimDir * 44f, this));
                if (spitTimes < setSpitTimes - 1)
                {
                    // The gap inside a burst is 10 ticks for Red and 15 for others, plus up to 5
                    // more as health falls.
                    spitCount = creatureType == "Red Slime" ? 10 : 15;

                    if ((State as HealthState).health < 0.9f)
                    {
                        float healthMod = 1f - (State as HealthState).health;
                        spitCount += Mathf.FloorToInt(healthMod * 5f);
                    }

                    spitTimes++;
                }
                else
                {
                    // The pause after a burst is spitCD to 2*spitCD-1 ticks, or spitCD to
                    // spitCD+39 for Red, plus up to 60 ticks from missing health.
                    spitCount = Random.Range(spitCD, spitCD * 2);

                    if (creatureType == "Red Slime")
                        spitCount = Random.Range(spitCD, spitCD + 40);

                    if ((State as HealthState).health < 0.9f)
                    {
                        float healthMod = 1f - (State as HealthState).health;
                        spitCount += Mathf.FloorToInt(healthMod * 60f);
                    }

                    spitTimes = 0;
                }
            }
        }

        /// <summary>
        /// Turns the AI's next path step into hops, jumps, crawling velocity or shortcut entry.
        /// This is the only caller of AI.Update.
        /// </summary>
        public void Act()
        {
            // A slime that is held by something makes no moves of its own.
            if (grabbedBy.Count > 0)
            {
                return;
            }

            if (tunnelCrawlingMode)
            {
                bodySize = orig_bodySize * 0.7f;
            }
            else
            {
                bodySize = orig_bodySize;
            }

            MovementConnection followingConnection = new MovementConnection();
            // Controlled creatures return here, so Act gives them no AI movement or AI update.
            if (!abstractCreature.controlled)
            {
                AI.Update();
                followingConnection = ((StandardPather)AI.pathFinder).FollowPath(room.GetWorldCoordinate(this.mainBodyChunk.pos), true);
            }
            else
                return;

            // While the slime carries something it does not move itself; CarryObject keeps the
            // carried chunk at the slime.
            if (grasps[0] != null)
                return;

            // Facing is taken from where the destination tile lies relative to the slime, not from
            // bodyDirection.
            bool facingRight = room.MiddleOfTile(AI.pathFinder.GetDestination).x > this.firstChunk.pos.x;

            // If there is a wall bodySize+2 pixels ahead and open air or slope 1.5 bodySize
            // behind, the slime hops back 2 to 6 pixels and up 3 to 7 pixels. Hop's interval check
            // still applies.
            if ((facingRight && room.GetTile(firstChunk.pos + new Vector2(this.bodySize + 2f, 0f)).Terrain == Room.Tile.TerrainType.Solid && (
                room.GetTile(firstChunk.pos + new Vector2(-1f * bodySize * 1.5f, 0f)).Terrain == Room.Tile.TerrainType.Air ||
                room.GetTile(firstChunk.pos + new Vector2(-1f * bodySize * 1.5f, 0f)).Terrain == Room.Tile.TerrainType.Slope)))
            {
                Hop(firstChunk.pos, firstChunk.pos + new Vector2(UnityEngine.Random.Range(-6f, -2f), UnityEngine.Random.Range(3f, 7f)));
            }
            else if ((!facingRight && room.GetTile(firstChunk.pos + new Vector2(-bodySize - 2f, 0f)).Terrain == Room.Tile.TerrainType.Solid && (
                room.GetTile(firstChunk.pos + new Vector2(bodySize * 1.5f, 0f)).Terrain == Room.Tile.TerrainType.Air ||
                room.GetTile(firstChunk.pos + new Vector2(bodySize * 1.5f, 0f)).Terrain == Room.Tile.TerrainType.Slope)))
            {
                Hop(firstChunk.pos, firstChunk.pos + new Vector2(UnityEngine.Random.Range(2f, 6f), UnityEngine.Random.Range(3f, 7f)));
            }

            // On worm grass, or when the AI is stranded, each tick has a 20% chance to set fear to
            // its maximum and hop sideways. The hop leans 30% away from the destination, is scaled
            // by 30 (doubled on worm grass) and lifts 38 to 58 pixels.
            if (!this.tunnelCrawlingMode && (this.room.GetTile(this.mainBodyChunk.pos).wormGrass || this.AI.stranded) && UnityEngine.Random.value < 0.2f)
            {
                Vector2 awayFromDestination = new Vector2(Mathf.Sign(this.firstChunk.pos.x - this.room.MiddleOfTile(this.AI.pathFinder.GetDestination).x), 0f);

                Vector2 hopDir = new Vector2(Mathf.Lerp(UnityEngine.Random.Range(-1f, 1f), awayFromDestination.x, 0.3f) * 30f, 0f);
                if (room.GetTile(mainBodyChunk.pos).wormGrass)
                {
                    hopDir.x *= 2;
                }
                this.AI.fearCounter = 1f;
                Hop(this.firstChunk.pos, this.firstChunk.pos + hopDir + new Vector2(0f, 38f + UnityEngine.Random.value * 20f));
            }
            else
            {
                // With no path step, each tick has a 0.1% chance of a tiny hop, after which Act
                // ends for the tick.
                if (followingConnection == default(MovementConnection))
                {
                    if (UnityEngine.Random.value < 0.001f)
                    {
                        Hop(this.firstChunk.pos, this.firstChunk.pos + new Vector2(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 5f)));
                        return;
                    }

                }

                if (!abstractCreature.controlled)
                {
                    // Floors are passed through only when the next step is level with or below the
                    // current row.
                    this.GoThroughFloors = followingConnection.destinationCoord.y <= this.abstractCreature.pos.y;
                }

                // For drop steps the slime hops toward the target tile, with only a horizontal
                // unit nudge and 5 pixels of lift.
                if (!abstractCreature.controlled && (followingConnection.type == MovementConnection.MovementType.DropToFloor ||
                    followingConnection.type == MovementConnection.MovementType.DropToWater ||
                    followingConnection.type == MovementConnection.MovementType.DropToClimb ||
                    followingConnection.type == MovementConnection.MovementType.ReachDown))
                {
                    Vector2 dropDir = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord));
                    dropDir.y = 0f;
                    Hop(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + dropDir + new Vector2(0f, 5f));
                }
                else if (followingConnection.type == MovementConnection.MovementType.Standard ||
                    followingConnection.type == MovementConnection.MovementType.Slope ||
                    followingConnection.type == MovementConnection.MovementType.CeilingSlope ||
                    followingConnection.type == MovementConnection.MovementType.OpenDiagonal ||
                    followingConnection.type == MovementConnection.MovementType.SemiDiagonalReach ||
                    followingConnection.type == MovementConnection.MovementType.ReachUp ||
                    (followingConnection.type == MovementConnection.MovementType.ShortCut && shortcutDelay > 0))
                {
                    // Counts as arrived within 1.3*bodySize+5 pixels of the destination tile; for
                    // bodySize 7.5 that is 14.75 pixels.
                    if (this.abstractCreature.abstractAI.destination.room == this.room.abstractRoom.index && Custom.DistLess(this.firstChunk.pos, this.room.MiddleOfTile(this.abstractCreature.abstractAI.destination), this.bodySize * 1.3f + 5f))
                    {
                        this.AI.stuckTracker.satisfiedWithThisPosition = true;
                    }
                    else
                    {
                        this.AI.stuckTracker.satisfiedWithThisPosition = false;
                    }
                    // When stuck, each tick has a 10% chance of a small hop in a random direction.
                    if (!this.abstractCreature.controlled && !this.AI.stuckTracker.satisfiedWithThisPosition && this.AI.stuckTracker.Utility() >= 1f && UnityEngine.Random.value < 0.1f)
                    {
                        Hop(this.firstChunk.pos, this.firstChunk.pos + Custom.RNV() * 2f);
                    }


                    // Crawling is chosen when the next tile is narrow, when the slime is already
                    // crawling and its last position was narrow, or when it sits on a shortcut
                    // entrance.
                    if (!(!this.room.aimap.getAItile(followingConnection.DestTile).narrowSpace && (!this.tunnelCrawlingMode || !this.room.aimap.getAItile(this.firstChunk.lastPos).narrowSpace)) || this.room.GetTile(this.mainBodyChunk.pos).Terrain == Room.Tile.TerrainType.ShortcutEntrance)
                    {

                        Vector2 tile = this.room.MiddleOfTile(followingConnection.DestTile);
                        // Crawl speed is 2 per tick toward the centre of the next tile.
                        Vector2 vel = Custom.DirVec(this.firstChunk.pos, tile) * 2f;

                        // Without a graphics module, the speed gets an upward bias and is scaled
                        // by the distance to the tile, from 0 at 3 pixels to full at 15 pixels.
                        if (this.graphicsModule == null)
                            this.firstChunk.vel = (vel + new Vector2(0f, this.gravity * (2f * Mathf.InverseLerp(-1f, 1f, vel.y)))) * Mathf.InverseLerp(3f, 15f, Vector2.Distance(this.firstChunk.pos, tile));
                        else
                        {
                            this.firstChunk.vel = vel;
                        }

                        // Adds lift of gravity*mass*3.35 to hold the slime against gravity in
                        // tunnels; for Green this is 0.9*0.7*3.35 ≈ 2.11 per tick.
                        this.firstChunk.vel += new Vector2(0f, this.gravity * (this.TotalMass * 3.35f));
                        // Random jitter grows with the stuck tracker's utility, which helps shake
                        // a stuck crawler loose.
                        this.firstChunk.vel += Custom.RNV() * this.AI.stuckTracker.Utility();
                        this.tunnelCrawlingMode = true;

                        // Stepping from narrow space into open space ends crawling, stops floor
                        // pass-through and adds a push of 4 toward the tile.
                        if (!this.room.aimap.getAItile(followingConnection.DestTile).narrowSpace && this.room.aimap.getAItile(this.abstractCreature.pos).narrowSpace)
                        {
                            this.tunnelCrawlingMode = false;
                            this.GoThroughFloors = false;
                            this.firstChunk.vel += vel.normalized * 4f;
                        }
                    }
                    else
                    {
                        this.tunnelCrawlingMode = false;

                        // When more than half submerged, the velocity is replaced by a swim vector
                        // toward the next tile and the destination, plus lift; for example,
                        // submersion 0.7 adds 0.5 upward.
                        if (this.Submersion > 0.5f)
                        {
                            Vector2 destTile = this.room.MiddleOfTile(followingConnection.destinationCoord);
                            this.firstChunk.vel += Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord)) / 15f;

                            Vector2 myVel = Custom.DirVec(this.firstChunk.pos, destTile);
                            Vector2 destinationVect = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                            destinationVect.Normalize();
                            myVel += destinationVect * 2f;
                            this.firstChunk.vel = myVel * 0.8f;
                            this.firstChunk.vel += new Vector2(0f, Mathf.InverseLerp(0.4f, 1f, this.Submersion));
                        }


                        Vector2 goToVector = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                        // The fear hop aims at a point up to 30 pixels toward the destination (20
                        // for Small Slime), lifted 10 to 20 pixels as the distance rises from 2 to
                        // 10 (5 for Small). At 40 pixels away a non-small slime aims 30 along and
                        // 20 up.
                        if (this.AI.behavior == SlimeAI.Behavior.Fear)
                        {
                            Vector2 fearVector = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                            fearVector.Normalize();
                            float distanceToDest = Vector2.Distance(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                            float horizontalMove = Mathf.Clamp(distanceToDest, 2f, creatureType == "Small Slime" ? 20f : 30f);
                            float verticalMove = Mathf.Lerp(10f, 20f, Mathf.InverseLerp(2f, creatureType == "Small Slime" ? 5f : 10f, distanceToDest));
                            Vector2 hopVelocity = firstChunk.pos + fearVector * horizontalMove + new Vector2(0f, verticalMove);
                            Hop(firstChunk.pos, hopVelocity);
                        }

                        // Each tick has a 50% chance of a hunt hop, with reach up to 50 pixels for
                        // Red. Spit is called even if Hop refused, and Spit itself waits on
                        // spitCount.
                        if (this.AI.behavior == SlimeAI.Behavior.Hunt && UnityEngine.Random.value < 0.5f)
                        {
                            Vector2 huntVector = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                            huntVector.Normalize();
                            float distanceToDest = Vector2.Distance(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                            float horizontalMove = Mathf.Clamp(distanceToDest, 2f, creatureType == "Red Slime" ? 50f : 30f);
                            float verticalMove = Mathf.Lerp(10f, 20f, Mathf.InverseLerp(2f, 10f, distanceToDest));
                            Vector2 hopVelocity = firstChunk.pos + huntVector * horizontalMove + new Vector2(0f, verticalMove);
                            Hop(firstChunk.pos, hopVelocity);
                            if (canSpit)
                            {
                                Spit();
                            }
                        }

                        // An idle slime within 8 tiles of its destination stays put. Otherwise it
                        // has a 10% chance of a hunt-style hop, and every idle slime has a 1%
                        // chance of a small random hop.
                        if (this.AI.behavior == SlimeAI.Behavior.Idle)
                        {
                            if (this.abstractCreature.pos.room == this.abstractCreature.abstractAI.destination.room && Vector2.Distance(this.abstractCreature.pos.Tile.ToVector2(), this.abstractCreature.abstractAI.destination.Tile.ToVector2()) < 8f)
                            {
                                this.AI.stuckTracker.satisfiedWithThisPosition = true;
                            }

                            if (UnityEngine.Random.value < 0.1f && !this.AI.stuckTracker.satisfiedWithThisPosition)
                            {
                                Vector2 huntVector = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                                huntVector.Normalize();
                                float distanceToDest = Vector2.Distance(this.firstChunk.pos, this.room.MiddleOfTile(this.AI.pathFinder.GetDestination));
                                float horizontalMove = Mathf.Clamp(distanceToDest, 2f, creatureType == "Red Slime" ? 50f : 30f);
                                float verticalMove = Mathf.Lerp(10f, 20f, Mathf.InverseLerp(2f, 10f, distanceToDest));
                                Vector2 hopVelocity = firstChunk.pos + huntVector * horizontalMove + new Vector2(0f, verticalMove);
                                Hop(firstChunk.pos, hopVelocity);
                            }

                            if (UnityEngine.Random.value < 0.01f)
                            {
                                Hop(this.firstChunk.pos, this.firstChunk.pos + new Vector2(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(2f, 10f)));
                            }
                        }

                        // Clears the flag set earlier and works it out again from the 8-tile test,
                        // so this result is the one the next tick starts from.
                        this.AI.stuckTracker.satisfiedWithThisPosition = false;
                        if (!abstractCreature.controlled && this.abstractCreature.pos.room == this.abstractCreature.abstractAI.destination.room && Vector2.Distance(this.abstractCreature.pos.Tile.ToVector2(), this.abstractCreature.abstractAI.destination.Tile.ToVector2()) < 8f)
                        {
                            this.AI.stuckTracker.satisfiedWithThisPosition = true;

                            // Close to its destination the slime moves again only if the
                            // destination room differs from its abstract room index or it stands
                            // on worm grass.
                            if (this.abstractCreature.abstractAI.destination.room != this.abstractCreature.Room.index || this.room.GetTile(this.mainBodyChunk.pos).wormGrass)
                            {
                                // With 75% chance, and when it is at or above the destination row,
                                // it uses Jump; otherwise it makes a short hop 9 pixels up.
                                if (UnityEngine.Random.value < 0.75f && this.abstractCreature.pos.Tile.y >= this.abstractCreature.abstractAI.destination.Tile.y)
                                {
                                    this.Jump(this.firstChunk.pos, this.room.MiddleOfTile(this.abstractCreature.abstractAI.destination));
                                }
                                else
                                    Hop(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + goToVector + new Vector2(0f, 9f));
                            }
                        }
                        else
                        {
                            this.AI.stuckTracker.satisfiedWithThisPosition = false;

                            // On slopes the slime hops toward the next tile with a shortened push
                            // and 6 pixels of lift.
                            if (followingConnection.type == MovementConnection.MovementType.Slope)
                            {
                                Hop(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + goToVector * 0.8f + new Vector2(0f, 6f));
                            }
                            else if (Mathf.Abs(this.firstChunk.pos.x - this.room.MiddleOfTile(this.AI.pathFinder.GetDestination).x) < this.bodySize &&
                                Mathf.Abs(this.firstChunk.pos.y - this.room.MiddleOfTile(this.AI.pathFinder.GetDestination).y) > 50f &&
                                this.room.MiddleOfTile(this.AI.pathFinder.GetDestination).y > this.firstChunk.pos.y)
                            {
                                // This case covers a destination within bodySize horizontally and
                                // more than 50 pixels above: the slime jumps toward a point 40
                                // pixels above the next tile.
                                Jump(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + goToVector + new Vector2(0f, 40f));
                            }
                            else if (this.firstChunk.pos.y + 15f < this.room.MiddleOfTile(this.AI.pathFinder.GetDestination).y && Mathf.Abs(this.firstChunk.pos.x - this.room.MiddleOfTile(this.AI.pathFinder.GetDestination).x) < 30f)
                            {
                                // A destination more than 15 pixels above and within 30 pixels
                                // horizontally gets 20 pixels of lift; any other case gets 10.
                                Hop(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + goToVector + new Vector2(0f, 20f));
                            }
                            else
                                Hop(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + goToVector + new Vector2(0f, 10f));
                        }
                    }
                }
                else
                {
                    if (!this.abstractCreature.controlled && followingConnection.type == MovementConnection.MovementType.ReachOverGap)
                    {
                        Vector2 moveVect = Custom.DirVec(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord));

                        // Over a gap the slime aims 20 pixels beyond the far tile and 15 pixels
                        // up.
                        Hop(this.firstChunk.pos, this.room.MiddleOfTile(followingConnection.destinationCoord) + moveVect * 20f + new Vector2(0f, 15f));
                    }
                    else
                    {
                        // The slime enters a shortcut only if it is not already entering one, the
                        // step is a shortcut or NPC transport, shortcutDelay has run out and
                        // nothing holds it.
                        if (!(this.enteringShortCut == null && (followingConnection.type == MovementConnection.MovementType.ShortCut || followingConnection.type == MovementConnection.MovementType.NPCTransportation)) || shortcutDelay > 0 || grabbedBy.Count > 0)
                        {
                            return;
                        }
                        // Setting enteringShortCut makes Update reset the hop timer and makes
                        // CheckOnGround report false.
                        this.enteringShortCut = followingConnection.StartTile;
                        if (followingConnection.type == MovementConnection.MovementType.NPCTransportation)
                        {
                            NPCTransportationDestination = followingConnection.destinationCoord;
                        }

                    }

                }

            }
        }

        /// <summary>
        /// Goes ahead only if the slime is conscious, hops are allowed, it is on ground or the hop
        /// is forced or allowInTunnel is set, it is not crawling, and the hop interval has passed.
        /// It converts the goal point into added velocity. Example: from (0,0) to (20,20) at rest,
        /// x becomes 0.707*0.3*20 = 4.24 and y becomes 0.707*(28.28*0.6*0.9) ≈ 10.8. The result
        /// (6.02, 10.8) is then multiplied by the random strength.
        /// </summary>
        public void Hop(Vector2 currentPos, Vector2 goalPos, bool forced = false, bool allowInTunnel = false, bool calledFromJump = false)
        {
            if (Consious && !forbidHop && ((this.OnGround | forced) || allowInTunnel) && !this.tunnelCrawlingMode && this.timeSinceHop > this.maxJumpCounter)
            {
                if (this.timeSinceHop <= this.maxJumpCounter)
                {
                    return;
                }
                if (this.tunnelCrawlingMode && !allowInTunnel)
                {
                    return;
                }
                this.timeSinceHop = 0;

                // Below half health each hop stuns the slime and scatters its goal sideways. At
                // health 0.25 the stun is 30 ticks and the scatter is an integer from -25 to 24
                // times 0.75.
                if ((this.State as HealthState).health < 0.5f)
                {
                    float healthMod = 1f - (this.State as HealthState).health;
                    Stun((int)(40f * healthMod));
                    goalPos.x += Random.Range(-25, 25) * healthMod;
                }

                Vector2 vector = Custom.DirVec(currentPos, goalPos);

                // A hop that would leave horizontal speed under 3 gets its x scaled by 0.3 times
                // the horizontal distance, so far goals still get sideways reach.
                if (Mathf.Abs((this.mainBodyChunk.vel + vector / 10f).x) < 3f)
                {
                    vector.x *= 0.3f * Vector2.Distance(new Vector2(currentPos.x, 0f), new Vector2(goalPos.x, 0f));
                }

                // Vertical push grows with the goal distance and with gravity.
                vector.y *= Mathf.Lerp(0f, Vector2.Distance(currentPos, goalPos) * 0.6f, this.gravity);
                // Upward push below 3 is raised to 4, so even a goal below the slime produces a
                // small upward hop.
                if (vector.y < 3f)
                {
                    vector.y = 4f;
                }
                float strength = 1f;


                // Ordinary hops use a random strength from 0.4 to 1; forced hops and hops from
                // Jump use full strength.
                if (!forced && !calledFromJump)
                {
                    strength = UnityEngine.Random.Range(0.4f, 1f);
                }
                Vector2 hopVel = new Vector2(vector.x * 1.42f, vector.y) * strength;
                // Hops out of water are cut to 35% strength.
                if (this.mainBodyChunk.submersion > 0.2f)
                {
                    hopVel *= 0.35f;
                }
                if (hopVel.magnitude > this.maxJumpSpeed)
                {
                    hopVel = hopVel.normalized * this.maxJumpSpeed;
                }
                // The ceiling limit is applied after the speed cap, so upward speed never exceeds
                // three times ceilingClearance.
                if (hopVel.y > this.ceilingClearance * 3f)
                {
                    hopVel.y = this.ceilingClearance * 3f;
                }
                this.mainBodyChunk.vel += hopVel;
                // Volume and pitch rise with the upward part of the direction.
                this.room.PlaySound(SoundID.Slugcat_Wall_Jump, this.bodyChunks[0], false, Mathf.InverseLerp(0f, 10f, vector.y), 2.5f + Mathf.InverseLerp(0f, 100f, vector.y));
            }
        }

        /// <summary>
        /// Limits the goal distance to cappedIntensity and then calls the normal Hop with its
        /// defaults; a goal 100 pixels away with a cap of 30 becomes a goal 30 pixels away.
        /// </summary>
        public void Hop(Vector2 currentPos, Vector2 goalPos, float cappedIntensity)
        {
            Vector2 vect = Custom.DirVec(currentPos, goalPos);
            vect *= Mathf.Min(Vector2.Distance(currentPos, goalPos), cappedIntensity);
            Hop(currentPos, currentPos + vect);
        }

        /// <summary>
        /// Sets timeSinceHop to 10000 to skip the hop interval, then hops with reduced horizontal
        /// and large vertical reach at full strength. timeSinceJump resets even if Hop then
        /// refuses, for example in mid-air. Straight up with a roll of 5, Hop gets a goal 20 pixels
        /// up and adds about 10.8 upward.
        /// </summary>
        public void Jump(Vector2 currentPos, Vector2 goalPos, bool forced = false, bool allowInTunnel = false)
        {
            if (this.timeSinceJump > 30)
            {
                this.timeSinceHop = 10000;
                this.timeSinceJump = 0;

                Vector2 dir = Custom.DirVec(currentPos, goalPos);
                dir.x *= 0.45f;
                dir.y *= 15f + UnityEngine.Random.Range(0f, 10f);

                Hop(currentPos, currentPos + dir, forced, allowInTunnel, calledFromJump: true);
            }
        }

        /// <summary>
        /// Returns false while entering a shortcut or without a room. When a player holds the
        /// slime, it counts as grounded while the player's lowerBodyFramesOffGround is below
        /// bodySize. Otherwise it probes three tiles: one below the centre at bodySize+10, and two
        /// at plus and minus the radius at bodySize+5.
        /// </summary>
        public bool CheckOnGround(Vector2 Pos)
        {
            if (this.enteringShortCut != null || this.room == null)
            {
                return false;
            }

            if (grabbedBy.Count > 0)
            {
                Player playerHolder = (grabbedBy[0].grabber as Player);
                if (playerHolder != null)
                {
                    return playerHolder.lowerBodyFramesOffGround < bodySize;
                }
            }

            // Solid tiles under any of the three probes count as ground.
            bool solidPlatformCondition = 
                (room.GetTile(Pos + new Vector2(0, -(bodySize + 10f))).Terrain == Room.Tile.TerrainType.Solid ||
                room.GetTile(Pos + new Vector2(-this.mainBodyChunk.rad, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Solid) 
                || 
                room.GetTile(Pos + new Vector2(this.mainBodyChunk.rad, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Solid;

            bool slopePlatformCondition =
                (room.GetTile(Pos + new Vector2(0, -(bodySize + 10f))).Terrain == Room.Tile.TerrainType.Slope ||
                room.GetTile(Pos + new Vector2(-this.mainBodyChunk.rad, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Slope) || 
                room.GetTile(Pos + new Vector2(this.mainBodyChunk.rad, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Slope;

            bool floorPlatformCondition = false;
            // Submersion above 0.7 counts as ground, which lets the slime hop while swimming.
            bool inWater = this.Submersion > 0.7f;

            // Fixes crash OutOfBound error, was unchecked on slimes spawning higher than 39 tiles in height
            if (room.IsPositionInsideBoundries(room.GetTilePosition(Pos + new Vector2(0f, -(bodySize + 10f)))))
            {
                floorPlatformCondition = room.GetTile(Pos + new Vector2(0f, -(bodySize + 10f))).Terrain == Room.Tile.TerrainType.ShortcutEntrance;
            }

            // Floor tiles use the centre probe at bodySize+5, not +10, and count only when the
            // slime is not passing through floors.
            bool floorCondition =
                (room.GetTile(Pos + new Vector2(0f, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Floor ||
                room.GetTile(Pos + new Vector2(-this.mainBodyChunk.rad, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Floor) ||
                room.GetTile(Pos + new Vector2(this.mainBodyChunk.rad, -bodySize - 5f)).Terrain == Room.Tile.TerrainType.Floor;

            return (!this.GoThroughFloors && floorCondition) || solidPlatformCondition || slopePlatformCondition || floorPlatformCondition || inWater;
        }

        /// <summary>
        /// If the carried chunk is more than 40 pixels away, the slime stuns itself for 60 ticks,
        /// which makes Update release the grip on the next tick. Otherwise the chunk is held at the
        /// slime and moves with it, and Swallow is tried on every tick.
        /// </summary>
        public void CarryObject(bool eu)
        {
            if (Vector2.Distance(this.grasps[0].grabbedChunk.pos,
                                    this.bodyChunks[0].pos) > 40f)
            {
                Stun(60);
                return;
            }
            this.grasps[0].grabbedChunk.MoveFromOutsideMyUpdate(eu, this.bodyChunks[0].pos);
            Vector2 target = Custom.DirVec(this.grasps[0].grabbedChunk.pos, this.firstChunk.pos);

            this.grasps[0].grabbedChunk.vel = this.mainBodyChunk.vel + target.normalized;
            swallowCounter--;
            if (swallowCounter < 0)
            {
                swallowCounter = 0;
            }

            // Uses the object and chunk recorded by ReadyForSwallow rather than the grasp's
            // current target.
            Swallow(this.grabbedObject, this.grabbedChunk);
        }

        public override void Collide(PhysicalObject otherObject, int myChunk, int otherChunk)
        {
            base.Collide(otherObject, myChunk, otherChunk);

            // A grab starts only when the slime is conscious, holds nothing, is hunting, has
            // touched the AI's most attractive prey and has no grab cooldown.
            if (Consious && grasps[0] == null &&
                this.AI.behavior == SlimeAI.Behavior.Hunt &&
                otherObject is Creature otherCreature &&
                AI.preyTracker.MostAttractivePrey?.representedCreature == otherCreature.abstractCreature
                && grabCD == 0)
            {
                ReadyForSwallow(otherObject, otherChunk);
            }
        }
        /// <summary>
        /// Sets how long the slime waits before swallowing, grabs the object and picks a cooldown.
        /// A conscious creature gives swallowReadyTime to swallowReadyTime+14 ticks, an unconscious
        /// one 25 to 11 ticks fewer, and any other object 15 to 29 ticks.
        /// </summary>
        private void ReadyForSwallow(PhysicalObject otherObject, int otherChunk)
        {
            if (otherObject is Creature critter)
            {
                if (critter.Consious)
                {
                    swallowCounter = Random.Range(swallowReadyTime, swallowReadyTime + 15);
                }
                else
                {
                    // For Red, with a swallowReadyTime of 10, this gives -15 to -1. CarryObject
                    // raises that to 0, so the swallow happens on the first carry tick.
                    swallowCounter = Random.Range(swallowReadyTime - 25, swallowReadyTime - 10);
                }
            }
            else
                swallowCounter = Random.Range(15, 30);

            Grab(otherObject, 0, otherChunk, Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.6f, false, false);
            // The cooldown is 60 ticks, or 30 for Red. Below half health it is replaced by 45, or
            // 90 for Red.
            grabCD = 60;

            if (creatureType == "Red Slime")
                grabCD = 30;

            if ((State as HealthState).health < 0.5f)
            {
                grabCD = (creatureType == "Red Slime" ? 90 : 45);
            }

            BodyChunk target = otherObject.bodyChunks[otherChunk];
            Creature grabbedCreature = grasps[0]?.grabbed as Creature;

            // A held player gets dangerGrasp set to the slime's grasp, which starts the cycle in
            // Update. Other creatures take a bite of 0.01 damage and 15 stun.
            if (grabbedCreature != null)
            {
                if (grabbedCreature is Player grabbedPlayer)
                {
                    heldPlayer = grabbedPlayer;

                    foreach (Grasp g in grabbedPlayer.grabbedBy)
                    {
                        if (g.grabber is Slime)
                        {
                            grabbedPlayer.dangerGrasp = g;
                            grasp = g;
                        }
                    }

                    grabPlayer = true;
                }
                else
                    grabbedCreature.Violence(
                    firstChunk,
                    Custom.DirVec(firstChunk.pos, target.pos) * 3f,
                    target,
                    null,
                    Creature.DamageType.Bite,
                    0.01f,
                    15f);
                room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Grab_Creature, firstChunk.pos);
            }
            else if (!(grasps[0]?.grabbed is Creature))
            {
                room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, firstChunk.pos);
            }

            grabbedObject = otherObject;
            grabbedChunk = otherChunk;
        }

        /// <summary>
        /// Does nothing until swallowCounter reaches zero. A grasped creature is then released and
        /// destroyed, and players are killed first. A grasped non-creature is only released and
        /// stays in the room.
        /// </summary>
        private void Swallow(PhysicalObject otherObject, int otherChunk)
        {
            if (swallowCounter <= 0)
            {
                Creature grabbedCreature = grasps[0]?.grabbed as Creature;
                if (grabbedCreature != null)
                {
                    grasps[0].Release();

                    if (grabbedCreature is Player)
                    {
                        grabbedCreature.Die();
                    }

                    otherObject.Destroy();
                }
                else
                {
                    grasps[0].Release();
                    room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, firstChunk.pos);
                }
            }
        }

        /// <summary>
        /// After the base placement, moves the chunk 5 pixels back into the exit with a random unit
        /// offset and gives it speed 5 along the exit direction. It hops out, enters crawl mode,
        /// and sets an 80-tick shortcutDelay so that Act will not take a shortcut again at once.
        /// </summary>
        public override void SpitOutOfShortCut(IntVector2 pos, Room newRoom, bool spitOutAllSticks)
        {
            base.SpitOutOfShortCut(pos, newRoom, spitOutAllSticks);
            Vector2 dir = Custom.IntVector2ToVector2(newRoom.ShorcutEntranceHoleDirection(pos));
            for (int i = 0; i < bodyChunks.Length; i++)
            {
                // With only chunk 0, the offset is 5 pixels; the 10-pixel case applies to a chunk
                // at index 1.
                bodyChunks[i].pos = newRoom.MiddleOfTile(pos) - dir * ((i != 1) ? 5f : 10f) + Custom.DegToVec(UnityEngine.Random.value * 360f);
                bodyChunks[i].lastPos = newRoom.MiddleOfTile(pos);
                bodyChunks[i].vel = dir * 5f;
            }

            // Hop runs before crawl mode is set, so the exit hop is not blocked by tunnel mode.
            Hop(this.firstChunk.pos, this.firstChunk.pos + new Vector2(dir.x * 10f, dir.y));
            this.tunnelCrawlingMode = true;
            this.shortcutDelay = 80;
            if (graphicsModule != null)
            {
                graphicsModule.Reset();
            }
        }

        /// <summary>
        /// Spawns gelNum gel items of the type colour, falling back to brown gel for any other
        /// type, such as Large. It places each within 15 pixels of the slime at rest and then
        /// destroys the slime.
        /// </summary>
        public void Disintegrate()
        {
            for (int i = 0; i < gelNum; i++)
            {
                AbstractConsumable abstractGel = new AbstractConsumable(room.world, GelFisob.Gel, null, abstractCreature.pos, room.game.GetNewID(), -1, -1, null);

                room.abstractRoom.AddEntity(abstractGel);
                // The realized object is assigned before RealizeInRoom.
                if (creatureType == "Green Slime")
                    abstractGel.realizedObject = new GreenGel(abstractGel);
                else if (creatureType == "Yellow Slime")
                    abstractGel.realizedObject = new YellowGel(abstractGel);
                else if (creatureType == "Pink Slime")
                    abstractGel.realizedObject = new PinkGel(abstractGel);
                else if (creatureType == "Blue Slime")
                    abstractGel.realizedObject = new BlueGel(abstractGel);
                else if (creatureType == "Red Slime")
                    abstractGel.realizedObject = new RedGel(abstractGel);
                else
                    abstractGel.realizedObject = new BrownGel(abstractGel);

                abstractGel.RealizeInRoom();
                // Logs a message and plays a sound when realization left no object or no first
                // chunk.
                if (abstractGel.realizedObject == null)
                {
                    Debug.Log("realizedObject is null");
                    room.PlaySound(SoundID.Fly_Caught, firstChunk.pos);
                }

                if (abstractGel.realizedObject != null && abstractGel.realizedObject.firstChunk == null)
                {
                    Debug.Log("firstChunk is null");
                    room.PlaySound(SoundID.Fire_Spear_Explode, firstChunk.pos);
                }

                // Scatters each gel within 15 pixels of the slime's centre and clears its
                // velocity.
                abstractGel.realizedObject.firstChunk.pos = base.bodyChunks[0].pos + Custom.RNV() * UnityEngine.Random.value * 15f;
                abstractGel.realizedObject.firstChunk.vel *= 0f;
            }
            Destroy();
        }

        /// <summary>
        /// Kills the slime, drops its grasps, then explodes it or shrinks it to 70% size. Every
        /// type except Small and Poison then breaks into gel, unless it is held while inside a
        /// shortcut.
        /// </summary>
        public override void Die()
        {
            base.Die();
            LoseAllGrasps();
            if (canExplode)
            {
                Explode();
            }
            else
            {
                this.bodySize = orig_bodySize * 0.7f;

                if (creatureType != "Small Slime" && creatureType != "Poison Slime")
                {
                    if (grabbedBy.Count > 0 && inShortcut)
                        return;
                    Disintegrate();
                }
            }
        }
    }
}
