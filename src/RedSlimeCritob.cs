/*
 * Registers a second slime creature with Fisobs, built the same way as LargeSlimeCritob. The
 * constructor sets a red-tinted icon, heavier costs, a Hostile shelter danger and a kill score of
 * 20. CreateTemplate builds a tougher template, and EstablishRelationships sets a more aggressive
 * diet. Realization produces the same Slime body and SlimeAI as the large slime, so the two differ
 * only in the data set here. ModManager.MSC selects the pathing source and decides whether
 * MoreSlugcats relationships are added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RWCustom;
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Items;
using Fisobs.Sandbox;
using Fisobs.Properties;
using DevInterface;
using MoreSlugcats;

namespace Slimes
{
    sealed class RedSlimeCritob : Critob
    {
        /// <summary>
        /// This is the extensible enum value for the type, registered on class initialization.
        /// LargeSlimeCritob's Ignores call refers to it, so both slimes ignore each other.
        /// </summary>
        public static readonly CreatureTemplate.Type RedSlime = new CreatureTemplate.Type("RedSlime", true);

        // A sandbox "unlock" is required to summon the item
        public static readonly MultiplayerUnlocks.SandboxUnlockID RedSlimeUnlock = new MultiplayerUnlocks.SandboxUnlockID("RedSlime", true);

        public RedSlimeCritob() : base(RedSlime)
        {
            // Basic data
            Icon = new SimpleIcon("icon_LargeSlime", Color.red); // reused
            // The costs are 120 when loaded and 0.6, 0.4 in sandbox, against 40 and 0.4, 0.4 for
            // the large slime.
            LoadedPerformanceCost = 120f;
            SandboxPerformanceCost = new SandboxPerformanceCost(0.6f, 0.4f);
            // Hostile replaces the large slime's Safe shelter rating.
            ShelterDanger = ShelterDanger.Hostile;
            CreatureName = "Red Slime";

            // Register a sandbox unlock
            RegisterUnlock(KillScore.Configurable(20), RedSlimeUnlock, MultiplayerUnlocks.SandboxUnlockID.Slugcat);
        }

        public override CreatureTemplate CreateTemplate()
        {
            // Pathing uses Yeek's prebaked map when MoreSlugcats is on and GreenLizard's
            // otherwise. Path costs match the large slime, but base damage resistance rises from 6
            // to 8, base stun resistance from 1.6 to 2.5, and explosion stun resistance drops from
            // 0.5 to 0.3.
            var t = new CreatureFormula(this)
            {
                DefaultRelationship = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f),
                HasAI = true,
                InstantDeathDamage = 1.3f,
                Pathing = PreBakedPathing.Ancestral(ModManager.MSC ? MoreSlugcatsEnums.CreatureTemplateType.Yeek : CreatureTemplate.Type.GreenLizard),
                TileResistances = new()
                {
                    Air = new(1f, PathCost.Legality.Allowed),
                    OffScreen = new(1f, PathCost.Legality.Allowed),
                    Floor = new(1f, PathCost.Legality.Allowed),
                    Wall = new(1f, PathCost.Legality.Allowed),
                    Ceiling = new(1f, PathCost.Legality.Allowed),
                    Corridor = new(3f, PathCost.Legality.Allowed)
                },
                ConnectionResistances = new()
                {
                    Standard = new(1f, PathCost.Legality.Allowed),
                    OpenDiagonal = new(1f, PathCost.Legality.Allowed),
                    ShortCut = new(3f, PathCost.Legality.Allowed),
                    NPCTransportation = new(3f, PathCost.Legality.Allowed),
                    OffScreenMovement = new(1f, PathCost.Legality.Allowed),
                    BetweenRooms = new(1f, PathCost.Legality.Allowed)
                },
                DamageResistances = new()
                {
                    Base = 8f,
                    Explosion = 0.5f,
                    Blunt = 5f
                },
                StunResistances = new()
                {
                    Base = 2.5f,
                    Explosion = 0.3f,
                    Blunt = 5f
                },
            }.IntoTemplate();

            // These fields are assigned after IntoTemplate, so they replace what the formula left
            // in the same fields.
            t.offScreenSpeed = 0.1f;
            t.abstractedLaziness = 200;
            t.roamBetweenRoomsChance = 0.07f;

            t.bodySize = 1;
            t.stowFoodInDen = true;

            t.shortcutSegments = 2;
            t.grasps = 2; // double grasp for aggressive behavior

            // Vision reaches 1500, which is 300 beyond the large slime.
            t.visualRadius = 1500;
            t.movementBasedVision = 0.65f;
            t.communityInfluence = 0.1f;

            t.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
            t.waterPathingResistance = 2f;

            t.canFly = false;

            t.meatPoints = 5;
            // This is raised from the large slime's 0.8.
            t.dangerousToPlayer = 1f;

            return t;
        }

        // Define how this creature interacts with other creatures
        public override void EstablishRelationships()
        {
            // Each call records how RedSlime treats another type or, in the By forms, how that
            // type treats RedSlime.
            Relationships r = new(RedSlime);

            // This runs first, so every quantified template is ignored both ways before the named
            // relationships below are set.
            foreach (CreatureTemplate t in StaticWorld.creatureTemplates)
            {
                if (t.quantified)
                {
                    r.Ignores(t.type);
                    r.IgnoredBy(t.type);
                }
            }

            r.Ignores(CreatureTemplate.Type.Fly);
            r.Ignores(CreatureTemplate.Type.GarbageWorm);
            r.Ignores(CreatureTemplate.Type.Overseer);
            // LargeSlime also ignores RedSlime, so the two slimes leave each other alone in both
            // directions.
            r.Ignores(LargeSlimeCritob.LargeSlime);
            r.Ignores(RedSlime);

            // Improve default relations with eat and fear mechanics
            // Eats
            r.Eats(CreatureTemplate.Type.Slugcat, 1); // more aggressive
            // Scavenger at 0.7 is the other raise over the large slime's 0.5. Every remaining prey
            // value in this list matches the large slime's.
            r.Eats(CreatureTemplate.Type.Scavenger, 0.7f);
            r.Eats(CreatureTemplate.Type.LizardTemplate, 0.8f);
            r.Eats(CreatureTemplate.Type.BigSpider, 0.5f);
            r.Eats(CreatureTemplate.Type.SpitterSpider, 0.5f);
            r.Eats(CreatureTemplate.Type.Salamander, 0.8f);
            r.Eats(CreatureTemplate.Type.LanternMouse, 0.4f);
            r.Eats(CreatureTemplate.Type.TubeWorm, 0.2f);
            r.Eats(CreatureTemplate.Type.DropBug, 0.5f);
            r.Eats(CreatureTemplate.Type.JetFish, 0.2f);
            r.Eats(CreatureTemplate.Type.SmallCentipede, 0.3f);
            r.Eats(CreatureTemplate.Type.VultureGrub, 0.2f);
            r.Eats(CreatureTemplate.Type.EggBug, 0.5f);
            r.Eats(CreatureTemplate.Type.Hazer, 0.3f);
            r.Eats(CreatureTemplate.Type.Leech, 0.1f);
            r.Eats(CreatureTemplate.Type.SeaLeech, 0.1f);
            r.Eats(GreenSlimeCritob.GreenSlime, 0.6f);
            r.Eats(YellowSlimeCritob.YellowSlime, 0.6f);
            r.Eats(BlueSlimeCritob.BlueSlime, 0.6f);
            r.Eats(PinkSlimeCritob.PinkSlime, 0.6f);

            r.Intimidates(CreatureTemplate.Type.CicadaA, 0.3f);

            // Eaten By
            r.EatenBy(CreatureTemplate.Type.DropBug, 1);
            // With no RedLizard entry, only DropBug and the two vultures are set as predators
            // unless MoreSlugcats adds more.
            r.EatenBy(CreatureTemplate.Type.Vulture, 0.6f);
            r.EatenBy(CreatureTemplate.Type.KingVulture, 0.6f);

            // Fears
            r.Fears(CreatureTemplate.Type.DaddyLongLegs, 1);
            r.Fears(CreatureTemplate.Type.Vulture, 0.7f);
            r.Fears(CreatureTemplate.Type.KingVulture, 0.9f);
            r.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);
            r.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);
            r.Fears(CreatureTemplate.Type.MirosBird, 1f);
            r.Fears(CreatureTemplate.Type.BigEel, 1f);

            // Feared By
            r.FearedBy(CreatureTemplate.Type.LizardTemplate, 0.8f);
            // These fear values are the same as the large slime's, so the greater threat shows
            // only in its own Eats values.
            r.FearedBy(CreatureTemplate.Type.Salamander, 0.8f);
            r.FearedBy(CreatureTemplate.Type.Spider, 0.8f);
            r.FearedBy(CreatureTemplate.Type.BigSpider, 0.8f);
            r.FearedBy(CreatureTemplate.Type.SpitterSpider, 0.8f);
            r.FearedBy(CreatureTemplate.Type.Scavenger, 0.7f);
            r.FearedBy(CreatureTemplate.Type.Slugcat, 1f);

            // MSC compatibility
            if (ModManager.MSC)
            {
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
                // SlugNPC prey intensity is 1 here, against 0.5 for the large slime, which matches
                // the raised Slugcat value.
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 1f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.8f);

                // The MoreSlugcats predators and fears are the same as the large slime's.
                r.EatenBy(MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 0.3f);
                r.EatenBy(MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.8f);

                r.Fears(MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);
                r.Fears(MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);
                r.Fears(MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);
                r.Fears(MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);
                r.Fears(MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);

                r.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.8f);
                r.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.7f);
                r.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.7f);
                r.FearedBy(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 1f);
            }
        }

        // Create our AI class
        public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit) =>
            new SlimeAI(acrit, (Slime)acrit.realizedCreature);

        // Create our Creature class
        public override Creature CreateRealizedCreature(AbstractCreature acrit) => new Slime(acrit);

        /// <summary>
        /// The empty body leaves allowed untouched, so no connection is made legal or illegal here.
        /// </summary>
        public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
        {
        }
        public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
        {
            // A ShortcutEntrance tile becomes legal. Every other tile keeps the incoming allowed
            // value, so a wall tile that arrived null stays null.
            allowed = map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance ? true : allowed;
        }

        // Define alternate names for CreatureType.Create
        public override IEnumerable<string> WorldFileAliases()
        {
            // These names map world-file entries to this type; rslm also appears as the dev map
            // name.
            yield return "rslm";
            yield return "redslime";
            yield return "RedSlime";
        }

        // Description of values on devsheet
        public override IEnumerable<RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
        {
            yield return RoomAttractivenessPanel.Category.LikesWater;
            yield return RoomAttractivenessPanel.Category.LikesOutside;
        }

        public override string DevtoolsMapName(AbstractCreature acrit) => "rslm";
        /// <summary>
        /// Color.red matches the icon tint set in the constructor, so the map marker and the icon
        /// agree.
        /// </summary>
        public override Color DevtoolsMapColor(AbstractCreature acrit) => Color.red;

        // Create ItemProperties instance corresponding to this creature
        public override ItemProperties Properties(Creature crit)
        {
            // The body built by CreateRealizedCreature is a Slime, so a realized red slime gets
            // SlimeProperties.
            if (crit is Slime slime) {
                return new SlimeProperties(slime);
            }
            // Any other creature type returns null; the ! only suppresses the nullable warning.
            return null!;
        }
    }
}
