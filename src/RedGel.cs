/*
 * Gel variant whose constructor sets gelColor to Unity's pure red.
 */
using UnityEngine;

namespace Slimes;

public class RedGel : Gel
{
    public RedGel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = Color.red;
    }
}
