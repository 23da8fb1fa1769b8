/*
 * Checks what each camera draws for slimes, spit and gel by reading the sprites it keeps per
 * object in spriteLeasers: element names, colours, scales, positions and containers. Each test
 * builds a fresh room with Given.Room, spawns creatures by world-file name at a tile column, and
 * then advances frames with Host.Run or calls DrawUpdate directly before reading the sprites.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Slimes.Tests;

public class DrawingTests
{
    [Fact]
    public void A_green_slime_is_drawn_as_a_body_and_a_pixel_in_its_colour_and_size()
    {
        var room = Given.Room();
        var camera = room.game.cameras[0];
        camera.pos = new Vector2(5f, 5f);
        var slime = Given.Spawn<Slime>(room, "gslm", 8);

        Host.Run(room, 2);

        var sprites = camera.spriteLeasers[slime].sprites;
        Assert.Equal(("Slime", "pixel"), (sprites[0].element, sprites[1].element));
        Assert.Equal((slime.color, Color.white), (sprites[0].color, sprites[1].color));
        Assert.Equal((2.45f, 2.45f), (sprites[0].scaleX, sprites[0].scaleY));
        // The camera sits at (5, 5), so every sprite is placed at the slime's chunk position minus
        // 5 on each axis.
        Assert.All(sprites, s => Assert.Equal((slime.firstChunk.pos.x - 5f, slime.firstChunk.pos.y - 5f), (s.x, s.y)));
        Assert.All(sprites, s => Assert.Same(camera.ReturnFContainer("Midground"), s.container));
    }

    [Fact]
    public void The_body_stretches_rising_and_squashes_on_landing_while_hops_wait()
    {
        var room = Given.Room();
        var slime = Given.Spawn<Slime>(room, "gslm", 8);
        Host.Run(room, 3);
        var body = room.game.cameras[0].spriteLeasers[slime].sprites[0];
        slime.firstChunk.vel = new Vector2(0f, 12f);

        // The loop runs for at most 100 frames, stopping once forbidHop is set, and keeps the
        // tallest body scaleY seen. The rest scale is 2.45, so a stretch of up to 1.3 times gives
        // at most 3.185. A landing squash of down to 0.7 times gives at least 1.715, which is why
        // the final scale must fall between 1.715 and 2.4.
        float highest = 0f;
        int frame = 0;
        for (; frame < 100 && !slime.forbidHop; frame++)
        {
            Host.Run(room, 1);
            highest = System.Math.Max(highest, body.scaleY);
        }
        Assert.InRange(highest, 2.5f, 2.45f * 1.3f);
        Assert.InRange(body.scaleY, 2.45f * 0.7f, 2.4f);
        Assert.Contains(SoundID.Slugcat_Roll_Init, room.soundsPlayed);

        // forbidHop is still set at this point, so even with a long time since the last hop, Hop
        // must leave the vertical speed at 0.
        slime.timeSinceHop = 1000;
        slime.Hop(slime.firstChunk.pos, slime.firstChunk.pos + new Vector2(0f, 100f));
        Assert.Equal(0f, slime.firstChunk.vel.y);

        // Thirty frames later the hop lock has cleared and the body is back at its rest scale.
        Host.Run(room, 30);
        Assert.False(slime.forbidHop);
        Assert.Equal(2.45f, body.scaleY);
    }

    [Fact]
    public void Bites_shrink_the_body_and_dark_spots_darken_it()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 4);
        var small = Given.Spawn<SmallSlime>(room, "sslm", 6);
        // Darkness is raised before the large slime spawns, and the large slime's body is expected
        // in the darkened colour (0.35, 0.25, 0.2).
        room.darkness = 0.5f;
        var large = Given.Spawn<Slime>(room, "lslm", 20);
        Host.Run(room, 1);

        slugcat.SlugcatGrab(small);
        // Two bites on the small slime must leave its body at 0.3 of its 1.05 rest scale, compared
        // to three decimal places.
        slugcat.BiteEdibleObject(true);
        slugcat.BiteEdibleObject(true);
        Host.Run(room, 1);

        var leasers = room.game.cameras[0].spriteLeasers;
        Assert.Equal(1.05f * 0.3f, leasers[small].sprites[0].scaleX, 3);
        Assert.Equal(new Color(0.35f, 0.25f, 0.2f), leasers[large].sprites[0].color);
    }

    [Fact]
    public void Gel_and_spit_are_drawn_in_their_colours()
    {
        var room = Given.Room();
        var pink = Given.Spawn<Slime>(room, "pslm", 4);
        Given.Spawn<Slime>(room, "bslm", 20).Die();
        room.AddObject(new SlimeSpit(pink.firstChunk.pos, new Vector2(0f, 5f), pink));

        // A single DrawUpdate without running any frames, so the spit is drawn just as it was
        // added.
        room.game.cameras[0].DrawUpdate();

        var leasers = room.game.cameras[0].spriteLeasers;
        Assert.Equal(new Color(1f, 0.3f, 0.7f), leasers.Single(l => l.Key is SlimeSpit).Value.sprites[0].color);
        // First rather than Single, because the dead blue slime leaves more than one blue gel.
        Assert.Equal(new Color(0.2f, 0.5f, 1f), leasers.First(l => l.Key is BlueGel).Value.sprites[0].color);
    }
}
