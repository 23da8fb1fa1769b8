/*
 * Tests how a slugcat grabs, bites and digests slimes, and what poison slimes do to it. Each test
 * builds a fresh room with the `Given` helpers and spawns its creatures there. It then drives the
 * player's grab and bite methods directly and checks creature state, food points, the sounds the
 * room recorded and what was added to its update list.
 */
using System.Linq;
using MoreSlugcats;
using Xunit;

namespace Slimes.Tests;

public class SlugcatTests
{
    /// <summary>
    /// Asserts that the grab succeeds, so a later failed bite can't be blamed on a missed grab.
    /// Three bites are what the first test shows it takes to finish a small slime.
    /// </summary>
    static void Eat(Player slugcat, Creature slime)
    {
        Assert.True(slugcat.SlugcatGrab(slime));
        for (int i = 0; i < 3; i++)
            slugcat.BiteEdibleObject(true);
    }

    [Fact]
    public void A_slugcat_eats_a_small_slime_held_in_one_hand_in_three_bites()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 10);
        var slime = Given.Spawn<SmallSlime>(room, "sslm", 12);

        Assert.True(slugcat.SlugcatGrab(slime));
        Assert.Null(slugcat.grasps[1]);
        slugcat.BiteEdibleObject(true);
        Assert.True(slime.dead);
        // The first bite kills the slime but gives no food yet. The 4 quarter points arrive only
        // on the final bite, which also empties the hand and marks the slime for deletion.
        Assert.Equal((2, 0), (slime.BitesLeft, slugcat.quarterFoodPoints));
        slugcat.BiteEdibleObject(true);
        slugcat.BiteEdibleObject(true);

        Assert.Equal(new[] { SoundID.Slugcat_Bite_Water_Nut, SoundID.Slugcat_Bite_Water_Nut, SoundID.Slugcat_Eat_Water_Nut }, room.soundsPlayed);
        Assert.Equal(4, slugcat.quarterFoodPoints);
        Assert.Null(slugcat.grasps[0]);
        Assert.True(slime.slatedForDeletion);
    }

    [Fact]
    public void Grabability_follows_the_kind_and_whether_it_lives_and_a_Saint_loses_food()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 1);
        var kinds = new[] { "sslm", "poisonslime", "gslm", "bslm", "yslm", "pslm", "lslm", "rslm" };
        // Each slime gets its own spawn value of 3 + 3·i, so the "gslm" at index 2 gets 9.
        var slimes = kinds.Select((k, i) => Given.Spawn<Slime>(room, k, 3 + 3 * i)).ToArray();
        Assert.Equal(
            new[] { "OneHand", "OneHand", "CantGrab", "CantGrab", "TwoHands", "TwoHands", "CantGrab", "CantGrab" },
            slimes.Select(s => slugcat.Grabability(s).value));

        // Killing the two living "CantGrab" kinds changes their grabability: "gslm" becomes
        // two-handed and "lslm" can only be dragged.
        slimes[2].State.alive = false;
        slimes[6].State.alive = false;
        Assert.Equal(("TwoHands", "Drag"), (slugcat.Grabability(slimes[2]).value, slugcat.Grabability(slimes[6]).value));
        Assert.True(slugcat.SlugcatGrab(slimes[2]));
        // A two-handed grab puts the same grasp object in both hand slots.
        Assert.Same(slugcat.grasps[0], slugcat.grasps[1]);

        var saint = Given.Slugcat(room, 28);
        saint.SlugCatClass = MoreSlugcatsEnums.SlugcatStatsName.Saint;
        // The same three-bite meal that gives an ordinary slugcat 4 quarter points leaves a Saint
        // at -1.
        Eat(saint, slimes[0]);
        Assert.Equal(-1, saint.quarterFoodPoints);
    }

    [Fact]
    public void A_poison_slime_stuns_and_spasms_the_slugcat_and_kills_a_slugpup_that_rolls_high()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 10);
        Eat(slugcat, Given.Spawn<SmallSlime>(room, "poisonslime", 12));
        var spasmer = Assert.Single(room.updateList.OfType<CreatureSpasmer>());
        Assert.InRange(slugcat.stun, 120, 176);
        // The spasm lasts three quarters of the stun, with integer division: a stun of 150 gives
        // 150/4 = 37, times 3 = 111.
        Assert.Equal((slugcat, false, slugcat.stun / 4 * 3), (spasmer.crit, spasmer.allowDead, spasmer.duration));
        Assert.False(slugcat.dead);

        // A separate room keeps the single-spasmer check below limited to the pup's own poisoning.
        room = Given.Room(3);
        var pup = Given.Slugcat(room, 10);
        pup.isSlugpup = true;
        Eat(pup, Given.Spawn<SmallSlime>(room, "poisonslime", 12));
        spasmer = Assert.Single(room.updateList.OfType<CreatureSpasmer>());
        Assert.True(pup.dead);
        Assert.True(spasmer.allowDead);
        Assert.InRange(spasmer.duration / 3, 82, 88);
        // For a pup the stun is derived from the spasm instead. A duration of 255 gives 255/3 =
        // 85, and the stun is 85·4 = 340.
        Assert.Equal(spasmer.duration / 3 * 4, pup.stun);
    }
}
