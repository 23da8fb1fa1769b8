/*
 * Tests the slime plugin's registration and the creature templates and relationships it produces
 * when the world starts. The first test checks that the plugin loader holds exactly one plugin,
 * and reads the registered critobs and fisobs, with their unlocks, icons and costs, from
 * `Content`. The other tests call `Host.StartRoom` first and then read the templates from
 * `StaticWorld`. The last test turns MoreSlugcats on and restarts, then resets the flag in a
 * finally block so later tests run with it off.
 */
using System.Linq;
using BepInEx.Bootstrap;
using Example;
using Fisobs.Core;
using Fisobs.Creatures;
using MoreSlugcats;
using Xunit;

namespace Slimes.Tests;

public class StartTests
{
    /// <summary>
    /// Builds a creature type from its name, so modded slime types can be named without an enum
    /// member.
    /// </summary>
    static CreatureTemplate.Type Type(string name) => new(name);

    /// <summary>
    /// Returns how the template for `from` regards the creature type `to`.
    /// </summary>
    static CreatureTemplate.Relationship Relation(string from, CreatureTemplate.Type to) =>
        StaticWorld.GetCreatureTemplate(Type(from)).CreatureRelationship(StaticWorld.GetCreatureTemplate(to));

    [Fact]
    public void Plugin_loaded_from_the_plugins_folder_registers_every_critob_and_the_gel()
    {
        Assert.Equal("Plugin", Assert.Single(Chainloader.Plugins).GetType().Name);
        // The comparison is ordered, so this also fixes the registration order of the eight slime
        // critobs.
        Assert.Equal(
            new[] { "Small Slime", "Green Slime", "Yellow Slime", "Pink Slime", "Blue Slime", "Large Slime", "Red Slime", "Poison Slime" },
            Content.Critobs.Select(c => c.CreatureName));
        Assert.Equal("Gel", Assert.Single(Content.Fisobs).Type.value);

        var small = Content.CritobFor(Type("SmallSlime"));
        var unlock = Assert.Single(small.SandboxUnlocks);
        // The small slime's single unlock is worth no kill score and hangs under the Slugcat
        // unlock.
        Assert.Equal((0, MultiplayerUnlocks.SandboxUnlockID.Slugcat), (unlock.KillScore.Value, unlock.Parent));
        Assert.Equal("icon_SmallSlime", ((SimpleIcon)small.Icon).ElementName);
        Assert.Equal((0.2f, 0.4f), (small.SandboxPerformanceCost.Linear, small.SandboxPerformanceCost.Exponential));

        var red = Content.CritobFor(Type("RedSlime"));
        Assert.Equal((20, ShelterDanger.Hostile, 120f), (red.SandboxUnlocks[0].KillScore.Value, red.ShelterDanger, red.LoadedPerformanceCost));
        // The green slime's unlock has no parent, unlike the small slime's.
        Assert.Null(Content.CritobFor(Type("GreenSlime")).SandboxUnlocks[0].Parent);
    }

    [Fact]
    public void World_start_makes_each_template_from_its_formula_and_overrides_and_sets_both_sides_of_relationships()
    {
        Host.StartRoom();
        var green = StaticWorld.GetCreatureTemplate(Type("GreenSlime"));
        Assert.True(green.AI);
        Assert.Equal((1.3f, 3f, 1.2f, 5f), (green.instantDeathDamageLimit, green.baseDamageResistance, green.baseStunResistance, green.damageResistances[Creature.DamageType.Blunt]));
        Assert.Equal((3f, CreatureTemplate.Type.GreenLizard), (green.pathingPreferencesTiles["Corridor"].resistance, green.preBakedPathingAncestor));
        Assert.Equal((1f, 0.6f, 1, 800f), (green.bodySize, green.dangerousToPlayer, green.grasps, green.visualRadius));
        Assert.True(StaticWorld.GetCreatureTemplate(Type("SmallSlime")).smallCreature);

        // The pair is checked from both sides: the green slime eats slugcats at 0.6, and slugcats
        // fear it at 0.8.
        Assert.Equal(new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.6f), Relation("GreenSlime", CreatureTemplate.Type.Slugcat));
        Assert.Equal(new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 0.8f), Relation("Slugcat", Type("GreenSlime")));
        Assert.Equal(new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0.25f), Relation("GreenSlime", CreatureTemplate.Type.Overseer));
    }

    [Fact]
    public void A_later_relationship_for_the_same_pair_overrides_the_quantified_loop()
    {
        Host.StartRoom();
        // Flies are prey for the small slime yet ignore it, so a specific pair setting wins over
        // the general one.
        Assert.Equal(CreatureTemplate.Relationship.Type.Eats, Relation("SmallSlime", CreatureTemplate.Type.Fly).type);
        Assert.Equal(CreatureTemplate.Relationship.Type.Ignores, Relation("Fly", Type("SmallSlime")).type);
        // Spiders fear pink slimes but leeches ignore them, which shows per-creature overrides on
        // the same target.
        Assert.Equal(CreatureTemplate.Relationship.Type.Afraid, Relation("Spider", Type("PinkSlime")).type);
        Assert.Equal(CreatureTemplate.Relationship.Type.Ignores, Relation("Leech", Type("PinkSlime")).type);
    }

    [Fact]
    public void MoreSlugcats_pathing_and_relationships_are_used_only_while_it_is_on()
    {
        try
        {
            Host.StartRoom();
            // With MoreSlugcats off, no relationship toward `SlugNPC` is created at all.
            Assert.DoesNotContain(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, StaticWorld.GetCreatureTemplate(Type("GreenSlime")).relationships.Keys);
            ModManager.MSC = true;
            // Starting again after setting the flag is needed for the templates to be rebuilt with
            // MoreSlugcats content.
            Host.StartRoom();
            Assert.Equal(MoreSlugcatsEnums.CreatureTemplateType.Yeek, StaticWorld.GetCreatureTemplate(Type("SmallSlime")).preBakedPathingAncestor);
            Assert.Equal(new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.6f), Relation("GreenSlime", MoreSlugcatsEnums.CreatureTemplateType.SlugNPC));
            Assert.Equal(CreatureTemplate.Relationship.Type.Afraid, Relation("SlugNPC", Type("GreenSlime")).type);
        }
        finally
        {
            // Resetting here keeps a failed assertion from leaving MoreSlugcats on for other
            // tests.
            ModManager.MSC = false;
        }
    }
}
