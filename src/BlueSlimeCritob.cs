/*
 * Describes the blue slime to Fisobs. It registers its creature type and sandbox unlock, and
 * builds a template from a CreatureFormula plus tuned fields. It sets the slime's relationships,
 * realizes it as a Slime body with a SlimeAI, and widens the tiles it may use. It also supplies
 * the slime's world-file names, devtools label and colour, and item properties.
 * Content.AddTemplates creates every critob's template before any relationships are set, so the
 * relationship calls can find all templates.
 */
using DevInterface;
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using MoreSlugcats;
using System.Collections.Generic;
using RWCustom;
using UnityEngine;
using Fisobs.Properties;

namespace Slimes;

sealed class BlueSlimeCritob : Critob
{
    /// <summary>
    /// Registered so that the name "BlueSlime" resolves to this creature type.
    /// </summary>
    public static readonly CreatureTemplate.Type BlueSlime = new("BlueSlime", register: true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID BlueSlimeUnlock = new("BlueSlime", register: true);


    public BlueSlimeCritob() : base(BlueSlime)
    {


        // Define icon, spawning cost and behavior / survivability
        Icon = new SimpleIcon("icon_GreenSlime", new Color(0.2f, 0.5f, 1f));
        LoadedPerformanceCost = 100f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.4f, 0.4f);
        ShelterDanger = ShelterDanger.Safe;
        CreatureName = "Blue Slime";


        // Sandbox unlock definition ("How unlock a critter" and "How many points it gives")
        RegisterUnlock(KillScore.Configurable(3), BlueSlimeUnlock);
    }


    public override CreatureTemplate CreateTemplate()
    {
        // Turned into a template by CreatureFormula.IntoTemplate. The template starts from a weak
        // Ignores default and dies outright at 1.3 damage.
        var t = new CreatureFormula(this)
        {
            DefaultRelationship = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0.25f),
            HasAI = true,
            InstantDeathDamage = 1.3f,
            Pathing = PreBakedPathing.Ancestral(ModManager.MSC ? MoreSlugcatsEnums.CreatureTemplateType.Yeek : CreatureTemplate.Type.GreenLizard),
            TileResistances = new()
            {
                Air = new(1, PathCost.Legality.Allowed),
                OffScreen = new(1, PathCost.Legality.Allowed),
                Floor = new(1, PathCost.Legality.Allowed),
                Wall = new(1, PathCost.Legality.Allowed),
                Ceiling = new(1, PathCost.Legality.Allowed),
                Corridor = new(3, PathCost.Legality.Allowed)
            },
            ConnectionResistances = new()
            {
                Standard = new(1, PathCost.Legality.Allowed),
                OpenDiagonal = new(1, PathCost.Legality.Allowed),
                ShortCut = new(1, PathCost.Legality.Allowed),
                NPCTransportation = new(1, PathCost.Legality.Allowed),
                OffScreenMovement = new(1, PathCost.Legality.Allowed),
                BetweenRooms = new(1, PathCost.Legality.Allowed),
            },
            DamageResistances = new()
            {
                Base = 1.4f,
                Explosion = 0.5f,
                Blunt = 5f
            },
            StunResistances = new()
            {
                Base = 1.2f,
                Explosion = 0.5f,
                Blunt = 5f,
            }

        }.IntoTemplate();

        // Other properties
        t.offScreenSpeed = 0.1f;
        t.abstractedLaziness = 200;
        t.roamBetweenRoomsChance = 0.07f;
        t.bodySize = 0.5f;
        t.stowFoodInDen = true;
        t.shortcutSegments = 2;
        // One grasp, so the slime holds at most one thing at a time.
        t.grasps = 1;
        t.visualRadius = 800f;
        t.movementBasedVision = 0.65f;
        t.communityInfluence = 0.1f;
        t.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
        t.waterPathingResistance = 2f;
        t.canFly = false;
        t.meatPoints = 3;
        t.dangerousToPlayer = 0.6f;


