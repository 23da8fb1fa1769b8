/*
 * A gel is a single-chunk object that lands on the Items layer, is picked up automatically and is
 * eaten in one bite for one food point. It is drawn as a half-size white sprite tinted gelColor.
 * InitiateSprites creates the sprite and places it, DrawSprites moves it every frame, and
 * ApplyPalette colours it. Throwing by the player does nothing extra.
 */
using UnityEngine;

namespace Slimes;

/// <summary>
/// The gel a slime leaves when it breaks apart: one body chunk that a slugcat carries in one hand,
/// throws or eats in one bite, drawn as one sprite in gelColor.
/// </summary>
public class Gel : PhysicalObject, IDrawable, Player.IPlayerEdible
{
    public Color gelColor;
    /// <summary>
    /// Counts down once per bite; the gel is eaten when the count reaches 0.
    /// </summary>
    private int bites = 1;

    public Gel(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        gelColor = Color.white;
        // One chunk of radius 5 and mass 0.1, so the sprite code only ever reads firstChunk.
        bodyChunks = new BodyChunk[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.1f) };
        airFriction = 0.99f;
        gravity = 0.9f;
        surfaceFriction = 0.4f;
        collisionLayer = 2;
    }

    public int BitesLeft => bites;
    public int FoodPoints => 1;

    bool Player.IPlayerEdible.Edible => true;
    bool Player.IPlayerEdible.AutomaticPickUp => true;
    void Player.IPlayerEdible.ThrowByPlayer() { }

    void Player.IPlayerEdible.BitByPlayer(Creature.Grasp grasp, bool eu)
    {
        // With one bite, the first bite brings the count to 0, and a Player grabber then eats the
        // gel at once.
        bites--;
        room.PlaySound(SoundID.Slugcat_Eat_Water_Nut, firstChunk.pos);
        if (bites == 0 && grasp.grabber is Player player)
        {
            player.ObjectEaten(this);
            // The gel is credited to the player, then the hand is freed, then the object is
            // destroyed.
            grasp.Release();
            Destroy();
        }
    }

    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[] { new FSprite("Futile_White", true) { scale = 0.5f } };
        AddToContainer(sLeaser, rCam, null);
    }

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        // Interpolates between the last and current chunk positions by timeStacker, so the sprite
        // moves smoothly between physics frames.
        sLeaser.sprites[0].x = Mathf.Lerp(firstChunk.lastPos.x, firstChunk.pos.x, timeStacker) - camPos.x;
        sLeaser.sprites[0].y = Mathf.Lerp(firstChunk.lastPos.y, firstChunk.pos.y, timeStacker) - camPos.y;
    }

    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        sLeaser.sprites[0].color = gelColor;
    }

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        // Removing the sprite first means that moving it to a new container does not leave it in
        // the old one.
        sLeaser.RemoveAllSpritesFromContainer();
        (newContainer ?? rCam.ReturnFContainer("Items")).AddChild(sLeaser.sprites[0]);
    }
}
