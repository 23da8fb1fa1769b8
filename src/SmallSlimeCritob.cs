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
    /// Registers the small slime with Fisobs so the game can build its template, relationships, AI
    /// and body from the overrides below.
    /// </summary>
    sealed class SmallSlimeCritob : Critob
    {
        // A creature type definition acts as a unique identifier
        public static readonly CreatureTemplate.Type SmallSlime = new("SmallSlime", true);
        /// <summary>
        /// The unlock ID shares the creature's name, so sandbox lookups by that name reach both the
        /// creature and its unlock.
        /// </summary>
        public static readonly MultiplayerUnlocks.SandboxUnlockID SmallSlimeUnlock = new("SmallSlime", true);


        // Constructor
        public SmallSlimeCritob() : base(SmallSlime)
        {
            // Define some metadata for ACE spawns
            Icon = new SimpleIcon("icon_SmallSlime", Ext.MenuGrey);
            // Both performance costs are the same as the poison slime's, so swapping one slime
            // type for the other leaves the spawn budget unchanged.
            LoadedPerformanceCost = 40f;
            SandboxPerformanceCost = new SandboxPerformanceCost(0.2f, 0.4f);
            ShelterDanger = ShelterDanger.Safe;

            CreatureName = "Small Slime";

            // The kill score is set to zero, so killing one in sandbox scores nothing unless the
            // player changes it.
            RegisterUnlock(KillScore.Configurable(0), SmallSlimeUnlock, parent: MultiplayerUnlocks.SandboxUnlockID.Slugcat);
        }

        // Define the CreatureTemplate and the attributes of the creature
        public override CreatureTemplate CreateTemplate()
        {
            // Passed to abstractedLaziness below, so raising it changes how long an abstract slime
            // waits before it moves.
            var patience = 200;
            var baseDamageResistance = 0.2f;
            var baseStunResistance = 1.2f;
            // Blunt resistance is 5 against a base of 0.2, so a thrown rock hurts far less than a
            // spear does.
            var blunt = 5f;
            // Used as the explosion multiplier for both damage and stun.
            var explosion = 0.5f;
            // Passed to meatPoints, so a zero here means a kill gives the eater no food.
            var meatPoints = 0;
            var bodySize = 0.5f;

            // The default relationship is Ignores, so any creature not named in
            // EstablishRelationships takes no notice of this slime.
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

            // The template fields below are set after IntoTemplate, so they override whatever the
            // formula produced.
            var template = formula.IntoTemplate();

            // The slime keeps Yeek (or green lizard) pathing, so the movement cost of corridors (3)
            // and of water is set here rather than learned from that creature.
            template.offScreenSpeed = 0.1f;
            template.abstractedLaziness = patience;
            template.roamBetweenRoomsChance = 0.07f;
            template.bodySize = bodySize;
            template.stowFoodInDen = true;
            // A value of 2 means the slime takes up two segments when passing through a shortcut.
            template.shortcutSegments = 2;
            // One grasp lets the slime hold a single object, such as a fly it eats or stores in
            // its den.
            template.grasps = 1;
            template.visualRadius = 800f;
            template.movementBasedVision = 0.65f;
            template.communityInfluence = 0.1f;
            template.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
            template.waterPathingResistance = 2f;
            template.canFly = false;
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
            // Relationships are set in order and a later call for the same type replaces an
            // earlier one, so the specific entries below win over the loop.
            var self = new Relationships(SmallSlime);

            foreach (var template in StaticWorld.creatureTemplates)
            {
                // Every quantified type, such as flies, is first set to mutual ignore. The Fly
                // line below then changes the slime's own side to Eats, while flies keep ignoring
                // it.
                if (template.quantified)
                {
                    // Don't eat their friends lol
                    self.Ignores(template.type);
                    // Creatures that ignore the slime will not prey on it, so any new predator has
                    // to be set with EatenBy after this loop.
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
            // Spiders both eat and are feared, so the AI flees from them, and if caught the slime
            // can still be taken as prey.
            self.EatenBy(CreatureTemplate.Type.SpitterSpider, 0.7f);                    // Can be killed by Spitter Spiders
            self.EatenBy(CreatureTemplate.Type.BigSpider, 0.7f);                        // Can be killed by Big Spiders
            self.EatenBy(CreatureTemplate.Type.JetFish, 0.3f);                          // Can be killed by Jetfish
            self.EatenBy(CreatureTemplate.Type.CicadaA, 0.3f);                          // Can be killed by Cicadas
            self.EatenBy(CreatureTemplate.Type.CicadaB, 0.3f);                          // Can be killed by Cicadas
            // The player is both a predator here and feared (0.8) below, so the slime runs from
            // the slugcat while staying edible to it.
            self.EatenBy(CreatureTemplate.Type.Slugcat, 0.4f);                          // Can be killed by Player
            self.EatenBy(GreenSlimeCritob.GreenSlime, 0.3f);                     // Can be killed by Green Slimes
            self.EatenBy(YellowSlimeCritob.YellowSlime, 0.3f);                   // Can be killed by Yellow Slimes
            self.EatenBy(BlueSlimeCritob.BlueSlime, 0.3f);                       // Can be killed by Blue Slimes
            self.EatenBy(PinkSlimeCritob.PinkSlime, 0.3f);                       // Can be killed by Pink Slimes
            // The large slime has the lowest predator weight (0.1) of all the slime eaters, even
            // though the slime fears it fully (1).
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
            // Fear strength runs from 0 to 1. Weights of 1 cause the strongest flight, and leeches
            // at 0.3 are nearly ignored.
            self.Fears(CreatureTemplate.Type.BigSpider, 0.7f);                          // Scared of Big Spiders (Being both scared of them and killed by them is intentional)
            self.Fears(CreatureTemplate.Type.SpitterSpider, 0.7f);                      // Scared of Spitter Spiders
            self.Fears(CreatureTemplate.Type.Leech, 0.3f);                              // Scared of Leeches
            self.Fears(CreatureTemplate.Type.SeaLeech, 0.3f);                           // Scared of Sea Leeches
            self.Fears(GreenSlimeCritob.GreenSlime, 1f);                         // Scared of Green Slimes
            self.Fears(YellowSlimeCritob.YellowSlime, 1f);                       // Scared of Yellow Slimes
            self.Fears(BlueSlimeCritob.BlueSlime, 1f);                           // Scared of Blue Slimes
            self.Fears(PinkSlimeCritob.PinkSlime, 1f);                           // Scared of Pink Slimes
            self.Fears(LargeSlimeCritob.LargeSlime, 1f);                         // Scared of Large Slimes
            // The red slime is feared but is never set as a predator, so it only scares the slime.
            self.Fears(RedSlimeCritob.RedSlime, 1f);                           // Scared of Exploding Slimes
            // These types exist only when More Slugcats is active; referencing them outside this
            // check would fail.
            if (ModManager.MSC)
            {
                // Creatures added by More Slugcats
                self.IgnoredBy(MoreSlugcatsEnums.CreatureTemplateType.Yeek);                // Ignored by Yeeks
                // The player's slugpup is both a predator and feared, which mirrors how the
                // slugcat is treated.
                self.EatenBy(MoreSlugcatsEnums.CreatureTemplateType.MotherSpider, 0.5f);    // Can be killed by Mother Spiders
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
            // The cast assumes the realized creature is a Slime; CreateRealizedCreature below
            // returns a SmallSlime.
            return new SlimeAI(acrit, (Slime)acrit.realizedCreature);
        }

        // Create Realized Creature
        public override Creature CreateRealizedCreature(AbstractCreature acrit)
        {
            // The poison slime also builds this same body, so any change here affects both types.
            return new SmallSlime(acrit);
        }

        // Allowing and Denying Movement
        public override void ConnectionIsAllowed(AImap map, MovementConnection connection, ref bool? allowed)
        {
            
        }
        /// <summary>
        /// Leaving allowed untouched keeps the decision from the template's tile and connection
        /// resistances.
        /// </summary>
        public override void TileIsAllowed(AImap map, IntVector2 tilePos, ref bool? allowed)
        {
           
        }


        // World File Aliases
        public override System.Collections.Generic.IEnumerable<string> WorldFileAliases()
        {
            // Any of these names in a world file spawns this creature; "slm" is also shown on the
            // dev map.
            yield return "slm";
            yield return "sslm";
            yield return "smallslime";
            yield return "SmallSlime";
        }

        /// <summary>
        /// Dev tools use these categories to describe which rooms attract this creature.
        /// </summary>
        public override IEnumerable<RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
        {
            yield return RoomAttractivenessPanel.Category.LikesWater;
            yield return RoomAttractivenessPanel.Category.LikesOutside;
        }
        public override string DevtoolsMapName(AbstractCreature acrit)
        {
            // The poison slime uses the same label, so on the dev map the two cannot be told
            // apart.
            return "slm";
        }
        public override Color DevtoolsMapColor(AbstractCreature acrit)
        {
            return Ext.MenuGrey;
        }

        public override ItemProperties Properties(Creature crit)
        {
            // Anything that is not a Slime gets null, meaning no extra item properties are
            // applied.
            return crit is Slime slime ? new SlimeProperties(slime) : null;
        }
    }
}
