/*
 * Defines a yellow slime creature through the Fisobs Critob API, built on the same Slime body and
 * SlimeAI as the green slime. It differs mainly in weaker stats: a lower kill score, half body
 * size, lower damage resistance and no danger to the player. Its relationships drop slugcats and
 * scavengers as prey and add fear of several lizards. The constructor registers icon, costs, name
 * and unlock; CreateTemplate and EstablishRelationships feed the game its stats and social table,
 * and CreateRealizedCreature must run before CreateRealizedAI. Every MoreSlugcats type it
 * references is used only when ModManager.MSC is set.
 */
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Properties;
using Fisobs.Sandbox;
using RWCustom;
using System.Collections.Generic;
using UnityEngine;

namespace Slimes;

internal sealed class YellowSlimeCritob : Critob
{
    /// <summary>
    /// Creature type key shared by the base constructor, the template and the relationship table;
    /// the true argument registers the new ExtEnum value.
    /// </summary>
    public static readonly CreatureTemplate.Type YellowSlime = new("YellowSlime", true);
    /// <summary>
    /// Sandbox unlock ID passed to RegisterUnlock with this creature.
    /// </summary>
    public static readonly MultiplayerUnlocks.SandboxUnlockID YellowSlimeUnlock = new("YellowSlime", true);
    public YellowSlimeCritob() : base(YellowSlime)
    {
        // Reuses the green slime's icon sprite and tints it with Color.yellow, the same colour
        // DevtoolsMapColor returns.
        Icon = new SimpleIcon("icon_GreenSlime", Color.yellow);
        LoadedPerformanceCost = 40f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.4f, 0.4f);
        ShelterDanger = Fisobs.Creatures.ShelterDanger.Safe;
        CreatureName = "Yellow Slime";
        // Default kill score of 3, half the green slime's 6, and still configurable.
        RegisterUnlock(KillScore.Configurable(3), YellowSlimeUnlock);
    }
    public override CreatureTemplate CreateTemplate()
    {
        // Starts from Ignores at 0.25 toward all creatures; EstablishRelationships overrides
        // specific types.
        CreatureTemplate template = new CreatureFormula(this)
        {
            DefaultRelationship = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0.25f),
            HasAI = true,
            InstantDeathDamage = 2f,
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
            DamageResistances = new AttackResist { Base = 2f, Explosion = 0.5f, Blunt = 5f },
            StunResistances = new AttackResist { Base = 1.2f, Explosion = 0.5f, Blunt = 5f }
        }.IntoTemplate();
        // Fields outside CreatureFormula are set on the finished template.
        template.offScreenSpeed = 0.1f;
        template.abstractedLaziness = 200;
        template.roamBetweenRoomsChance = 0.07f;
        // Half the green slime's body size of 1.
        template.bodySize = .5f;
        template.stowFoodInDen = true;
        template.shortcutSegments = 2;
        template.grasps = 1;
        template.visualRadius = 800f;
        template.movementBasedVision = 0.65f;
        template.communityInfluence = 0.1f;
        // Air and surface movement, with water routes weighted at twice normal cost.
        template.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
        template.waterPathingResistance = 2f;
        template.canFly = false;
        template.meatPoints = 3;
        // Zero weighting, so it is not counted as a threat to the player.
        template.dangerousToPlayer = 0.0f;
        return template;
    }
    public override void EstablishRelationships()
    {
        // Relationships for the YellowSlime type are gathered here.
        Relationships relationships = new(YellowSlime);
        foreach (CreatureTemplate template in StaticWorld.creatureTemplates)
        {
            // Quantified templates are ignored both ways. The specific calls below run later, so a
            // quantified type listed there has its specific entry set after this ignore.
            if (template.quantified)
            {
                relationships.Ignores(template.type);
                relationships.IgnoredBy(template.type);
            }
        }

        // Unlike the green slime it never targets Slugcat or Scavenger, and lizards are rated 0.6
        // instead of 0.7.
        relationships.Eats(CreatureTemplate.Type.LizardTemplate, 0.6f);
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
        relationships.Intimidates(CreatureTemplate.Type.CicadaA, 0.3f);
        // EatenBy sets the other direction: these predators treat the yellow slime as prey,
        // DropBug at full intensity.
        relationships.EatenBy(CreatureTemplate.Type.LizardTemplate, 0.8f);
        relationships.EatenBy(CreatureTemplate.Type.Salamander, 0.8f);
        relationships.EatenBy(CreatureTemplate.Type.SpitterSpider, 0.6f);
        relationships.EatenBy(CreatureTemplate.Type.DropBug, 1f);
        relationships.EatenBy(CreatureTemplate.Type.Vulture, 0.3f);
        relationships.EatenBy(CreatureTemplate.Type.KingVulture, 0.3f);
        relationships.Fears(CreatureTemplate.Type.BrotherLongLegs, 1f);
        relationships.Fears(CreatureTemplate.Type.DaddyLongLegs, 1f);
        relationships.Fears(CreatureTemplate.Type.Vulture, 0.7f);
        relationships.Fears(CreatureTemplate.Type.KingVulture, 0.9f);
        relationships.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);
        relationships.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);
        relationships.Fears(CreatureTemplate.Type.MirosBird, 1f);
        relationships.Fears(CreatureTemplate.Type.BigEel, 1f);
        // Green and red lizards are feared at 0.8, which the green slime does not do.
        relationships.Fears(CreatureTemplate.Type.GreenLizard, 0.8f);
        relationships.Fears(CreatureTemplate.Type.RedLizard, 0.8f);
        // Only spiders fear it; the green slime's FearedBy entries for Slugcat and Scavenger are
        // absent.
        relationships.FearedBy(CreatureTemplate.Type.Spider, 0.6f);
        relationships.FearedBy(CreatureTemplate.Type.BigSpider, 0.6f);
        // Scavengers are made uncomfortable at 0.4 instead of fearing it as they do the green
        // slime.
        relationships.MakesUncomfortable(CreatureTemplate.Type.Scavenger, 0.4f);
        // All types in this block are MoreSlugcats types, so every call using them sits behind
        // this check.
        if (ModManager.MSC)
        {
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
            relationships.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
            relationships.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 0.3f);
            relationships.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.6f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);
            // Adds fear of three further MoreSlugcats lizards, matching the lizard fears above.
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SpitLizard, 0.8f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.EelLizard, 0.8f);
            relationships.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.8f);
            // Elite and king scavengers get the same discomfort as ordinary scavengers.
            relationships.MakesUncomfortable(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.4f);
            relationships.MakesUncomfortable(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.4f);
        }
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        // Relies on CreateRealizedCreature having already set a Slime as the realized creature;
        // the cast throws for any other Creature type.
        return new SlimeAI(acrit, (Slime)acrit.realizedCreature);
    }

    public override Creature CreateRealizedCreature(AbstractCreature acrit)
    {
        // Same Slime class as the green slime; behaviour differences come only from the template.
        return new Slime(acrit);
    }

    /// <summary>
    /// Empty, so allowed keeps its incoming value and the defaults decide.
    /// </summary>
    public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
    {
    }
    public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
    {
        // A ShortcutEntrance tile forces allowed to true; any other tile passes the incoming value
        // (possibly null) through unchanged.
        allowed = (map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance) ? true : allowed;
    }
    public override IEnumerable<string> WorldFileAliases()
    {
        // World-file names for this creature; nameof gives "YellowSlime".
        yield return "yslm";
        yield return "yellowslime";
        yield return nameof(YellowSlime);
    }

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        // Marks rooms with water and outdoor rooms as attractive in the dev tools.
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesWater;
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesOutside;
    }
    public override string DevtoolsMapName(AbstractCreature acrit)
    {
        // Same label as the green slime, so the yellow colour is what tells them apart on the dev
        // map.
        return "slm";
    }
    public override Color DevtoolsMapColor(AbstractCreature acrit)
    {
        // Matches the icon tint set in the constructor.
        return Color.yellow;
    }

    public override ItemProperties? Properties(Creature crit)
    {
        // Any Slime gets a new SlimeProperties; any other creature gets null, meaning no custom
        // properties.
        if (crit is Slime s)
        {
            return new SlimeProperties(s);
        }
        return null;
    }
}
