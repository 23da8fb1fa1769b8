/*
 * Gel variant whose constructor sets gelColor to light blue.
 */
using UnityEngine;

namespace Slimes;

public class BlueGel : Gel
{
    public BlueGel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = new Color(0.2f, 0.5f, 1f);
    }
}
