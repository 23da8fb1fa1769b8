// Stand-in for the game Rain World: a room of tiles built from text rows, its objects, their body
// chunks and the plain terrain physics that stops them.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class Room
{
    public class Tile
    {
        public class TerrainType : ExtEnum<TerrainType>
        {
            public TerrainType(string value, bool register = false) : base(value, register) { }

            public static readonly TerrainType Air = new("Air", true);
            public static readonly TerrainType Solid = new("Solid", true);
            public static readonly TerrainType Floor = new("Floor", true);
            public static readonly TerrainType Slope = new("Slope", true);
            public static readonly TerrainType ShortcutEntrance = new("ShortcutEntrance", true);
        }

        public TerrainType Terrain;
        public bool wormGrass;

        public bool Solid => Terrain == TerrainType.Solid;
    }

    public const float TileSize = 20f;

    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public AImap aimap;
    public readonly Tile[,] tiles;
    public List<UpdatableAndDeletable> updateList = new();
    public List<SoundID> soundsPlayed = new();
    public float darkness;
    readonly List<(Creature creature, IntVector2 exit, int frames)> inShortcuts = new();
    static readonly Tile outside = new() { Terrain = Tile.TerrainType.Solid };
    bool evenUpdate;

    /// <summary>
    /// Builds a room from text rows, the top row first: '#' solid, '.' air, '-' floor platform,
    /// '/' slope, 'o' shortcut entrance.
    /// </summary>
    public Room(RainWorldGame game, string[] rows)
    {
        this.game = game;
        world = game.world;
        abstractRoom = new AbstractRoom(world, world.abstractRooms.Count) { realizedRoom = this };
        world.abstractRooms.Add(abstractRoom);
        aimap = new AImap(this);
        tiles = new Tile[rows.Max(r => r.Length), rows.Length];
        for (int x = 0; x < TileWidth; x++)
            for (int y = 0; y < TileHeight; y++)
            {
                string row = rows[rows.Length - 1 - y];
                tiles[x, y] = new Tile
                {
                    Terrain = (x < row.Length ? row[x] : '#') switch
                    {
                        '#' => Tile.TerrainType.Solid,
                        '-' => Tile.TerrainType.Floor,
                        '/' => Tile.TerrainType.Slope,
                        'o' => Tile.TerrainType.ShortcutEntrance,
                        _ => Tile.TerrainType.Air
                    }
                };
            }
    }

    public int TileWidth => tiles.GetLength(0);
    public int TileHeight => tiles.GetLength(1);

    public bool IsPositionInsideBoundries(IntVector2 pos) => pos.x >= 0 && pos.y >= 0 && pos.x < TileWidth && pos.y < TileHeight;

    public Tile GetTile(IntVector2 pos) => IsPositionInsideBoundries(pos) ? tiles[pos.x, pos.y] : outside;
    public Tile GetTile(Vector2 pos) => GetTile(GetTilePosition(pos));
    public Tile GetTile(WorldCoordinate pos) => GetTile(pos.Tile);

    public IntVector2 GetTilePosition(Vector2 pos) => new(Mathf.FloorToInt(pos.x / TileSize), Mathf.FloorToInt(pos.y / TileSize));

    public Vector2 MiddleOfTile(IntVector2 pos) => new((pos.x + 0.5f) * TileSize, (pos.y + 0.5f) * TileSize);
    public Vector2 MiddleOfTile(WorldCoordinate pos) => MiddleOfTile(pos.Tile);

    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => GetWorldCoordinate(GetTilePosition(pos));
    public WorldCoordinate GetWorldCoordinate(IntVector2 pos) => new(abstractRoom.index, pos.x, pos.y, -1);

    public IntVector2 RandomTile() => new(UnityEngine.Random.Range(0, TileWidth), UnityEngine.Random.Range(0, TileHeight));

    public IEnumerable<IntVector2> ShortcutEntrances() =>
        from x in Enumerable.Range(0, TileWidth)
        from y in Enumerable.Range(0, TileHeight)
        where tiles[x, y].Terrain == Tile.TerrainType.ShortcutEntrance
        select new IntVector2(x, y);

    /// <summary>The direction from an entrance toward its open side, the way a creature comes out.</summary>
    public IntVector2 ShorcutEntranceHoleDirection(IntVector2 pos) =>
        new[] { new IntVector2(-1, 0), new IntVector2(1, 0), new IntVector2(0, -1), new IntVector2(0, 1) }
            .FirstOrDefault(d => !GetTile(pos + d).Solid);

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        if (!updateList.Contains(obj))
            updateList.Add(obj);
    }

    /// <summary>
    /// In this stub a sound is only recorded in soundsPlayed, and position, chunk, volume, pitch
    /// and loop are ignored; the game plays it through the room's sound system.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos) => soundsPlayed.Add(soundId);
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) => soundsPlayed.Add(soundId);
    public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch) => soundsPlayed.Add(soundId);

    /// <summary>
    /// Returns the single room-wide darkness field for every point and ignores the camera, where
    /// the game works the value out for the given point.
    /// </summary>
    public float DarknessOfPoint(RoomCamera rCam, Vector2 pos) => darkness;

    /// <summary>Takes a creature into the shortcut at this entrance; it comes out of the room's other entrance a few frames later.</summary>
    public void EnterShortcut(Creature creature, IntVector2 entrance)
    {
        // The game sends the creature along the shortcut's own path to where it leads. This stub
        // skips the path: the creature comes out at the first other entrance after a fixed 20
        // frames, or at the same entrance if the room has no other.
        var exit = ShortcutEntrances().Where(e => e != entrance).DefaultIfEmpty(entrance).First();
        creature.enteringShortCut = null;
        creature.inShortcut = true;
        creature.room = null;
        inShortcuts.Add((creature, exit, 20));
    }

    /// <summary>One frame: every object updates, deleted ones are dropped, touching chunks collide, graphics and shortcuts move on.</summary>
    public void Update()
    {
        evenUpdate = !evenUpdate;
        world.rainCycle.timer++;
        foreach (var obj in updateList.ToArray())
            if (!obj.slatedForDeletion && obj.room == this)
                obj.Update(evenUpdate);
        updateList.RemoveAll(o => o.slatedForDeletion || o.room != this);

        var objects = updateList.OfType<PhysicalObject>().ToArray();
        for (int i = 0; i < objects.Length; i++)
            for (int j = i + 1; j < objects.Length; j++)
            {
                if (objects[i].collisionLayer != objects[j].collisionLayer)
                    continue;
                foreach (var a in objects[i].bodyChunks)
                    foreach (var b in objects[j].bodyChunks)
                        if (Custom.DistLess(a.pos, b.pos, a.rad + b.rad))
                        {
                            objects[i].Collide(objects[j], a.index, b.index);
                            objects[j].Collide(objects[i], b.index, a.index);
                        }
            }
        foreach (var obj in objects)
            obj.graphicsModule?.Update();

        for (int i = inShortcuts.Count - 1; i >= 0; i--)
        {
            var (creature, exit, frames) = inShortcuts[i];
            inShortcuts[i] = (creature, exit, frames - 1);
            if (frames > 1)
                continue;
            inShortcuts.RemoveAt(i);
            creature.SpitOutOfShortCut(exit, this, true);
        }
    }
}

