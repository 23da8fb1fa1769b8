/*
 * Tells the game how a player may hold and eat a slime, choosing from the slime's creature type
 * string and whether it is alive each time it is asked.
 */
using Fisobs.Core;
using Fisobs.Properties;
using MoreSlugcats;

namespace Slimes
{
    sealed class SlimeProperties : ItemProperties
    {
        readonly Slime Slime;

        public SlimeProperties(Slime Slime)
        {
            this.Slime = Slime;
        }

        public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
        {
            // Small Poison or Small slimes should be grabbable.
            if (Slime.creatureType == "Small Slime" || Slime.creatureType == "Poison Slime")
                grabability = Player.ObjectGrabability.OneHand;

            else if (Slime.creatureType == "Green Slime" || Slime.creatureType == "Yellow Slime" || Slime.creatureType == "Blue Slime" || Slime.creatureType == "Pink Slime")
            {
                // Live Green and Blue slimes can't be grabbed; Yellow and Pink slimes, and dead
                // Green or Blue ones, need two hands.
                if (Slime.State.alive && (Slime.creatureType == "Green Slime" || Slime.creatureType == "Blue Slime"))
                    grabability = Player.ObjectGrabability.CantGrab;
                else
                    grabability = Player.ObjectGrabability.TwoHands;

            }
            else
            {
                // Every other type, including ones not named, can't be grabbed while alive and can
                // only be dragged once dead.
                if (Slime.State.alive)
                    grabability = Player.ObjectGrabability.CantGrab;
                else
                    grabability = Player.ObjectGrabability.Drag;
            }
        }


        public override void Nourishment(Player player, ref int quarterPips)
        {
            // Saint gets -1; every other class gets 4 quarter pips, one full food pip.
            if (player.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Saint)
                quarterPips = -1;

            else
                quarterPips = 4;
        }

    }
}
