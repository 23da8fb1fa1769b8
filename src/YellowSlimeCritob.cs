using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Properties;
using Fisobs.Sandbox;
using RWCustom;
using System.Collections.Generic;
using UnityEngine;

namespace Slimes;

/// <summary>
/// Registers the yellow slime, the weaker variant. It reuses the Slime body, SlimeAI and
/// SlimeProperties, and even the green slime's icon sprite, tinted yellow.
/// </summary>
internal sealed class YellowSlimeCritob : Critob
{
    /// <summary>
    /// These names are the keys used in saves and world files. They must differ from the green
    /// slime's names.
    /// </summary>
    public static readonly CreatureTemplate.Type YellowSlime = new("YellowSlime", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID YellowSlimeUnlock = new("YellowSlime", true);
    public YellowSlimeCritob() : base(YellowSlime)
    {
        // The icon reuses the "icon_GreenSlime" sprite with a yellow tint, so both slimes need
        // only that one sprite asset.
        Icon = new SimpleIcon("icon_GreenSlime", Color.yellow);
        LoadedPerformanceCost = 40f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.4f, 0.4f);
        ShelterDanger = Fisobs.Creatures.ShelterDanger.Safe;
        CreatureName = "Yellow Slime";
        // A kill scores 3 by default, half the green slime's 6.
        RegisterUnlock(KillScore.Configurable(3), YellowSlimeUnlock);
    }
    public override CreatureTemplate CreateTemplate()
    {
        CreatureTemplate cc = new CreatureFormula(this)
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
        // These overrides must stay after IntoTemplate(), which would otherwise set its own
        // values.
        cc.offScreenSpeed = 0.1f;
        cc.abstractedLaziness = 200;
        cc.roamBetweenRoomsChance = 0.07f;
        // Half the green slime's body size.
        cc.bodySize = .5f;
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
        // Zero marks this slime as no threat to the player. It also sets no Eats entry for Slugcat
        // or Scavenger, unlike the green slime.
        cc.dangerousToPlayer = 0.0f;
        return cc;
    }
    public override void EstablishRelationships()
    {
        // The quantified Ignores/IgnoredBy pass must come before the specific rules, so that a
        // later rule for the same type overrides it.
        Relationships simul = new(YellowSlime);
        foreach (CreatureTemplate cc in StaticWorld.creatureTemplates)
        {
            if (cc.quantified)
            {
                simul.Ignores(cc.type);
                simul.IgnoredBy(cc.type);
            }
        }

        simul.Eats(CreatureTemplate.Type.LizardTemplate, 0.6f);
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
        // Unlike the green slime, it also fears these larger lizards even though it eats
        // LizardTemplate.
        simul.Fears(CreatureTemplate.Type.GreenLizard, 0.8f);
        simul.Fears(CreatureTemplate.Type.RedLizard, 0.8f);
        simul.FearedBy(CreatureTemplate.Type.Spider, 0.6f);
        simul.FearedBy(CreatureTemplate.Type.BigSpider, 0.6f);
        // Scavengers are only made uneasy, not afraid as they are of the green slime.
        simul.MakesUncomfortable(CreatureTemplate.Type.Scavenger, 0.4f);
        // Types from More Slugcats are referenced only when that mod is enabled.
        if (ModManager.MSC)
        {
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
            simul.Eats(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
            simul.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 0.3f);
            simul.EatenBy(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.6f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.SpitLizard, 0.8f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.EelLizard, 0.8f);
            simul.Fears(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.8f);
            simul.MakesUncomfortable(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.4f);
            simul.MakesUncomfortable(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.4f);
        }
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        // Expects acrit.realizedCreature to be a Slime. Anything else makes the cast throw.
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
        // Forces shortcut entrance tiles to be allowed and passes other tiles through unchanged.
        allowed = (map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance) ? true : allowed;
    }
    public override IEnumerable<string> WorldFileAliases()
    {
        // World-file and editor aliases. They must stay distinct from the green slime's "gslm" and
        // "greenslime".
        yield return "yslm";
        yield return "yellowslime";
        yield return nameof(YellowSlime);
    }

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesWater;
        yield return DevInterface.RoomAttractivenessPanel.Category.LikesOutside;
    }
    public override string DevtoolsMapName(AbstractCreature acrit)
    {
        // Shares the "slm" map label with the green slime. Only the yellow colour tells the two
        // apart.
        return "slm";
    }
    public override Color DevtoolsMapColor(AbstractCreature acrit)
    {
        return Color.yellow;
    }

    public override ItemProperties? Properties(Creature crit)
    {
        // Non-Slime creatures get no properties object (null).
        if (crit is Slime s)
        {
            return new SlimeProperties(s);
        }
        return null;
    }
}