public class AImap
{
    public class AItile
    {
        /// <summary>
        /// This is the only field this stub fills in, and it is worked out from the tiles on each
        /// request; the game reads its AI tiles from a map built when the room loads.
        /// </summary>
        public bool narrowSpace;
    }

    public Room room;

    public AImap(Room room)
    {
        this.room = room;
    }

    // A tile is narrow when it is open with solid tiles above and below it.
    public AItile getAItile(IntVector2 pos) => new()
    {
        narrowSpace = !room.GetTile(pos).Solid && room.GetTile(pos + new IntVector2(0, 1)).Solid && room.GetTile(pos + new IntVector2(0, -1)).Solid
    };

    public AItile getAItile(WorldCoordinate pos) => getAItile(pos.Tile);
    public AItile getAItile(Vector2 pos) => getAItile(room.GetTilePosition(pos));
}

public struct MovementConnection
{
    public class MovementType : ExtEnum<MovementType>
    {
        public MovementType(string value, bool register = false) : base(value, register) { }

        public static readonly MovementType Standard = new("Standard", true);
        public static readonly MovementType ReachOverGap = new("ReachOverGap", true);
        public static readonly MovementType ReachUp = new("ReachUp", true);
        public static readonly MovementType ReachDown = new("ReachDown", true);
        public static readonly MovementType SemiDiagonalReach = new("SemiDiagonalReach", true);
        public static readonly MovementType DropToFloor = new("DropToFloor", true);
        public static readonly MovementType DropToClimb = new("DropToClimb", true);
        public static readonly MovementType DropToWater = new("DropToWater", true);
        public static readonly MovementType ShortCut = new("ShortCut", true);
        public static readonly MovementType NPCTransportation = new("NPCTransportation", true);
        public static readonly MovementType OpenDiagonal = new("OpenDiagonal", true);
        public static readonly MovementType Slope = new("Slope", true);
        public static readonly MovementType CeilingSlope = new("CeilingSlope", true);
        public static readonly MovementType OffScreenMovement = new("OffScreenMovement", true);
        public static readonly MovementType BetweenRooms = new("BetweenRooms", true);
    }

