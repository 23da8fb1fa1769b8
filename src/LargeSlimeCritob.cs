/*
 * Registers a slime creature type with the Fisobs library and supplies its data. The constructor
 * sets the sandbox icon, performance costs and kill-score unlock. CreateTemplate builds movement
 * costs, resistances and senses, and EstablishRelationships sets what it eats, fears and ignores.
 * When a creature of this type is realized, CreateRealizedCreature builds a Slime, and
 * CreateRealizedAI wraps that same Slime in a SlimeAI. ModManager.MSC is checked in two places, so
 * enabling MoreSlugcats changes the pathing source and adds relationships.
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
    sealed class LargeSlimeCritob : Critob
    {
        /// <summary>
        /// Created with true so the name is added to the extensible enum when the class
        /// initializes. The same value goes to the base constructor, to Relationships, and to
        /// RedSlimeCritob's Ignores call.
        /// </summary>
        public static readonly CreatureTemplate.Type LargeSlime = new CreatureTemplate.Type("LargeSlime", true);

        // A sandbox "unlock" is required to summon the item
        public static readonly MultiplayerUnlocks.SandboxUnlockID LargeSlimeUnlock = new MultiplayerUnlocks.SandboxUnlockID("LargeSlime", true);

        public LargeSlimeCritob() : base(LargeSlime)
        {
            // Basic data
            Icon = new SimpleIcon("icon_LargeSlime", Ext.MenuGrey);
            // The costs are 40 when loaded and 0.4, 0.4 in sandbox. The red variant uses 120, so
            // it counts three times as heavily once loaded.
            LoadedPerformanceCost = 40f;
            SandboxPerformanceCost = new SandboxPerformanceCost(0.4f, 0.4f);
            ShelterDanger = ShelterDanger.Safe;
            CreatureName = "Large Slime";

            // Register a sandbox unlock
            RegisterUnlock(KillScore.Configurable(10), LargeSlimeUnlock, MultiplayerUnlocks.SandboxUnlockID.Slugcat);
        }

        /// <summary>
        /// Corridors, shortcuts and NPC transport cost 3, against 1 everywhere else. A route
        /// through two corridor tiles (3 + 3 = 6) therefore loses to five floor tiles (5 × 1 = 5).
        /// Every tile and connection kind stays Allowed, so nothing is forbidden outright.
        /// </summary>
        public override CreatureTemplate CreateTemplate()
        {
            // Pathing comes from the Yeek prebaked map while MoreSlugcats is on, as with the
            // ModManager.MSC check used further down, and from the green lizard's otherwise.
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
                    Base = 6f,
                    Explosion = 0.5f,
                    Blunt = 5f
                },
                StunResistances = new()
                {
                    Base = 1.6f,
                    Explosion = 0.5f,
                    Blunt = 5f
                },
            }.IntoTemplate();

            // These fields are assigned on the finished template, so they override whatever
            // IntoTemplate put there. Here they set a slow off-screen pace of 0.1 and a
            // room-roaming chance of 0.07.
            t.offScreenSpeed = 0.1f;
            t.abstractedLaziness = 200;
            t.roamBetweenRoomsChance = 0.07f;

            t.bodySize = 1;
            t.stowFoodInDen = true;

            t.shortcutSegments = 2;
            // A single grasp lets the Slime hold one thing at a time; RedSlimeCritob raises this
            // to two.
            t.grasps = 1;

            t.visualRadius = 1200;
            t.movementBasedVision = 0.65f;
            t.communityInfluence = 0.1f;

            // AirAndSurface with a water pathing resistance of 2 weights surface routes at twice
            // the cost of the plain 1f tiles.
            t.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
            t.waterPathingResistance = 2f;

            t.canFly = false;

            t.meatPoints = 5;
            // This rates the large slime as less dangerous to the player than the red variant,
            // which uses 1.
            t.dangerousToPlayer = 0.8f;

            return t;
        }


        // Define how this creature interacts with other creatures
        public override void EstablishRelationships()
        {
            // Each call records either how LargeSlime treats another type or, in the By forms, how
            // that type treats LargeSlime.
            Relationships r = new(LargeSlime);

            // This blanket pass over every registered template runs first. It ignores every
            // quantified type in both directions, and the named calls below come after it.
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
            // Ignoring its own type and RedSlime keeps the two large slimes off each other, while
            // the four smaller slime types are listed as prey at 0.6.
            r.Ignores(LargeSlime);
            r.Ignores(RedSlimeCritob.RedSlime);

            // Improve default relations with eat and fear mechanics
            // Eats
            r.Eats(CreatureTemplate.Type.Slugcat, 0.5f);
            r.Eats(CreatureTemplate.Type.Scavenger, 0.5f);
            // Prey intensities run from 0.1 for the leeches to 0.8 for lizards and salamanders.
            // Types not named fall back to DefaultRelationship, which is Eats at 0.5.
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
            // DropBug is both prey at 0.5 and a predator of this slime at full intensity, so each
            // side is set to eat the other.
            r.EatenBy(CreatureTemplate.Type.Vulture, 0.6f);
            r.EatenBy(CreatureTemplate.Type.KingVulture, 0.6f);
            // RedLizard is set as a predator only for LargeSlime, not for the red variant.
            r.EatenBy(CreatureTemplate.Type.RedLizard, 0.8f);

            // Fears
            r.Fears(CreatureTemplate.Type.DaddyLongLegs, 1);
            // Vulture and KingVulture are set both to eat the slime (0.6) and to be feared by it
            // (0.7 and 0.9).
            r.Fears(CreatureTemplate.Type.Vulture, 0.7f);
            r.Fears(CreatureTemplate.Type.KingVulture, 0.9f);
            r.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);
            r.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);
            r.Fears(CreatureTemplate.Type.MirosBird, 1f);
            r.Fears(CreatureTemplate.Type.BigEel, 1f);

            // Feared By
            r.FearedBy(CreatureTemplate.Type.LizardTemplate, 0.8f);
            // Most of these types are also on the Eats list, so they are set to fear the creature
            // that hunts them; Slugcat fears it at full intensity.
            r.FearedBy(CreatureTemplate.Type.Salamander, 0.8f);
            r.FearedBy(CreatureTemplate.Type.Spider, 0.8f);
            r.FearedBy(CreatureTemplate.Type.BigSpider, 0.8f);
            r.FearedBy(CreatureTemplate.Type.SpitterSpider, 0.8f);
            r.FearedBy(CreatureTemplate.Type.Scavenger, 0.7f);
            r.FearedBy(CreatureTemplate.Type.Slugcat, 1f);

            // MSC compatibility
            if (ModManager.MSC)
            {
                // MoreSlugcatsEnums types are used only when ModManager.MSC is true, the same flag
                // that selects Yeek pathing in CreateTemplate.
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.Yeek, 0.8f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.ScavengerElite, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.ScavengerKing, 0.5f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.1f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);
                r.Eats(MoreSlugcatsEnums.CreatureTemplateType.TrainLizard, 0.8f);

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
        /// The empty body leaves allowed as it arrived, so this hook changes no connection's
        /// legality.
        /// </summary>
        public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
        {
        }
        public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
        {
            // Shortcut entrances are forced legal. A ShortcutEntrance tile sets allowed to true,
            // while any other tile, such as a floor tile, keeps whatever allowed already held,
            // null included.
            allowed = map.room.GetTile(tilePos).Terrain == Room.Tile.TerrainType.ShortcutEntrance ? true : allowed;
        }

        // Define alternate names for CreatureType.Create
        public override IEnumerable<string> WorldFileAliases()
        {
            // Any of these three spellings in a world file resolves to this type; the first is
            // also used as the dev map name below.
            yield return "lslm";
            yield return "largeslime";
            yield return "LargeSlime";
        }

        // Description of values on devsheet
        public override IEnumerable<RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
        {
            yield return RoomAttractivenessPanel.Category.LikesWater;
            yield return RoomAttractivenessPanel.Category.LikesOutside;
        }

        public override string DevtoolsMapName(AbstractCreature acrit) => "lslm";
        public override Color DevtoolsMapColor(AbstractCreature acrit) => Ext.MenuGrey;

        // Create ItemProperties instance corresponding to this creature
        public override ItemProperties Properties(Creature crit)
        {
            // Only a Slime body gets SlimeProperties. The @ prefix is C# verbatim-identifier
            // syntax, so the variable is plain slime.
            if (crit is Slime @slime) {
                return new SlimeProperties(slime);
            }
            // Any other creature yields null; the ! only silences the nullable warning.
            return null!;
        }
    }
}
