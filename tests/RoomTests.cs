/*
 * Tests how slimes are named in world files and dev tools and how they behave in a room: AI
 * behaviours, movement, hop timing, hunting, spitting and what each kind leaves when it dies.
 * Every test starts a room through Given.Room, which seeds the random generator (seed 1 by
 * default), so the frame counts and ranges asserted hold for that seed. Creatures are placed by
 * tile column on row 1 unless a row is given. Tests then advance with Host.Run or room.Update and
 * assert on public state fields.
 */
using System.Linq;
using Example;
using Fisobs.Core;
using RWCustom;
using UnityEngine;
using Xunit;

namespace Slimes.Tests;

public class WorldFileAndDevToolsTests
{
    [Fact]
    public void World_file_names_dev_map_and_tiles_come_from_the_critobs()
    {
        var room = Given.Room();
        // Names pair with the expected types by position: several spellings lead to SmallSlime,
        // and the unknown "xslm" gives null through the ?. operator.
        var names = new[] { "gslm", "yslm", "pslm", "bslm", "lslm", "rslm", "slm", "sslm", "smallslime", "poisonslime", "GreenSlime", "xslm" };
        Assert.Equal(
            new[] { "GreenSlime", "YellowSlime", "PinkSlime", "BlueSlime", "LargeSlime", "RedSlime", "SmallSlime", "SmallSlime", "SmallSlime", "PoisonSlime", "GreenSlime", null },
            names.Select(n => WorldLoader.CreatureTypeFromString(n)?.value));

        var green = Content.CritobFor(new CreatureTemplate.Type("GreenSlime"));
        // The green slime's dev-map name is "slm", while the large slime's is "lslm".
        Assert.Equal(("slm", new Color(0.1f, 0.8f, 0f)), (green.DevtoolsMapName(null), green.DevtoolsMapColor(null)));
        Assert.Equal(new[] { "LikesWater", "LikesOutside" }, green.DevtoolsRoomAttraction().Select(c => c.value));
        Assert.Equal("lslm", Content.CritobFor(new CreatureTemplate.Type("LargeSlime")).DevtoolsMapName(null));

        bool? entrance = null, floor = null;
        // At tile (0, 1) the critob sets the ref to true; at (8, 1) it leaves the ref null.
        green.TileIsAllowed(room.aimap, new IntVector2(0, 1), ref entrance);
        green.TileIsAllowed(room.aimap, new IntVector2(8, 1), ref floor);
        Assert.Equal((true, (bool?)null), (entrance, floor));
    }

    [Fact]
    public void Holding_b_with_dev_tools_on_flings_a_slime_toward_the_mouse()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "gslm", 10);
        room.game.devToolsActive = true;
        Input.mousePosition = new Vector3(500f, 30f, 0f);
        // Input is static and shared by every test, so the held key is cleared in finally. The
        // tests run one at a time, as Given sets, so no other test sees "b" while it is held.
        Input.keysHeld.Add("b");
        try
        {
            room.Update();
        }
        finally
        {
            Input.keysHeld.Clear();
        }
        // One room update with dev tools on and the mouse far to the right must give the slime
        // more than 12 units of x speed and set stun to exactly 12.
        Assert.True(slime.firstChunk.vel.x > 12f);
        Assert.Equal(12, slime.stun);
    }
}

