using System;
using System.Collections.Generic;
using System.Linq;
using Fisobs.Core;
using MoreSlugcats;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using Fisobs.Properties;
using UnityEngine;
using RWCustom;
using System.Security.Policy;
using DevInterface;

namespace Slimes
{
    /// <summary>
    /// The template and pathing match the small slime's, but the poison slime has fewer predators
    /// and its own unlock, icon colour and world names.
    /// </summary>
    sealed class PoisonSlimeCritob : Critob
    {
        // A creature type definition acts as a unique identifier
        public static readonly CreatureTemplate.Type PoisonSlime = new("PoisonSlime", true);
        /// <summary>
        /// Named after the creature so sandbox lookups by "PoisonSlime" find both the creature and
        /// its unlock.
        /// </summary>
        public static readonly MultiplayerUnlocks.SandboxUnlockID PoisonUnlock = new("PoisonSlime", true);


        // Constructor
        public PoisonSlimeCritob() : base(PoisonSlime)
        {
            // Define some metadata for ACE spawns
            Icon = new SimpleIcon("icon_SmallSlime", new Color(0.40f, 0.13f, 0.50f));
            // The costs match the small slime's, so either type weighs the same against the spawn
            // budget.
            LoadedPerformanceCost = 40f;
            SandboxPerformanceCost = new SandboxPerformanceCost(0.2f, 0.4f);
            ShelterDanger = ShelterDanger.Safe;

            CreatureName = "Poison Slime";

            // The kill score is zero by default, as with the small slime.
            RegisterUnlock(KillScore.Configurable(0), PoisonUnlock, parent: MultiplayerUnlocks.SandboxUnlockID.Slugcat);
        }

        // Define the CreatureTemplate and the attributes of the creature
        public override CreatureTemplate CreateTemplate()
        {
            // Every value below matches the small slime, so changing one without the other makes
            // the two types behave differently.
            var patience = 200;
            var baseDamageResistance = 0.2f;
            var baseStunResistance = 1.2f;
            var blunt = 5f;
            var explosion = 0.5f;
            var meatPoints = 0;
            // A body size of 0.5 is used by the game when weighing the slime in grabs and
            // collisions.
            var bodySize = 0.5f;

            // With the default set to Ignores, creatures left out of EstablishRelationships leave
            // this slime alone.
            var formula = new CreatureFormula(this)
            {
                DefaultRelationship = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0.25f),
                HasAI = true,
                InstantDeathDamage = 1f,
                Pathing = PreBakedPathing.Ancestral(ModManager.MSC ? MoreSlugcatsEnums.CreatureTemplateType.Yeek : CreatureTemplate.Type.GreenLizard),
                TileResistances = new()
                {
                    Air = new(1f, PathCost.Legality.Allowed),
                    OffScreen = new(1f, PathCost.Legality.Allowed),
                    Floor = new(1f, PathCost.Legality.Allowed),
                    Wall = new(1f, PathCost.Legality.Allowed),
                    Ceiling = new(1f, PathCost.Legality.Allowed),
                    Corridor = new(3f, PathCost.Legality.Allowed),
                },
                ConnectionResistances = new()
                {
                    Standard = new(1f, PathCost.Legality.Allowed),
                    OpenDiagonal = new(1f, PathCost.Legality.Allowed),
                    ShortCut = new(1f, PathCost.Legality.Allowed),
                    NPCTransportation = new(1f, PathCost.Legality.Allowed),
                    OffScreenMovement = new(1f, PathCost.Legality.Allowed),
                    BetweenRooms = new(1f, PathCost.Legality.Allowed),
                },
                DamageResistances = new()
                {
                    // Values are multipliers of Creature.Template.baseDamageResistance and Creature.Template.baseStunResistance
                    // Default damage types are Blunt, Stab, Water, Explosion, Electric, Bite
                    Base = baseDamageResistance,
                    Explosion = explosion,
                    Blunt = blunt
                },
                StunResistances = new()
                {
                    Base = baseStunResistance,
                    Explosion = explosion,
                    Blunt = blunt
                }
            };

            // The assignments below replace the values IntoTemplate produced.
            var template = formula.IntoTemplate();

