/*
 * Abstract, saveable form of the gel item. It holds hue, saturation, scale and damage, and becomes
 * a Gel when realized. It also writes those five values in a form that GelFisob.Parse reads back.
 */
using Fisobs.Core;
using System.Runtime.CompilerServices;

namespace Slimes;

sealed class GelAbstract : AbstractPhysicalObject
{
    public float hue;
    public float saturation;
    public float scaleX;
    public float scaleY;
    public float damage;

    public GelAbstract(World world, WorldCoordinate pos, EntityID ID) : base(world, GelFisob.Gel, null, pos, ID)
    {
        scaleX = 1f;
        scaleY = 1f;
        saturation = 0.5f;
        hue = 1f;
    }

    public override void Realize()
    {
        base.Realize();
        if (realizedObject == null)
            realizedObject = new Gel(this);
    }

    public override string ToString()
    {
        // The field order here must match the indices GelFisob.Parse reads.
        return this.SaveToString($"{hue};{saturation};{scaleX};{scaleY};{damage}");
    }
}