public class SlimeBehaviourTests
{
    [Fact]
    public void A_green_slime_realized_in_a_room_hunts_the_slugcat_it_eats()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 20);
        var slime = Given.Spawn<Slime>(room, "gslm", 8);
        Assert.Same(slime, slime.AI.slime);

        // After 60 frames the slime, starting at column 8 with the slugcat at 20, must be hunting
        // it, heading for its abstract position, and more than 20 px right of where it started.
        Host.Run(room, 60);

        Assert.Equal(SlimeAI.Behavior.Hunt, slime.AI.behavior);
        Assert.Equal(slugcat.abstractCreature.pos, slime.abstractCreature.abstractAI.destination);
        Assert.True(slime.firstChunk.pos.x > room.MiddleOfTile(new IntVector2(8, 1)).x + 20f);
    }

    [Fact]
    public void Each_kind_is_realized_with_its_own_body()
    {
        var room = Given.Room();
        var kinds = new[] { "sslm", "poisonslime", "gslm", "yslm", "pslm", "bslm", "lslm", "rslm" };
        var slimes = kinds.Select((k, i) => Given.Spawn<Slime>(room, k, 2 + 3 * i, 6)).ToArray();
        // Each entry reads type, chunk mass, chunk radius, gel count, canSpit and canExplode. Each
        // kind is spawned on row 6 at column 2 + 3i, so the eighth kind, Red, stands at column 23.
        Assert.Equal(
            new[] { "Small Slime 0.2 4.5 1 False False", "Poison Slime 0.2 4.5 1 False False", "Green Slime 0.7 9 3 False False", "Yellow Slime 0.5 7.5 3 False False",
                "Pink Slime 0.5 7.5 3 False True", "Blue Slime 0.45 7.5 3 True False", "Large Slime 2 20 5 True False", "Red Slime 2.2 20 5 True True" },
            slimes.Select(s => $"{s.creatureType} {s.firstChunk.mass} {s.firstChunk.rad} {s.gelNum} {s.canSpit} {s.canExplode}"));
        // "poisonslime" is realized as the SmallSlime class as well.
        Assert.IsType<SmallSlime>(slimes[1]);
        Assert.All(slimes, s => Assert.NotNull(s.AI));
    }

    [Fact]
    public void A_slime_alone_idles_and_hops_about_its_floor()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "yslm", 12);

        // Alone for 300 frames, the slime stays Idle yet hops: the wall-jump sound plays and its
        // tile column moves off 12.
        Host.Run(room, 300);

        Assert.Equal(SlimeAI.Behavior.Idle, slime.AI.behavior);
        Assert.Contains(SoundID.Slugcat_Wall_Jump, room.soundsPlayed);
        Assert.NotEqual(12, slime.abstractCreature.pos.x);
    }

    [Fact]
    public void A_small_slime_beside_a_slugcat_fears_it_and_hops_away()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 15);
        var slime = Given.Spawn<Slime>(room, "sslm", 14);

        // The small slime starts one column from the slugcat and, after 400 frames, must be in
        // Fear and more than 100 px to its left.
        Host.Run(room, 400);

        Assert.Equal(SlimeAI.Behavior.Fear, slime.AI.behavior);
        Assert.True(slime.firstChunk.pos.x < slugcat.firstChunk.pos.x - 100f);
    }

    [Fact]
    public void A_slime_with_a_den_runs_to_it_before_the_rain()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "yslm", 10);
        // The den is at tile (29, 1) and the rain timer is set to 100 frames before the cycle
        // ends. Within 200 frames the slime must switch to EscapeRain, target the den and pass
        // column 14.
        slime.abstractCreature.spawnDen = room.GetWorldCoordinate(new IntVector2(29, 1));
        room.world.rainCycle.timer = room.world.rainCycle.cycleLength - 100;

        Host.Run(room, 200);

        Assert.Equal(SlimeAI.Behavior.EscapeRain, slime.AI.behavior);
        Assert.Equal(slime.abstractCreature.spawnDen, slime.abstractCreature.abstractAI.destination);
        Assert.True(slime.abstractCreature.pos.x > 14);
    }

    [Fact]
    public void A_slime_that_cannot_leave_its_tile_gets_unstuck()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "gslm", 3);
        // The idle goal at (3, 5) is set above the slime's tile. The countdown is far beyond the
        // 300 frames run here, so the goal stays in place.
        slime.AI.CurrentIdlePos = room.GetWorldCoordinate(new IntVector2(3, 5));
        slime.AI.idleBoredomCountdown = 10000;

        bool unstuck = false, left = false;
        // left counts only once GetUnstuck has been seen, so a move made before that state does
        // not pass the test.
        for (int i = 0; i < 300 && !left; i++)
        {
            Host.Run(room, 1);
            unstuck |= slime.AI.behavior == SlimeAI.Behavior.GetUnstuck;
            left = unstuck && slime.abstractCreature.pos.x != 3;
        }

        Assert.True(left);
    }

    [Fact]
    public void A_slime_crawls_through_the_corridor_and_travels_through_a_shortcut()
    {
        var room = Given.Room();
        var crawler = Given.Spawn<Slime>(room, "gslm", 5);
        // A goal at column 1 makes the slime, starting at 5, go into tunnel crawling within 5
        // frames and reach a column below 3 within 100 more.
        crawler.AI.CurrentIdlePos = room.GetWorldCoordinate(new IntVector2(1, 1));
        crawler.AI.idleBoredomCountdown = 10000;
        Host.Run(room, 5);
        Assert.True(crawler.tunnelCrawlingMode);
        Host.Run(room, 100);
        Assert.True(crawler.abstractCreature.pos.x < 3);

        // The traveller is set in a new room at column 0, the tile that TileIsAllowed marks as an
        // entrance. It must enter the shortcut within 3 frames and come out in the same room at
        // columns 27 to 29.
        room = Given.Room();
        var traveller = Given.Spawn<Slime>(room, "yslm", 0);
        traveller.AI.CurrentIdlePos = room.GetWorldCoordinate(new IntVector2(27, 1));
        traveller.AI.idleBoredomCountdown = 10000;
        Host.Run(room, 3);
        Assert.True(traveller.inShortcut);
        Host.Run(room, 20);
        Assert.Same(room, traveller.room);
        Assert.InRange(traveller.abstractCreature.pos.x, 27, 29);
        Assert.InRange(traveller.shortcutDelay, 75, 79);
    }

    [Fact]
    public void Hop_delay_grows_with_calm_and_wounds_and_halves_for_red()
    {
        var room = Given.Room();
        var calm = Given.Spawn<Slime>(room, "gslm", 8);
        var afraid = Given.Spawn<Slime>(room, "gslm", 12);
        afraid.AI.fearCounter = 1f;
        var wounded = Given.Spawn<Slime>(room, "gslm", 16);
        ((HealthState)wounded.State).health = 0.5f;
        // Worked values from the asserts: calm gives 90, and a full fearCounter halves it to 45.
        // Half health raises it to 150, and a red slime at the same health gets half of that, 75.
        var red = Given.Spawn<Slime>(room, "rslm", 22);
        ((HealthState)red.State).health = 0.5f;

        room.Update();

        Assert.Equal((90, 45, 150, 75), (calm.maxJumpCounter, afraid.maxJumpCounter, wounded.maxJumpCounter, red.maxJumpCounter));
    }

    [Fact]
    public void A_hop_toward_a_far_goal_is_capped_at_the_jump_speed()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "gslm", 8);
        room.Update();
        // A long time since the last hop means Hop is not held back. The goal lies 1000 px away,
        // but the resulting speed must stay between 1 and maxJumpSpeed, with 0.01 allowed for
        // rounding.
        slime.timeSinceHop = 1000;
        slime.firstChunk.vel = Vector2.zero;

        slime.Hop(slime.firstChunk.pos, slime.firstChunk.pos + new Vector2(1000f, 0f));

        Assert.InRange(slime.firstChunk.vel.magnitude, 1f, slime.maxJumpSpeed + 0.01f);
    }

    [Fact]
    public void Ground_is_solid_or_a_platform_unless_it_goes_through_floors()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "gslm", 8);
        // The point is 10 px above the middle of tile (12, 5), which the test treats as a
        // platform. Tile (8, 1) counts as ground and (8, 7) does not.
        var onPlatform = room.MiddleOfTile(new IntVector2(12, 5)) + new Vector2(0f, 10f);

        Assert.True(slime.CheckOnGround(room.MiddleOfTile(new IntVector2(8, 1))));
        Assert.False(slime.CheckOnGround(room.MiddleOfTile(new IntVector2(8, 7))));
        Assert.True(slime.CheckOnGround(onPlatform));
        slime.GoThroughFloors = true;
        Assert.False(slime.CheckOnGround(onPlatform));
    }

    [Fact]
    public void A_hunt_goes_on_while_prey_is_left_and_ends_with_a_fresh_idle_countdown()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 24);
        var slime = Given.Spawn<Slime>(room, "gslm", 8);
        Host.Run(room, 3);
        Assert.Equal(SlimeAI.Behavior.Hunt, slime.AI.behavior);

        // Even at intensity 0.01 an Eats relationship keeps the hunt going for the next frame.
        slime.Template.relationships[CreatureTemplate.Type.Slugcat] = new(CreatureTemplate.Relationship.Type.Eats, 0.01f);
        Host.Run(room, 1);
        Assert.Equal(SlimeAI.Behavior.Hunt, slime.AI.behavior);

        slugcat.Destroy();
        // When the prey is gone the hunt ends: the countdown set to 7 is replaced by a fresh 120
        // and the slime goes back to Idle.
        slime.AI.idleBoredomCountdown = 7;
        Host.Run(room, 1);
        Assert.Equal((SlimeAI.Behavior.Idle, 120), (slime.AI.behavior, slime.AI.idleBoredomCountdown));
    }
}

