/*
 * Gel variant whose constructor sets gelColor to pink (1, 0.3, 0.7).
 */
using UnityEngine;

namespace Slimes;

public class PinkGel : Gel
{
    public PinkGel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = new Color(1f, 0.3f, 0.7f);
    }
}
