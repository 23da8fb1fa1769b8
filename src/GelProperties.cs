/*
 * Item rules for gel: it is throwable, held in one hand, ignored by scavengers, and edible.
 */
using Fisobs.Items;
using Fisobs.Properties;
using static Player;
using MoreSlugcats;

namespace Slimes;

sealed class GelProperties : ItemProperties
{
    public override void Throwable(Player player, ref bool throwable) => throwable = true;
    /// <summary>
    /// A score of 0 gives gel no value to scavengers as loot, and the next two overrides do the
    /// same for weapon pickup and use.
    /// </summary>
    public override void ScavCollectScore(Scavenger scavenger, ref int score) => score = 0;

    public override void ScavWeaponPickupScore(Scavenger scav, ref int score) => score = 0;

    public override void ScavWeaponUseScore(Scavenger scav, ref int score) => score = 0;

    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
    {
        grabability = ObjectGrabability.OneHand;
    }
    public override void Nourishment(Player player, ref int quarterPips)
    {
        // Saint is given -1 quarter pips, while every other slugcat gets 4.
        if (player.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Saint)
        {
            quarterPips = -1;
        }
        else {
            quarterPips = 4;
        }
        
    }
}