        return t;
    }

    public override void EstablishRelationships()
    {
        // Use Fisobs.Creatures.Relationships for more complex relationships
        Relationships R = new(BlueSlime);

        foreach (var template in StaticWorld.creatureTemplates)
        {
            // Only quantified templates are set to ignore the slime in both directions. These
            // defaults come first so that the specific calls below, which replace an earlier call
            // for the same pair, win.
            if (!template.quantified) { continue; }
            R.Ignores(template.type);
            R.IgnoredBy(template.type);
        }

        // Vanilla creatures
        R.Eats(CreatureTemplate.Type.Slugcat, 0.6f);
        R.Eats(CreatureTemplate.Type.Scavenger, 0.6f);
        R.Eats(CreatureTemplate.Type.LizardTemplate, 0.7f);
        R.Eats(CreatureTemplate.Type.BigSpider, 0.5f);
        R.Eats(CreatureTemplate.Type.SpitterSpider, 0.5f);
        R.Eats(CreatureTemplate.Type.Salamander, 0.7f);
        R.Eats(CreatureTemplate.Type.LanternMouse, 0.8f);
        R.Eats(CreatureTemplate.Type.TubeWorm, 0.5f);
        R.Eats(CreatureTemplate.Type.DropBug, 0.5f);
        R.Eats(CreatureTemplate.Type.JetFish, 0.3f);
        R.Eats(CreatureTemplate.Type.SmallCentipede, 0.8f);
        R.Eats(CreatureTemplate.Type.VultureGrub, 0.8f);
        R.Eats(CreatureTemplate.Type.EggBug, 0.5f);
        R.Eats(CreatureTemplate.Type.Hazer, 0.8f);
        R.Eats(CreatureTemplate.Type.Leech, 0.1f);
        R.Eats(CreatureTemplate.Type.SeaLeech, 0.1f);
        R.Intimidates(CreatureTemplate.Type.CicadaA, 0.3f);
        R.EatenBy(CreatureTemplate.Type.LizardTemplate, 0.8f);
        R.EatenBy(CreatureTemplate.Type.Salamander, 0.8f);
        R.EatenBy(CreatureTemplate.Type.SpitterSpider, 0.6f);
        R.EatenBy(CreatureTemplate.Type.DropBug, 1f);
        R.EatenBy(CreatureTemplate.Type.Vulture, 0.3f);
        R.EatenBy(CreatureTemplate.Type.KingVulture, 0.3f);
        R.Fears(CreatureTemplate.Type.BrotherLongLegs, 1f);
        R.Fears(CreatureTemplate.Type.DaddyLongLegs, 1f);
        R.Fears(CreatureTemplate.Type.Vulture, 0.7f);
        R.Fears(CreatureTemplate.Type.KingVulture, 0.9f);
        R.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);
        R.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);
        R.Fears(CreatureTemplate.Type.MirosBird, 1f);
        R.Fears(CreatureTemplate.Type.BigEel, 1f);
        R.FearedBy(CreatureTemplate.Type.Spider, 0.6f);
        R.FearedBy(CreatureTemplate.Type.BigSpider, 0.6f);
        R.FearedBy(CreatureTemplate.Type.Scavenger, 0.4f);
        R.FearedBy(CreatureTemplate.Type.Slugcat, 0.8f);
        // These types are added only with More Slugcats on, the same switch that picks the pathing
        // ancestor.
        if (ModManager.MSC)
        {
            // Moreslugcats creatures
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.6f);
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.6f);
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.6f);
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
            R.Eats(MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.8f);
            R.EatenBy(MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 0.3f);
            R.EatenBy(MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.6f);
            R.Fears(MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);
            R.Fears(MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);
            R.Fears(MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
            R.Fears(MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);
            R.Fears(MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);
            R.Fears(MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);
            R.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.4f);
            R.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.4f);
            R.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.8f);
            R.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.6f);
        }
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        // The cast throws if the realized creature is not a Slime, and passes null through if the
        // creature has no realized body yet.
        return new SlimeAI(acrit, (Slime)acrit.realizedCreature);
    }

    public override Creature CreateRealizedCreature(AbstractCreature acrit)
    {
        return new Slime(acrit);
    }

    /// <summary>
    /// Empty, so every connection keeps the verdict it arrived with.
    /// </summary>
    public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
    {
    }

    public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
    {
        // Shortcut entrances are forced to allowed, so the slime can reach the map's end
        // shortcuts. Any other tile keeps its incoming value, null included.
        allowed = (map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance) ? true : allowed;
    }


    /// <summary>
    /// Program matches names against these with an exact string comparison, so "blueslime" and
    /// "BlueSlime" must both be listed.
    /// </summary>
    public override IEnumerable<string> WorldFileAliases()
    {
        yield return "bslm";
        yield return "blueslime";
        yield return "BlueSlime";
    }

    public override IEnumerable<RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        yield return RoomAttractivenessPanel.Category.LikesWater;
        yield return RoomAttractivenessPanel.Category.LikesOutside;
    }

    public override string DevtoolsMapName(AbstractCreature acrit)
    {
        return "slm";
    }


    public override Color DevtoolsMapColor(AbstractCreature acrit)
    {
        // The same blue as the sandbox icon.
        return new Color(0.2f, 0.5f, 1f);
    }

    public override ItemProperties Properties(Creature crit)
    {
        // Any creature other than a Slime gets null, which leaves every game value unchanged.
        if (crit is Slime slime)
        {
            return new SlimeProperties(slime);
        }
        return null;
    }



}