public class HuntingTests
{
    [Fact]
    public void A_green_slime_catches_the_slugcat_it_touches_and_swallows_it()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 14);
        var slime = Given.Spawn<Slime>(room, "gslm", 10);

        bool held = false;
        for (int i = 0; i < 1000 && !slugcat.dead; i++)
        {
            Host.Run(room, 1);
            // held is gathered over all frames because the grasp is empty again once the slugcat
            // is swallowed, as the final asserts show.
            held |= slime.grasps[0]?.grabbed == slugcat;
        }

        Assert.True(held);
        Assert.True(slugcat.dead);
        Assert.True(slugcat.slatedForDeletion);
        Assert.Null(slime.grasps[0]);
    }

    /// <summary>
    /// Puts the prey at column 20 and the slime at 8, runs two frames until the slime is hunting,
    /// and then moves the prey onto the slime's chunk so that a direct Collide call can grab it.
    /// </summary>
    static (Slime slime, Creature prey) Hunting(string kind, string preyName)
    {
        var room = Given.Room();
        var prey = Given.Spawn<Creature>(room, preyName, 20);
        var slime = Given.Spawn<Slime>(room, kind, 8);
        Host.Run(room, 2);
        Assert.Equal(SlimeAI.Behavior.Hunt, slime.AI.behavior);
        prey.firstChunk.pos = slime.firstChunk.pos;
        return (slime, prey);
    }

    [Fact]
    public void The_swallow_timer_is_shorter_for_unconscious_prey_and_other_prey_is_destroyed()
    {
        var (slime, prey) = Hunting("gslm", "LanternMouse");
        slime.Collide(prey, 0, 0);
        // A conscious mouse gives a swallow timer of 50 to 64 and a regrab cooldown of 60.
        Assert.InRange(slime.swallowCounter, 50, 64);
        Assert.Equal(60, slime.grabCD);

        (slime, prey) = Hunting("gslm", "LanternMouse");
        prey.Stun(200);
        slime.Collide(prey, 0, 0);
        // With the prey stunned, the timer falls to 25 to 39. Forty frames later the mouse is
        // removed from the room but never marked dead.
        Assert.InRange(slime.swallowCounter, 25, 39);
        Host.Run(slime.room, 40);
        Assert.True(prey.slatedForDeletion);
        Assert.False(prey.dead);
    }

    [Fact]
    public void Below_half_health_the_regrab_cooldown_is_replaced()
    {
        var (red, prey) = Hunting("rslm", "Slugcat");
        red.Collide(prey, 0, 0);
        // At full health a red slime's cooldown is 30. At 0.4 health it becomes 90 for red, and 45
        // for green, whose full-health value is 60.
        Assert.Equal(30, red.grabCD);

        (red, prey) = Hunting("rslm", "Slugcat");
        ((HealthState)red.State).health = 0.4f;
        red.Collide(prey, 0, 0);
        Assert.Equal(90, red.grabCD);

        var (green, mouse) = Hunting("gslm", "LanternMouse");
        ((HealthState)green.State).health = 0.4f;
        green.Collide(mouse, 0, 0);
        Assert.Equal(45, green.grabCD);
    }

    [Fact]
    public void A_blue_slime_spits_aimed_bursts_then_waits_its_long_cooldown()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 22);
        var slime = Given.Spawn<Slime>(room, "bslm", 6);

        int shots = 0;
        for (int i = 0; i < 400 && shots < 2; i++)
        {
            Host.Run(room, 1);
            // A spit counts as fired on the frame where pos still equals lastPos. Vector2 ==
            // allows a gap under 1E-05.
            var fired = room.updateList.OfType<SlimeSpit>().Where(s => s.pos == s.lastPos).ToArray();
            foreach (var spit in fired)
            {
                shots++;
                var target = slime.AI.aimForChunk.pos;
                // Each shot's velocity must be the unit direction to the AI's aimed chunk times
                // 44, within 0.01.
                Assert.True(Vector2.Distance(Custom.DirVec(spit.pos, target) * 44f, spit.vel) < 0.01f);
                if (shots == 1)
                    Assert.Equal((1, 15), (slime.spitTimes, slime.spitCount));
            }
        }

        // After the first shot, spitTimes is 1 and the next spit comes in 15 frames. After the
        // second, spitTimes is back to 0 and the wait is between 120 and 239.
        Assert.Equal((2, 0), (shots, slime.spitTimes));
        Assert.InRange(slime.spitCount, 120, 239);
    }

    [Fact]
    public void A_spitting_slime_keeps_hunting_prey_that_is_no_longer_realized()
    {
        var (slime, slugcat) = Hunting("bslm", "Slugcat");
        // Clearing room and realizedObject leaves the slugcat only as an abstract creature. The
        // slime must still hunt and head for that abstract position.
        slugcat.room = null;
        slugcat.abstractCreature.realizedObject = null;
        Host.Run(slime.room, 30);

        Assert.Equal(SlimeAI.Behavior.Hunt, slime.AI.behavior);
        Assert.Equal(slugcat.abstractCreature.pos, slime.abstractCreature.abstractAI.destination);
    }

    [Fact]
    public void A_blue_slime_stuns_a_slugcat_with_its_spit_before_it_reaches_it()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 14);
        var slime = Given.Spawn<Slime>(room, "bslm", 6);

        SlimeSpit first = null;
        for (int i = 0; i < 200 && slugcat.Consious; i++)
        {
            Host.Run(room, 1);
            // Keeps the first spit seen so that, once the slugcat is unconscious, the test can
            // check that the spit has left the room.
            first ??= room.updateList.OfType<SlimeSpit>().FirstOrDefault();
        }

        Assert.False(slugcat.Consious);
        // The slugcat must be knocked out while still more than 100 px away and without being
        // grabbed.
        Assert.True(Vector2.Distance(slime.firstChunk.pos, slugcat.firstChunk.pos) > 100f);
        Assert.Null(slime.grasps[0]);
        Assert.DoesNotContain(first, room.updateList);
    }
}