            template.offScreenSpeed = 0.1f;
            template.abstractedLaziness = patience;
            template.roamBetweenRoomsChance = 0.07f;
            template.bodySize = bodySize;
            template.stowFoodInDen = true;
            template.shortcutSegments = 2;
            template.grasps = 1;
            template.visualRadius = 800f;
            template.movementBasedVision = 0.65f;
            template.communityInfluence = 0.1f;
            template.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
            template.waterPathingResistance = 2f;
            template.canFly = false;
            // With zero meat points, a predator gains no food from eating it.
            template.meatPoints = meatPoints;


            // Stops the slimes from instantly murdering the slugcat and prevents the game from breaking when removing slimes in dev tools
            template.dangerousToPlayer = 0f;

            //Additional variables. Currently only "smallCreature." Turns on rock throwing, making them cowardly, etc.
            template.smallCreature = true;


            // Return the template
            return template;
        }

        // Set up the relationships between this creature and other types
        public override void EstablishRelationships()
        {
            // A later call for the same type replaces an earlier one, so the specific entries
            // below override the quantified loop.
            var self = new Relationships(PoisonSlime);

            foreach (var template in StaticWorld.creatureTemplates)
            {
                // Every quantified type is set to mutual ignore first; the Fly line below then
                // makes flies food.
                if (template.quantified)
                {
                    // Don't eat their friends lol
                    self.Ignores(template.type);
                    self.IgnoredBy(template.type);
                }


            }

            // Ignored by Drop Bugs
            self.IgnoredBy(CreatureTemplate.Type.DropBug);


            // Ignored by Tentacle Plants
            self.IgnoredBy(CreatureTemplate.Type.TentaclePlant);


            // Ignored by Lantern Mice
            self.IgnoredBy(CreatureTemplate.Type.LanternMouse);


            // Other Relationships

            self.Eats(CreatureTemplate.Type.Fly, 0.2f);                                 // Eat Flies
            // Spiders, jetfish and cicadas are not listed as predators here, so they ignore this
            // slime yet it still fears them below.
            self.EatenBy(CreatureTemplate.Type.Slugcat, 0.4f);                          // Can be killed by Player
            self.EatenBy(GreenSlimeCritob.GreenSlime, 0.3f);                     // Can be killed by Green Slimes
            self.EatenBy(YellowSlimeCritob.YellowSlime, 0.3f);                   // Can be killed by Yellow Slimes
            self.EatenBy(BlueSlimeCritob.BlueSlime, 0.3f);                       // Can be killed by Blue Slimes
            self.EatenBy(PinkSlimeCritob.PinkSlime, 0.3f);                       // Can be killed by Pink Slimes
            // The large slime is the weakest predator at 0.1, though it is feared fully.
            self.EatenBy(LargeSlimeCritob.LargeSlime, 0.1f);                     // Can be killed by Large Slime

            // Fears
            self.Fears(CreatureTemplate.Type.Slugcat, 0.8f);                            // Afraid of Player
            self.Fears(CreatureTemplate.Type.BrotherLongLegs, 1f);                      // Afraid of Brother Long Legs
            self.Fears(CreatureTemplate.Type.DaddyLongLegs, 1f);                        // Afraid of Daddy Long Legs
            self.Fears(CreatureTemplate.Type.Vulture, 0.7f);                            // Afraid of Vultures
            self.Fears(CreatureTemplate.Type.KingVulture, 0.9f);                        // Afraid of King Vultures
            self.Fears(CreatureTemplate.Type.PoleMimic, 0.8f);                          // Afraid of Pole Mimics
            self.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f);                      // Afraid of Tentacle Plants
            self.Fears(CreatureTemplate.Type.MirosBird, 1f);                            // Afraid of Miros Birds
            self.Fears(CreatureTemplate.Type.BigEel, 1f);                               // Scared of Leviathans
            self.Fears(CreatureTemplate.Type.JetFish, 0.6f);                            // Scared of Jetfish
            self.Fears(CreatureTemplate.Type.CicadaA, 0.8f);                            // Scared of Cicadas
            self.Fears(CreatureTemplate.Type.CicadaB, 0.8f);                            // Scared of Cicadas
            self.Fears(CreatureTemplate.Type.Spider, 0.5f);                             // Scared of orange spiders
            // Fear alone makes the AI run; with no EatenBy entry these spiders do not hunt this
            // slime.
            self.Fears(CreatureTemplate.Type.BigSpider, 0.7f);                          // Scared of Big Spiders
            self.Fears(CreatureTemplate.Type.SpitterSpider, 0.7f);                      // Scared of Spitter Spiders
            self.Fears(CreatureTemplate.Type.Leech, 0.3f);                              // Scared of Leeches
            self.Fears(CreatureTemplate.Type.SeaLeech, 0.3f);                           // Scared of Sea Leeches
            self.Fears(GreenSlimeCritob.GreenSlime, 1f);                         // Scared of Green Slimes
            self.Fears(YellowSlimeCritob.YellowSlime, 1f);                       // Scared of Yellow Slimes
            self.Fears(BlueSlimeCritob.BlueSlime, 1f);                           // Scared of Blue Slimes
            self.Fears(PinkSlimeCritob.PinkSlime, 1f);                           // Scared of Pink Slimes
            self.Fears(LargeSlimeCritob.LargeSlime, 1f);                         // Scared of Large Slimes
            self.Fears(RedSlimeCritob.RedSlime, 1f);                           // Scared of Exploding Slimes
            // Checked so More Slugcats enum values are only used when that mod is loaded.
            if (ModManager.MSC)
            {
                // Creatures added by More Slugcats
                self.IgnoredBy(MoreSlugcatsEnums.CreatureTemplateType.Yeek);                // Ignored by Yeeks
                // Unlike the small slime, mother spiders are feared (0.6) but are not predators
                // here.
                self.EatenBy(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.5f);         // Can be killed by Slugpups

                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs, 1f);      // Afraid of TLLs
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.MirosVulture, 1f);        // Afraid of Miros Vultures
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, 1f);         // Afraid of Hunter Daddies
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.StowawayBug, 1f);         // Afraid of Stowaways
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.BigJelly, 1f);            // Afraid of Jelly Fish
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.Inspector, 0.8f);         // Scared of Inspectors
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.SlugNPC, 0.8f);           // Scared of Slugpups
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.JungleLeech, 0.3f);       // Scared of Jungle Leeches
                self.Fears(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.6f);      // Scared of Mother Spiders
            }
        }

        // Logic for the creature has been moved to a seperate class file for readability.
        public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
        {
            // The cast assumes the realized body is a Slime; the method below always builds a
            // SmallSlime.
            return new SlimeAI(acrit, (Slime)acrit.realizedCreature);
        }

        // Create Realized Creature
        public override Creature CreateRealizedCreature(AbstractCreature acrit)
        {
            // This builds the same SmallSlime body as the small slime, so the body code is shared
            // between the two.
            return new SmallSlime(acrit);
        }

        // Allowing and Denying Movement
        public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
        {
            
        }
        /// <summary>
        /// Leaving allowed unset defers to the template's resistance tables.
        /// </summary>
        public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
        {
           
        }


        // World File Aliases
        public override System.Collections.Generic.IEnumerable<string> WorldFileAliases()
        {
            // Only these two names spawn it from world files, so "slm" still means the small
            // slime.
            yield return "poisonslime";
            yield return "PoisonSlime";
        }

        public override IEnumerable<RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
        {
            yield return RoomAttractivenessPanel.Category.LikesWater;
            yield return RoomAttractivenessPanel.Category.LikesOutside;
        }
        public override string DevtoolsMapName(AbstractCreature acrit)
        {
            // This is the same map label as the small slime's, so the dev map does not tell the
            // two apart.
            return "slm";
        }
        public override Color DevtoolsMapColor(AbstractCreature acrit)
        {
            return Ext.MenuGrey;
        }

        public override ItemProperties Properties(Creature crit)
        {
            // Returns null for anything other than a Slime, which applies no item properties.
            return crit is Slime slime ? new SlimeProperties(slime) : null;
        }
    }
}
