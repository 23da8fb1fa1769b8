using System.Linq;
using RWCustom;
using UnityEngine;

namespace Slimes;

/// <summary>
/// A shot of a spitting slime: it flies by its velocity and falls, stuns the first creature other
/// than its owner that it touches, and is gone after a hit, on solid terrain or after 60 frames.
/// </summary>
public class SlimeSpit : UpdatableAndDeletable, IDrawable
{
    public Vector2 pos;
    public Vector2 lastPos;
    public Vector2 vel;
    public Slime owner;
    private int life;

    public SlimeSpit(Vector2 pos, Vector2 vel, Slime owner)
    {
        this.pos = lastPos = pos;
        this.vel = vel;
        this.owner = owner;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        lastPos = pos;
        vel.y -= 0.9f;
        pos += vel;
        life++;

        // Chunks are tested against the whole way flown this frame, so a fast shot cannot pass through one.
        Vector2 step = pos - lastPos;
        foreach (Creature creature in room.updateList.OfType<Creature>().ToArray())
        {
            if (creature == owner)
                continue;
            foreach (BodyChunk chunk in creature.bodyChunks)
            {
                float t = Mathf.Clamp01(((chunk.pos.x - lastPos.x) * step.x + (chunk.pos.y - lastPos.y) * step.y) / (step.magnitude * step.magnitude + 0.001f));
                if (Custom.DistLess(lastPos + step * t, chunk.pos, chunk.rad + 2f))
                {
                    creature.Violence(null, vel * 0.05f, chunk, null, Creature.DamageType.Blunt, 0.1f, 40f);
                    Destroy();
                    return;
                }
            }
        }

        if (room.GetTile(pos).Solid || life > 60)
            Destroy();
    }

    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[] { new FSprite("Futile_White", true) { scale = 0.3f } };
        AddToContainer(sLeaser, rCam, null);
    }

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        sLeaser.sprites[0].x = Mathf.Lerp(lastPos.x, pos.x, timeStacker) - camPos.x;
        sLeaser.sprites[0].y = Mathf.Lerp(lastPos.y, pos.y, timeStacker) - camPos.y;
    }

    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        sLeaser.sprites[0].color = owner.color;
    }

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        sLeaser.RemoveAllSpritesFromContainer();
        (newContainer ?? rCam.ReturnFContainer("Items")).AddChild(sLeaser.sprites[0]);
    }
}
