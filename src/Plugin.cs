/*
 * BepInEx entry point that, on enable, registers eight slime critters and the gel item with
 * Fisobs.
 */
using BepInEx;
using Fisobs.Core;


namespace Slimes;

[BepInPlugin("org.dual.Slimes", "Slimes", "1.0.1")]
sealed class Plugin : BaseUnityPlugin
{
    public void OnEnable()
    {
        Content.Register(new SmallSlimeCritob());
        Content.Register(new GreenSlimeCritob());
        Content.Register(new YellowSlimeCritob());
        Content.Register(new PinkSlimeCritob());
        Content.Register(new BlueSlimeCritob());
        Content.Register(new LargeSlimeCritob());
        Content.Register(new RedSlimeCritob());
        Content.Register(new PoisonSlimeCritob());
        // Registering GelFisob lets gel items be parsed and given their properties.
        Content.Register(new GelFisob());
    }
}
