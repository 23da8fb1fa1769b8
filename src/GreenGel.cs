/*
 * Gel variant whose constructor sets gelColor to bright green.
 */
using UnityEngine;

namespace Slimes;

public class GreenGel : Gel
{
    public GreenGel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = new Color(0.1f, 0.8f, 0);
    }
}
