/*
 * Gel variant whose constructor sets gelColor to a muted brown.
 */
using UnityEngine;

namespace Slimes;

public class BrownGel : Gel
{
    public BrownGel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = new Color(0.7f, 0.5f, 0.4f);
    }
}
