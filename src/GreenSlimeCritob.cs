using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Properties;
using Fisobs.Sandbox;
using RWCustom;
using System.Collections.Generic;
using UnityEngine;
namespace Slimes;
/// <summary>
/// Registers the green slime with Fisobs: its creature type, sandbox unlock, stats, relationships
/// and editor hooks. It shares the Slime body, SlimeAI and SlimeProperties with the yellow slime;
/// only the values here differ.
/// </summary>
internal sealed class GreenSlimeCritob : Critob
{
    /// <summary>
    /// The type and unlock IDs are created once, when the class is first used, and the name
    /// "GreenSlime" is what saves and world files refer to. Renaming it orphans existing
    /// references.
    /// </summary>
    public static readonly CreatureTemplate.Type GreenSlime = new("GreenSlime", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID GreenSlimeUnlock = new("GreenSlime", true);
    public GreenSlimeCritob() : base(GreenSlime)
    {
        // The icon colour matches DevtoolsMapColor, so the sandbox icon and the dev map show the
        // same green.
        Icon = new SimpleIcon("icon_GreenSlime", new Color(0.1f, 0.8f, 0f));
        LoadedPerformanceCost = 40f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.4f, 0.4f);
        ShelterDanger = Fisobs.Creatures.ShelterDanger.Safe;
        CreatureName = "Green Slime";
        // A kill is worth 6 by default, twice the yellow slime's 3, in line with its
        // dangerousToPlayer of 0.6 against 0.
        RegisterUnlock(KillScore.Configurable(6), GreenSlimeUnlock);
    }
    public override CreatureTemplate CreateTemplate()
    {
        // Both slimes use the same tile and connection costs. Corridor tiles cost 3 against 1 for
        // every other tile, so paths go through narrow passages only when no open route is under
        // three times as long.
        CreatureTemplate cc = new CreatureFormula(this)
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
        // Values set after IntoTemplate() overwrite what the formula produced, so they must stay
        // below that call.
        cc.offScreenSpeed = 0.1f;
        cc.abstractedLaziness = 200;
        cc.roamBetweenRoomsChance = 0.07f;
        // bodySize 1 is twice the yellow slime's 0.5.
        cc.bodySize = 1f;
        cc.stowFoodInDen = true;
        cc.shortcutSegments = 2;
        cc.grasps = 1;
        cc.visualRadius = 800f;
        cc.movementBasedVision = 0.65f;
        cc.communityInfluence = 0.1f;
        cc.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
        cc.waterPathingResistance = 2f;
        cc.canFly = false;
        cc.meatPoints = 3;
        // 0.6 marks this slime as a threat to the player. The yellow slime uses 0.
        cc.dangerousToPlayer = 0.6f;
        return cc;
    }
    public override void EstablishRelationships()
    {
        // Rules applied later for the same creature type replace earlier ones. The quantified loop
        // runs first, so the explicit Eats/Fears lines below win over its blanket Ignores.
        Relationships simul = new(GreenSlime);
        foreach (CreatureTemplate cc in StaticWorld.creatureTemplates)
        {
            // Quantified templates are skipped from both sides, so this slime and they pay no
            // attention to each other.
            if (cc.quantified)
            {
                simul.Ignores(cc.type);
                simul.IgnoredBy(cc.type);
            }
        }
        simul.Eats(CreatureTemplate.Type.Slugcat, 0.6f);
        simul.Eats(CreatureTemplate.Type.Scavenger, 0.6f);
        simul.Eats(CreatureTemplate.Type.LizardTemplate, 0.7f);
        simul.Eats(CreatureTemplate.Type.BigSpider, 0.5f);
        simul.Eats(CreatureTemplate.Type.SpitterSpider, 0.5f);
        simul.Eats(CreatureTemplate.Type.Salamander, 0.7f);
        simul.Eats(CreatureTemplate.Type.LanternMouse, 0.8f);
        simul.Eats(CreatureTemplate.Type.TubeWorm, 0.5f);
        simul.Eats(CreatureTemplate.Type.DropBug, 0.5f);
        simul.Eats(CreatureTemplate.Type.JetFish, 0.3f);
        simul.Eats(CreatureTemplate.Type.SmallCentipede, 0.8f);
        simul.Eats(CreatureTemplate.Type.VultureGrub, 0.8f);
        simul.Eats(CreatureTemplate.Type.EggBug, 0.5f);
        simul.Eats(CreatureTemplate.Type.Hazer, 0.8f);
        simul.Eats(CreatureTemplate.Type.Leech, 0.1f);
        simul.Eats(CreatureTemplate.Type.SeaLeech, 0.1f);
        simul.Intimidates(CreatureTemplate.Type.CicadaA, 0.3f);
        // LizardTemplate and Salamander appear both here and in Eats, so each side may hunt the
        // other.
        simul.EatenBy(CreatureTemplate.Type.LizardTemplate, 0.8f);
        simul.EatenBy(CreatureTemplate.Type.Salamander, 0.8f);
        simul.EatenBy(CreatureTemplate.Type.SpitterSpider, 0.6f);
        simul.EatenBy(CreatureTemplate.Type.DropBug, 1f);
        simul.EatenBy(CreatureTemplate.Type.Vulture, 0.3f);
        simul.EatenBy(CreatureTemplate.Type.KingVulture, 0.3f);
        simul.Fears(CreatureTemplate.Type.BrotherLongLegs, 1f);
        simul.Fears(CreatureTemplate.Type.DaddyLongLegs, 1f);
        simul.Fears(CreatureTemplate.Type.Vulture, 0.7f);
        simul.Fears(CreatureTemplate.Type.KingVulture, 0.9f);
        simul.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);
        simul.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);
        simul.Fears(CreatureTemplate.Type.MirosBird, 1f);
        simul.Fears(CreatureTemplate.Type.BigEel, 1f);
        simul.FearedBy(CreatureTemplate.Type.Spider, 0.6f);
        simul.FearedBy(CreatureTemplate.Type.BigSpider, 0.6f);
        simul.FearedBy(CreatureTemplate.Type.Scavenger, 0.4f);
        // Slugcats fear it at 0.8. The yellow slime sets no FearedBy for slugcats.
        simul.FearedBy(CreatureTemplate.Type.Slugcat, 0.8f);
        // These types exist only when More Slugcats is active, so their rules stay inside this
        // check.
        if (ModManager.MSC)
        {
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.6f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.6f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.6f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.7f);
            simul.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 0.3f);
            simul.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.6f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);
            simul.FearedBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.4f);
            simul.FearedBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.4f);
            simul.FearedBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.8f);
        }
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        // Assumes the realized creature already exists and is a Slime. The cast throws if it is
        // not.
        return new SlimeAI(acrit, (Slime)acrit.realizedCreature);
    }

    public override Creature CreateRealizedCreature(AbstractCreature acrit)
    {
        return new Slime(acrit);
    }

    public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
    {
    }
    public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
    {
        // Shortcut entrance tiles are always passable so the slime can enter and leave shortcuts.
        // Any other tile keeps the verdict already passed in.
        allowed = (map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance) ? true : allowed;
    }
    public override IEnumerable<string> WorldFileAliases()
    {
        // Aliases accepted in world files and the editor. They must not match another creature's
        // aliases.
        yield return "gslm";
        yield return "greenslime";
        yield return nameof(GreenSlime);
    }

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesWater;
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesOutside;
    }
    public override string DevtoolsMapName(AbstractCreature acrit)
    {
        // Both slimes use "slm" on the dev map and are told apart only by map colour.
        return "slm";
    }
    public override Color DevtoolsMapColor(AbstractCreature acrit)
    {
        return new Color(0.1f, 0.8f, 0f);
    }

    public override ItemProperties? Properties(Creature crit)
    {
        // Returns null for anything that is not a Slime, which gives it no item properties.
        if (crit is Slime s)
        {
            return new SlimeProperties(s);
        }
        return null;
    }
}
