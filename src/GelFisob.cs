/*
 * Registers the gel item type with Fisobs and rebuilds GelAbstract objects from saved data. Every
 * gel shares one GelProperties instance.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using RWCustom;
using System;

namespace Slimes;

sealed class GelFisob : Fisob
{
    public GelFisob() : base(Gel)
    {
        Icon = new SimpleIcon("icon_SmallSlime", Ext.MenuGrey);
    }

    public static readonly AbstractPhysicalObject.AbstractObjectType Gel = new("Gel", true);
    private static readonly GelProperties properties = new GelProperties();

    public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock? unlock)
    {
        string[] sData = saveData.CustomData.Split(';');
        // With fewer than five fields, every slot becomes null, so each TryParse fails and falls
        // back to its default.
        if (sData.Length < 5)
        {
            sData = new string[5];
        }
        // These values override the constructor's defaults. For example, "0.3;0.8;1.2;1;2" yields
        // hue 0.3, saturation 0.8, scaleX 1.2, scaleY 1 and damage 2.
        return new GelAbstract(world, saveData.Pos, saveData.ID)
        {
            hue = float.TryParse(sData[0], out var h) ? h : 0f,
            saturation = float.TryParse(sData[1], out var s) ? s : 1f,
            scaleX = float.TryParse(sData[2], out var sx) ? sx : 1f,
            scaleY = float.TryParse(sData[3], out var sy) ? sy : 1f,
            damage = float.TryParse(sData[4], out var d) ? d : 0f
        };
    }

    public override ItemProperties? Properties(PhysicalObject forObject)
    {
        return properties;
    }
}