public class DeathTests
{
    [Fact]
    public void A_green_slime_breaks_into_three_green_gels()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "gslm", 8);
        room.Update();

        slime.Die();
        room.Update();

        Assert.DoesNotContain(slime, room.updateList);
        // The slime leaves the update list and three green gels take its place, matching gelNum 3
        // from the body table.
        Assert.Equal(3, room.updateList.OfType<GreenGel>().Count());
    }

    [Fact]
    public void Pink_and_red_slimes_explode_large_ones_leave_brown_gel_and_small_ones_their_body()
    {
        var room = Given.Room();
        var pink = Given.Spawn<Slime>(room, "pslm", 4);
        var red = Given.Spawn<Slime>(room, "rslm", 10);
        var large = Given.Spawn<Slime>(room, "lslm", 16);
        var small = Given.Spawn<Slime>(room, "sslm", 22);
        room.Update();

        foreach (var slime in new[] { pink, red, large, small })
            slime.Die();
        room.Update();

        // Two explosions, with damage 1.5 and 3, in that order. Four explosion lights and two each
        // of spikes and shock waves.
        Assert.Equal(new[] { 1.5f, 3f }, room.updateList.OfType<Explosion>().Select(e => e.damage));
        Assert.Equal(4, room.updateList.OfType<Explosion.ExplosionLight>().Count());
        Assert.Equal((2, 2), (room.updateList.OfType<ExplosionSpikes>().Count(), room.updateList.OfType<ShockWave>().Count()));
        Assert.Contains(SoundID.Bomb_Explode, room.soundsPlayed);
        // Five brown gels, matching the large slime's gelNum of 5. The dead small slime stays as
        // the only creature in the room.
        Assert.Equal(5, room.updateList.OfType<BrownGel>().Count());
        Assert.Equal(new Creature[] { small }, room.updateList.OfType<Creature>());
        Assert.True(small.dead);
    }
}
