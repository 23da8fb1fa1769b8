/*
 * Tests the gel items: what a dead green slime leaves, how a slugcat holds, eats and throws it,
 * how its save string round-trips through the Fisobs registry, and how drawing fails when the
 * atlas lacks a needed element. Rooms come from Given.Room, and food is read back from the
 * slugcat's quarterFoodPoints.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Fisobs.Core;
using MoreSlugcats;
using RWCustom;
using UnityEngine;
using Xunit;

namespace Slimes.Tests;

public class GelTests
{
    [Fact]
    public void A_green_slime_leaves_gel_that_a_slugcat_holds_in_one_hand_eats_and_throws()
    {
        var room = Given.Room();
        var slugcat = Given.Slugcat(room, 10);
        Given.Spawn<Slime>(room, "gslm", 20).Die();
        var gels = room.updateList.OfType<GreenGel>().ToArray();
        Assert.Equal(3, gels.Length);
        Assert.Equal(new Color(0.1f, 0.8f, 0f), gels[0].gelColor);

        Assert.True(slugcat.SlugcatGrab(gels[0]));
        // A gel takes only one hand, so the second grasp stays empty after the grab.
        Assert.Null(slugcat.grasps[1]);
        slugcat.BiteEdibleObject(true);
        Assert.Equal(4, slugcat.quarterFoodPoints);
        Assert.True(gels[0].slatedForDeletion);

        // After switching the class to Saint, the same bite is expected to leave the counter at 3,
        // down from the 4 read after the first bite.
        slugcat.SlugCatClass = MoreSlugcatsEnums.SlugcatStatsName.Saint;
        slugcat.SlugcatGrab(gels[1]);
        slugcat.BiteEdibleObject(true);
        Assert.Equal(3, slugcat.quarterFoodPoints);

        slugcat.SlugcatGrab(gels[2]);
        slugcat.ThrowObject(0, true);
        Assert.Empty(gels[2].grabbedBy);
        // The throw empties grabbedBy and sends the gel off at more than 20 units per frame on x.
        Assert.True(gels[2].firstChunk.vel.x > 20f);

        // Starting from 5 shows that ScavCollectScore writes the score: it must come back as 0.
        int score = 5;
        Content.FisobFor(gels[2].abstractPhysicalObject.type).Properties(gels[2]).ScavCollectScore(null, ref score);
        Assert.Equal(0, score);
    }

    [Fact]
    public void A_gel_save_string_parses_back_through_its_fisob_and_is_realized_again()
    {
        var room = Given.Room();
        var fisob = Assert.Single(Content.Fisobs);
        // The five-field custom data given to Parse must appear unchanged at the end of the saved
        // string, after the ID, type and position fields.
        var gel = fisob.Parse(room.world, new EntitySaveData(fisob.Type, new EntityID(-1, 7), room.GetWorldCoordinate(new IntVector2(10, 3)), "0.25;0.5;1.5;2;0.75"), null);
        string saved = gel.ToString();
        Assert.Equal("ID.-1.7<oA>Gel<oA>0.10.3.-1<oA>0.25;0.5;1.5;2;0.75", saved);

        var loaded = SaveState.AbstractPhysicalObjectFromString(room.world, saved);
        Assert.Equal(saved, loaded.ToString());
        room.abstractRoom.AddEntity(loaded);
        loaded.RealizeInRoom();
        Assert.IsType<Gel>(loaded.realizedObject);
        Assert.Contains(loaded.realizedObject, room.updateList);

        // A save string with only two data fields loads with the values 0;1;1;1;0 in their place.
        Assert.EndsWith("<oA>0;1;1;1;0", SaveState.AbstractPhysicalObjectFromString(room.world, "ID.-1.8<oA>Gel<oA>0.10.3.-1<oA>0.5;0.5").ToString());
    }

    [Fact]
    public void Drawing_a_slime_fails_when_its_atlas_lacks_the_slime_element()
    {
        // Builds a throwaway mod folder that holds the real Slime.png but an atlas index listing
        // only icon_SmallSlime. It swaps in an atlas manager that reads from that folder, and the
        // finally block restores the game's manager and deletes the folder even when an assert
        // fails.
        var folder = Directory.CreateTempSubdirectory();
        Directory.CreateDirectory(Path.Combine(folder.FullName, "atlases"));
        File.Copy(Path.Combine(Host.ModFolder, "atlases", "Slime.png"), Path.Combine(folder.FullName, "atlases", "Slime.png"));
        File.WriteAllText(Path.Combine(folder.FullName, "atlases", "Slime.txt"), "{\"frames\": {\"icon_SmallSlime.png\": {}}}");
        var gameAtlases = Futile.atlasManager;
        Futile.atlasManager = new FAtlasManager { modFolder = folder.FullName };
        try
        {
            var room = Given.Room();
            Given.Spawn<Slime>(room, "gslm", 8);
            // Drawing the green slime must throw an error whose message names the missing Slime
            // element.
            var error = Assert.ThrowsAny<Exception>(() => room.game.cameras[0].DrawUpdate());
            Assert.Contains("Slime", error.Message);
        }
        finally
        {
            Futile.atlasManager = gameAtlases;
            folder.Delete(true);
        }
    }
}
