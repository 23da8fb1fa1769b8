/*
 * Defines a green slime creature through the Fisobs Critob API. The constructor sets its icon,
 * performance costs, shelter rating, display name and sandbox unlock. CreateTemplate builds its
 * movement and combat stats, and EstablishRelationships sets which creatures it hunts, fears or is
 * hunted by. CreateRealizedCreature and CreateRealizedAI turn an abstract creature into a live
 * Slime driven by SlimeAI. The static GreenSlime type is the key that ties the template, the
 * relationships and the unlock together. Every MoreSlugcats type it references is used only when
 * ModManager.MSC is set.
 */
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Properties;
using Fisobs.Sandbox;
using RWCustom;
using System.Collections.Generic;
using UnityEngine;
namespace Slimes;
internal sealed class GreenSlimeCritob : Critob
{
    /// <summary>
    /// Creature type key used by the base constructor and by the Relationships table; the true
    /// argument registers the new ExtEnum value under this name.
    /// </summary>
    public static readonly CreatureTemplate.Type GreenSlime = new("GreenSlime", true);
    /// <summary>
    /// Sandbox unlock ID, tied to this creature by the RegisterUnlock call in the constructor.
    /// </summary>
    public static readonly MultiplayerUnlocks.SandboxUnlockID GreenSlimeUnlock = new("GreenSlime", true);
    public GreenSlimeCritob() : base(GreenSlime)
    {
        // Tinted with the same colour that DevtoolsMapColor returns, so the icon and the dev map
        // marker match.
        Icon = new SimpleIcon("icon_GreenSlime", new Color(0.1f, 0.8f, 0f));
        LoadedPerformanceCost = 40f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.4f, 0.4f);
        ShelterDanger = Fisobs.Creatures.ShelterDanger.Safe;
        CreatureName = "Green Slime";
        // Kill score of 6 is a configurable default rather than a fixed value; the yellow slime
        // uses 3.
        RegisterUnlock(KillScore.Configurable(6), GreenSlimeUnlock);
    }
    public override CreatureTemplate CreateTemplate()
    {
        // The formula starts from Ignores at intensity 0.25 toward every creature, and
        // EstablishRelationships then replaces that for specific types.
        CreatureTemplate template = new CreatureFormula(this)
        {
            DefaultRelationship = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0.25f),
            HasAI = true,
            InstantDeathDamage = 1.3f,
            Pathing = PreBakedPathing.Ancestral(ModManager.MSC ? MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Yeek : CreatureTemplate.Type.GreenLizard),
            TileResistances = new TileResist
            {
                Air = new PathCost(1f, PathCost.Legality.Allowed),
                OffScreen = new PathCost(1f, PathCost.Legality.Allowed),
                Floor = new PathCost(1f, PathCost.Legality.Allowed),
                Wall = new PathCost(1f, PathCost.Legality.Allowed),
                Ceiling = new PathCost(1f, PathCost.Legality.Allowed),
                Corridor = new PathCost(3f, PathCost.Legality.Allowed),
            },
            ConnectionResistances = new ConnectionResist
            {
                Standard = new PathCost(1f, PathCost.Legality.Allowed),
                OpenDiagonal = new PathCost(1f, PathCost.Legality.Allowed),
                ShortCut = new PathCost(1f, PathCost.Legality.Allowed),
                NPCTransportation = new PathCost(1f, PathCost.Legality.Allowed),
                OffScreenMovement = new PathCost(1f, PathCost.Legality.Allowed),
                BetweenRooms = new PathCost(1f, PathCost.Legality.Allowed),
            },
            DamageResistances = new AttackResist { Base = 3f, Explosion = 0.5f, Blunt = 5f },
            StunResistances = new AttackResist { Base = 1.2f, Explosion = 0.5f, Blunt = 5f }
        }.IntoTemplate();
        // These fields are not covered by CreatureFormula, so they are written directly onto the
        // built template.
        template.offScreenSpeed = 0.1f;
        template.abstractedLaziness = 200;
        // Chance used when the creature is abstracted to decide whether it wanders into another
        // room.
        template.roamBetweenRoomsChance = 0.07f;
        template.bodySize = 1f;
        template.stowFoodInDen = true;
        template.shortcutSegments = 2;
        template.grasps = 1;
        template.visualRadius = 800f;
        template.movementBasedVision = 0.65f;
        template.communityInfluence = 0.1f;
        // It can travel in air and along the water surface; waterPathingResistance of 2 makes
        // water routes cost twice as much as others.
        template.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
        template.waterPathingResistance = 2f;
        template.canFly = false;
        template.meatPoints = 3;
        // Weighting of how much danger it poses to the player; the yellow slime sets 0.
        template.dangerousToPlayer = 0.6f;
        return template;
    }
    public override void EstablishRelationships()
    {
        // Relationships are collected here and keyed to the GreenSlime type.
        Relationships relationships = new(GreenSlime);
        foreach (CreatureTemplate template in StaticWorld.creatureTemplates)
        {
            // Quantified templates get a mutual ignore in both directions. Since this loop runs
            // before the specific calls below, any quantified type listed there has its specific
            // relationship set afterwards.
            if (template.quantified)
            {
                relationships.Ignores(template.type);
                relationships.IgnoredBy(template.type);
            }
        }
        // Eats values are intensities from 0 to 1: lantern mice, small centipedes, vulture grubs
        // and hazers (0.8) are preferred prey over leeches (0.1).
        relationships.Eats(CreatureTemplate.Type.Slugcat, 0.6f);
        relationships.Eats(CreatureTemplate.Type.Scavenger, 0.6f);
        relationships.Eats(CreatureTemplate.Type.LizardTemplate, 0.7f);
        relationships.Eats(CreatureTemplate.Type.BigSpider, 0.5f);
        relationships.Eats(CreatureTemplate.Type.SpitterSpider, 0.5f);
        relationships.Eats(CreatureTemplate.Type.Salamander, 0.7f);
        relationships.Eats(CreatureTemplate.Type.LanternMouse, 0.8f);
        relationships.Eats(CreatureTemplate.Type.TubeWorm, 0.5f);
        relationships.Eats(CreatureTemplate.Type.DropBug, 0.5f);
        relationships.Eats(CreatureTemplate.Type.JetFish, 0.3f);
        relationships.Eats(CreatureTemplate.Type.SmallCentipede, 0.8f);
        relationships.Eats(CreatureTemplate.Type.VultureGrub, 0.8f);
        relationships.Eats(CreatureTemplate.Type.EggBug, 0.5f);
        relationships.Eats(CreatureTemplate.Type.Hazer, 0.8f);
        relationships.Eats(CreatureTemplate.Type.Leech, 0.1f);
        relationships.Eats(CreatureTemplate.Type.SeaLeech, 0.1f);
        // The only Intimidates entry; it is one-sided and sets how this slime treats CicadaA.
        relationships.Intimidates(CreatureTemplate.Type.CicadaA, 0.3f);
        // EatenBy sets the reverse direction, so lizards and salamanders treat this slime as prey
        // at 0.8.
        relationships.EatenBy(CreatureTemplate.Type.LizardTemplate, 0.8f);
        relationships.EatenBy(CreatureTemplate.Type.Salamander, 0.8f);
        relationships.EatenBy(CreatureTemplate.Type.SpitterSpider, 0.6f);
        relationships.EatenBy(CreatureTemplate.Type.DropBug, 1f);
        relationships.EatenBy(CreatureTemplate.Type.Vulture, 0.3f);
        relationships.EatenBy(CreatureTemplate.Type.KingVulture, 0.3f);
        // Fear ranges from 0.7 for Vulture up to 1 for the largest predators.
        relationships.Fears(CreatureTemplate.Type.BrotherLongLegs, 1f);
        relationships.Fears(CreatureTemplate.Type.DaddyLongLegs, 1f);
        relationships.Fears(CreatureTemplate.Type.Vulture, 0.7f);
        relationships.Fears(CreatureTemplate.Type.KingVulture, 0.9f);
        relationships.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);
        relationships.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);
        relationships.Fears(CreatureTemplate.Type.MirosBird, 1f);
        relationships.Fears(CreatureTemplate.Type.BigEel, 1f);
        // FearedBy makes these creatures fear the slime, with Slugcat the most wary at 0.8.
        relationships.FearedBy(CreatureTemplate.Type.Spider, 0.6f);
        relationships.FearedBy(CreatureTemplate.Type.BigSpider, 0.6f);
        relationships.FearedBy(CreatureTemplate.Type.Scavenger, 0.4f);
        relationships.FearedBy(CreatureTemplate.Type.Slugcat, 0.8f);
        // Each type in this block exists only with MoreSlugcats, so every call referencing one is
        // guarded by the same flag.
        if (ModManager.MSC)
        {
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.6f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.6f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.6f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.7f);
            relationships.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 0.3f);
            relationships.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.6f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);
            relationships.FearedBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.4f);
            relationships.FearedBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.4f);
            relationships.FearedBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.8f);
        }
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        // Casts the already-realized creature to Slime, so CreateRealizedCreature must have
        // produced it first; any other Creature type throws InvalidCastException.
        return new SlimeAI(acrit, (Slime)acrit.realizedCreature);
    }

    public override Creature CreateRealizedCreature(AbstractCreature acrit)
    {
        // Realized body shared with the yellow slime; the template supplies the differences.
        return new Slime(acrit);
    }

    /// <summary>
    /// Leaves allowed unchanged, so the default rules decide each movement connection.
    /// </summary>
    public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
    {
    }
    public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
    {
        // Shortcut entrance tiles are forced to allowed = true, letting the creature enter
        // shortcuts. Any other tile keeps whatever value came in, including null.
        allowed = (map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance) ? true : allowed;
    }
    public override IEnumerable<string> WorldFileAliases()
    {
        // Names accepted for this creature in world files; nameof yields the field name
        // "GreenSlime".
        yield return "gslm";
        yield return "greenslime";
        yield return nameof(GreenSlime);
    }

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        // Dev tools use these categories to show rooms with water and outdoor rooms as attractive.
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesWater;
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesOutside;
    }
    public override string DevtoolsMapName(AbstractCreature acrit)
    {
        // Dev map label, identical for both slime types, so only the colour distinguishes them.
        return "slm";
    }
    public override Color DevtoolsMapColor(AbstractCreature acrit)
    {
        return new Color(0.1f, 0.8f, 0f);
    }

    public override ItemProperties? Properties(Creature crit)
    {
        // Returns SlimeProperties for any Slime, including the yellow kind; any other creature
        // gets null, so no custom properties apply.
        if (crit is Slime s)
        {
            return new SlimeProperties(s);
        }
        return null;
    }
}