    public MovementType type;
    public WorldCoordinate startCoord;
    public WorldCoordinate destinationCoord;
    public int distance;

    public MovementConnection(MovementType type, WorldCoordinate startCoord, WorldCoordinate destinationCoord, int distance)
    {
        this.type = type;
        this.startCoord = startCoord;
        this.destinationCoord = destinationCoord;
        this.distance = distance;
    }

    public IntVector2 StartTile => startCoord.Tile;
    public IntVector2 DestTile => destinationCoord.Tile;

    public static bool operator ==(MovementConnection a, MovementConnection b) =>
        a.type == b.type && a.startCoord == b.startCoord && a.destinationCoord == b.destinationCoord && a.distance == b.distance;
    public static bool operator !=(MovementConnection a, MovementConnection b) => !(a == b);
    public override bool Equals(object obj) => obj is MovementConnection c && c == this;
    public override int GetHashCode() => HashCode.Combine(type, startCoord, destinationCoord);
}

public static class SharedPhysics
{
    public struct TerrainCollisionData
    {
        public Vector2 pos, lastPos, vel;
        public float rad;
        public IntVector2 contactPoint;
        public bool goThroughFloors;

        public TerrainCollisionData(Vector2 pos, Vector2 lastPos, Vector2 vel, float rad, IntVector2 contactPoint, bool goThroughFloors)
        {
            this.pos = pos;
            this.lastPos = lastPos;
            this.vel = vel;
            this.rad = rad;
            this.contactPoint = contactPoint;
            this.goThroughFloors = goThroughFloors;
        }
    }

    // Stops a circle moving down or up at the first tile row on its way that blocks it.
    public static TerrainCollisionData VerticalCollision(Room room, TerrainCollisionData cd) =>
        Vertical(room, cd, t => t.Solid || t.Terrain == Room.Tile.TerrainType.Floor && !cd.goThroughFloors, true);

    /// <summary>
    /// Slopes here stop a falling circle the way a flat tile would, where the game moves the circle
    /// onto the slope's surface according to the slope's direction.
    /// </summary>
    public static TerrainCollisionData SlopesVertically(Room room, TerrainCollisionData cd) =>
        Vertical(room, cd, t => t.Terrain == Room.Tile.TerrainType.Slope, false);

    /// <summary>
    /// This is a simplified form of the game's terrain collision: only the tile row holding the
    /// circle's centre is tested, where the game tests the rows the circle spans.
    /// </summary>
    public static TerrainCollisionData HorizontalCollision(Room room, TerrainCollisionData cd)
    {
        int dir = Math.Sign(cd.vel.x);
        if (dir == 0)
            return cd;
        int row = room.GetTilePosition(cd.pos).y;
        int from = room.GetTilePosition(cd.lastPos + new Vector2(dir * cd.rad, 0f)).x;
        int to = room.GetTilePosition(cd.pos + new Vector2(dir * cd.rad, 0f)).x;
        for (int x = from; x != to + dir; x += dir)
        {
            if (x == room.GetTilePosition(cd.lastPos).x || !room.GetTile(new IntVector2(x, row)).Solid)
                continue;
            cd.pos.x = (dir > 0 ? x * Room.TileSize : (x + 1) * Room.TileSize) - dir * cd.rad;
            cd.vel.x = 0f;
            cd.contactPoint.x = dir;
            break;
        }
        return cd;
    }

