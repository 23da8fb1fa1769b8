/*
 * Gel variant whose constructor sets gelColor to Unity's preset yellow.
 */
using UnityEngine;

namespace Slimes;

public class YellowGel : Gel
{
    public YellowGel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = Color.yellow;
    }
}
