// Stand-in for the game Rain World: graphics modules, drawables and the room camera that keeps a sprite
// leaser for each and draws it every frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
}

public class GraphicsModule : IDrawable
{
    public PhysicalObject owner;
    public bool culled;

    /// <summary>
    /// This stub ignores internalContainers; the game's module uses it to decide whether to keep a
    /// list of objects held in its own sprite containers.
    /// </summary>
    public GraphicsModule(PhysicalObject owner, bool internalContainers)
    {
        this.owner = owner;
    }

    public virtual void Reset()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
    }
}

public struct RoomPalette
{
    public Color blackColor;
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public FSprite[] sprites;
        public IDrawable drawableObject;

        public SpriteLeaser(IDrawable drawableObject, RoomCamera rCam)
        {
            this.drawableObject = drawableObject;
            drawableObject.InitiateSprites(this, rCam);
            drawableObject.ApplyPalette(this, rCam, rCam.currentPalette);
            drawableObject.AddToContainer(this, rCam, null);
        }

        public void RemoveAllSpritesFromContainer()
        {
            foreach (var sprite in sprites)
                sprite?.RemoveFromContainer();
        }
    }

    public RainWorldGame game;
    public Room room;
    public Vector2 pos;
    /// <summary>
    /// This stub uses one fixed palette that sets only a black color, where the game loads each
    /// room's palette from its palette texture.
    /// </summary>
    public RoomPalette currentPalette = new() { blackColor = new Color(0f, 0f, 0f) };
    public Dictionary<string, FContainer> containers = new();
    public Dictionary<object, SpriteLeaser> spriteLeasers = new();

    public RoomCamera(RainWorldGame game)
    {
        this.game = game;
    }

    public FContainer ReturnFContainer(string layerName)
    {
        if (!containers.TryGetValue(layerName, out var container))
            containers[layerName] = container = new FContainer();
        return container;
    }

    /// <summary>Draws the room: a new object gets its graphics module and a sprite leaser, and every leaser draws.</summary>
    public void DrawUpdate(float timeStacker = 1f)
    {
        foreach (var obj in room.updateList)
        {
            if (spriteLeasers.ContainsKey(obj))
                continue;
            if (obj is PhysicalObject physical && physical.graphicsModule == null)
                physical.InitiateGraphicsModule();
            var drawable = (obj as PhysicalObject)?.graphicsModule ?? obj as IDrawable;
            if (drawable != null)
                spriteLeasers[obj] = new SpriteLeaser(drawable, this);
        }
        foreach (var (owner, leaser) in spriteLeasers.ToArray())
        {
            if (((UpdatableAndDeletable)owner).room != room)
            {
                leaser.RemoveAllSpritesFromContainer();
                spriteLeasers.Remove(owner);
            }
            else
                leaser.drawableObject.DrawSprites(leaser, this, timeStacker, pos);
        }
    }
}