    static TerrainCollisionData Vertical(Room room, TerrainCollisionData cd, Func<Room.Tile, bool> blocks, bool canHitCeiling)
    {
        int dir = cd.vel.y > 0f ? 1 : -1;
        if (dir > 0 && !canHitCeiling)
            return cd;
        int column = room.GetTilePosition(cd.pos).x;
        int from = room.GetTilePosition(cd.lastPos + new Vector2(0f, dir * cd.rad)).y;
        int to = room.GetTilePosition(cd.pos + new Vector2(0f, dir * cd.rad)).y;
        for (int y = from; y != to + dir; y += dir)
        {
            var tile = room.GetTile(new IntVector2(column, y));
            if (y == room.GetTilePosition(cd.lastPos).y || !blocks(tile) || tile.Terrain == Room.Tile.TerrainType.Floor && dir > 0)
                continue;
            cd.pos.y = (dir > 0 ? y * Room.TileSize : (y + 1) * Room.TileSize) - dir * cd.rad;
            cd.vel.y = 0f;
            cd.contactPoint.y = dir;
            break;
        }
        return cd;
    }
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletion;

    public virtual void Update(bool eu)
    {
    }

    public virtual void Destroy() => slatedForDeletion = true;
}

public class BodyChunkConnection
{
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos, lastPos, vel;
    public float rad, mass;
    public IntVector2 contactPoint;
    public bool goThroughFloors;

    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner;
        this.index = index;
        this.pos = lastPos = pos;
        this.rad = rad;
        this.mass = mass;
    }

    /// <summary>
    /// This is always 0 in this stub, so no chunk is ever treated as in water; the game measures
    /// how far the chunk lies below the water level.
    /// </summary>
    public float submersion => 0f;

    /// <summary>One frame of motion: gravity, air friction, velocity, then the terrain stops the chunk.</summary>
    public void Update()
    {
        lastPos = pos;
        vel.y -= owner.gravity;
        vel *= owner.airFriction;
        pos += vel;
        var cd = new SharedPhysics.TerrainCollisionData(pos, lastPos, vel, rad, default, goThroughFloors);
        cd = SharedPhysics.VerticalCollision(owner.room, cd);
        cd = SharedPhysics.HorizontalCollision(owner.room, cd);
        cd = SharedPhysics.SlopesVertically(owner.room, cd);
        pos = cd.pos;
        vel = cd.vel;
        contactPoint = cd.contactPoint;
        if (contactPoint.y < 0)
            vel.x *= 1f - owner.surfaceFriction;
    }

    public void MoveFromOutsideMyUpdate(bool eu, Vector2 moveTo) => pos = moveTo;
}

public class PhysicalObject : UpdatableAndDeletable
{
    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections = new BodyChunkConnection[0];
    public float airFriction = 0.999f, gravity = 0.9f, bounce, surfaceFriction = 0.4f, waterFriction, buoyancy;
    public int collisionLayer;
    public List<Creature.Grasp> grabbedBy = new();
    public GraphicsModule graphicsModule;

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
    }

    public BodyChunk firstChunk => bodyChunks[0];
    public float TotalMass => bodyChunks.Sum(c => c.mass);
    /// <summary>
    /// Fixed at 0 here, as each chunk's is, where the game derives it from the chunks' submersion.
    /// </summary>
    public float Submersion => 0f;

    public bool GoThroughFloors
    {
        get => firstChunk.goThroughFloors;
        set
        {
            foreach (var chunk in bodyChunks)
                chunk.goThroughFloors = value;
        }
    }

    public virtual void InitiateGraphicsModule()
    {
    }

    public virtual void Collide(PhysicalObject otherObject, int myChunk, int otherChunk)
    {
    }

    public override void Update(bool eu)
    {
        foreach (var chunk in bodyChunks)
            chunk.Update();
        abstractPhysicalObject.pos = room.GetWorldCoordinate(firstChunk.pos);
    }

    /// <summary>Puts the object into a room at the middle of its abstract tile.</summary>
    public virtual void PlaceInRoom(Room placeRoom) => PlaceAtTile(placeRoom, abstractPhysicalObject.pos.Tile);

    // Adds the object to the room with every chunk at rest in the middle of the tile.
    protected void PlaceAtTile(Room placeRoom, IntVector2 tile)
    {
        placeRoom.AddObject(this);
        foreach (var chunk in bodyChunks)
        {
            chunk.pos = chunk.lastPos = placeRoom.MiddleOfTile(tile);
            chunk.vel = Vector2.zero;
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        abstractPhysicalObject.Destroy();
    }
}
