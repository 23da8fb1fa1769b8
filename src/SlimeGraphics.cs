/*
 * Draws a slime and runs a small squash-and-stretch simulation for it. The constructor fixes the
 * colour, a per-ID size factor and a scale chosen by type. Reset places a one-row point array on
 * the first body chunk, and Update moves that point with gravity, terrain collision and a tether
 * to the chunk while turning vertical speed and landings into sprite stretch. InitiateSprites must
 * run before Update does real work, because it creates the sprite array that Update rescales.
 * DrawSprites places both sprites at the chunk's interpolated position, and ApplyPalette darkens
 * the body sprite by room darkness.
 */
using RWCustom;
using UnityEngine;
using System;
using DevInterface;
using Random = UnityEngine.Random;
using MoreSlugcats;
using HUD;

namespace Slimes
{
    public class SlimeGraphics : GraphicsModule
    {
        private readonly Slime slm;
        private readonly CustomAtlases customAtlases;
        private FAtlas slimeAtlas;
        /// <summary>
        /// Each row is one point: index 0 is position, 1 is last position and 2 is velocity. Only
        /// one row exists, so loops over rows run once.
        /// </summary>
        private readonly Vector2[,] body = new Vector2[1, 3];
        private readonly float sizeFac;
        /// <summary>
        /// Base sprite scale picked by creature type in the constructor; types not matched there
        /// keep the default of 0.
        /// </summary>
        private float size;
        private RoomPalette roomPalette;
        public Color spriteColor;
        private FSprite[] sprites;
        /// <summary>
        /// Landing state: wasInAir marks that the last ground check failed, and dropOnGround marks
        /// a squash in progress. fallSpeed holds the last airborne vertical velocity, then counts
        /// up toward 0 while squashing.
        /// </summary>
        private bool onGround;
        private bool wasInAir;
        private bool dropOnGround;
        private float fallSpeed = 0f;




        public SlimeGraphics(Slime slime) : base(slime, false)
        {
            // Call the constructor of GraphicsModule showing this is our, uh, graphics.

            slm = slime;
            customAtlases = new CustomAtlases();



            // Set the colors.
            if (slime.creatureType == "Large Slime")
                spriteColor = new Color(0.7f, 0.5f, 0.4f);
            else if (slime.creatureType == "Small Slime")
                spriteColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
            else
                spriteColor = slm.color;

            // Saves the global random state and seeds it with the creature ID, so sizeFac is the
            // same for the same creature each time. It then restores the state, so later random
            // calls elsewhere are unaffected.
            Random.State state = UnityEngine.Random.state;
            UnityEngine.Random.InitState(slime.abstractCreature.ID.RandomSeed);
            sizeFac = Custom.ClampedRandomVariation(0.8f, 0.2f, 0.5f);
            body = new Vector2[1, 3];
            UnityEngine.Random.state = state;

            // Set sizes.
            if (slm.creatureType == "Small Slime")
                size = 1.05f;

            else if (slm.creatureType == "Poison Slime")
                size = 1.05f;
            else if (slm.creatureType == "Green Slime")
                size = 2.45f;
            else if (slm.creatureType == "Yellow Slime")
                size = 2.3f;
            else if (slm.creatureType == "Pink Slime")
                size = 2.3f;
            else if (slm.creatureType == "Blue Slime")
                size = 2.3f;
            else if (slm.creatureType == "Large Slime")
                size = 4.2f;
            else if (slm.creatureType == "Red Slime")
                size = 4.2f;

        }

        public override void Reset()
        {
            // Set the body up.

            base.Reset();
            Vector2 vector = Custom.RNV();
            for (int i = 0; i < body.GetLength(0); i++)
            {
                // With one row, i is 0 and the random direction adds no offset. The point starts
                // on the first chunk with zero velocity and a last position equal to its position,
                // so it does not jump on the first frame.
                body[i, 0] = slm.firstChunk.pos - vector * i;
                body[i, 1] = body[i, 0];

                body[i, 2] *= 0f;



            }

        }

        public override void Update()
        {
            // Ran every game frame.

            base.Update();


            if (culled) return;


            float verticalSpeed = body[0, 2].y;
            // Rising speed stretches the sprite up to 1.3; for example, a vertical velocity of 4
            // gives 1.2. Falling or standing still gives 1.
            float stretch = Mathf.Clamp(1f + verticalSpeed * 0.05f, 1f, 1.3f);
            // A negative y contact means the chunk touches ground below.
            onGround = (slm.bodyChunks[0].contactPoint.y < 0);

            if (!onGround)
            {
                fallSpeed = verticalSpeed;
                wasInAir = true;
            }
            else if (wasInAir)
            {
                wasInAir = false;
                dropOnGround = true;
                // Landing sound volume comes from the stored (negative) vertical velocity's size and
                // is kept between 1 and 10.
                slm.room.PlaySound(SoundID.Slugcat_Roll_Init, slm.bodyChunks[0], false, Mathf.Clamp(-fallSpeed * 2.5f, 1f, 10f), 1.5f);
            }
            // While squashing, hops are blocked and fallSpeed rises by 1 per frame, keeping
            // stretch below 1. For example, with size 2.3 and fallSpeed -9, stretch is 1 -
            // 0.54/2.3, about 0.77. Once fallSpeed reaches 0 or more, the clamp returns exactly 1,
            // which ends the squash and allows hops again.
            if (dropOnGround)
            {
                slm.forbidHop = true;
                fallSpeed++;
                stretch = Mathf.Clamp(1f + fallSpeed * 0.06f / size, 0.7f, 1f);

                if (stretch == 1f)
                {
                    fallSpeed = 0;
                    dropOnGround = false;
                    slm.forbidHop = false;
                }
            }
            for (int i = 0; i < body.GetLength(0); i++)
            {
                // Simple integration: the last position is saved and velocity is added. Velocity
                // is then damped by air friction and pulled down by gravity.
                body[i, 1] = body[i, 0];
                body[i, 0] += body[i, 2];
                body[i, 2] *= slm.airFriction;
                body[i, 2].y -= slm.gravity;
                // Height scales by stretch and width by its inverse, keeping their product at size
                // squared. Each bite removes 0.35 of the scale, down to 0 at three bites (1 - 1.05
                // clamps to 0). Only sprites[0] is touched, since there is one row.
                sprites[i].scaleY = (size * stretch) * Mathf.Clamp(1f - slm.biteTimes * 0.35f, 0f, 1f);
                sprites[i].scaleX = (size / stretch) * Mathf.Clamp(1f - slm.biteTimes * 0.35f, 0f, 1f);
            }


            for (int j = 0; j < body.GetLength(0); j++)
            {
                // The collision radius shrinks by 0.5 per row, times sizeFac. The vertical,
                // horizontal and slope passes each return an updated position and velocity.
                SharedPhysics.TerrainCollisionData cd = new SharedPhysics.TerrainCollisionData(body[j, 0], body[j, 1], body[j, 2], (2.5f - j * 0.5f) * this.sizeFac, default(IntVector2), slm.firstChunk.goThroughFloors);
                cd = SharedPhysics.VerticalCollision(slm.room, cd);
                cd = SharedPhysics.HorizontalCollision(slm.room, cd);
                cd = SharedPhysics.SlopesVertically(slm.room, cd);
                body[j, 0] = cd.pos;
                body[j, 2] = cd.vel;

                if (cd.contactPoint.y < 0)
                {
                    // Ground contact cuts horizontal speed to 40% each frame.
                    body[j, 2].x *= 0.4f;
                }




                if (j == 0)
                {
                    // Moves the first point to exactly 5 * sizeFac from the chunk along their line
                    // and adds the same shift to its velocity, so it follows the chunk like a rope
                    // of fixed length.
                    Vector2 correction = Custom.DirVec(body[j, 0], slm.firstChunk.pos) * (Vector2.Distance(body[j, 0], slm.firstChunk.pos) - 5f * sizeFac);
                    body[j, 0] += correction;
                    body[j, 2] += correction;
                }
                else
                {
                    // Later rows split the correction evenly with the previous row, so both move
                    // toward the rest distance.
                    Vector2 correction = Custom.DirVec(body[j, 0], body[j - 1, 0]) * (Vector2.Distance(body[j, 0], body[j - 1, 0]) - 5f * sizeFac);
                    body[j, 0] += correction * 0.5f;
                    body[j, 2] += correction * 0.5f;
                    body[j - 1, 0] -= correction * 0.5f;
                    body[j - 1, 2] -= correction * 0.5f;
                }

            }



        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Configure Sprites

            slimeAtlas = customAtlases.LoadAtlases("Slime");

            // Stores the array in the field too, so Update can rescale the sprites; until this
            // runs the field is null.
            sLeaser.sprites = new FSprite[2];
            sprites = sLeaser.sprites;

            sLeaser.sprites[0] = (this.sprites[0] = new FSprite("Slime", true));
            sLeaser.sprites[0].scale = (this.sprites[0].scale = size);

            sLeaser.sprites[0].color = (this.sprites[0].color = this.spriteColor);
            // The second sprite is a white pixel, scaled like the body and drawn at the same
            // point.
            sLeaser.sprites[1] = (this.sprites[1] = new FSprite("pixel", true));

            sLeaser.sprites[1].scale = (this.sprites[1].scale = size);
            sLeaser.sprites[1].color = (this.sprites[1].color = Color.white);

            this.AddToContainer(sLeaser, rCam, null);

            base.InitiateSprites(sLeaser, rCam);
        }
        public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
        {
            // Generic Transfer to Room Containers stuff.
            sLeaser.RemoveAllSpritesFromContainer();
            // Removing the sprites first keeps them from being added twice when moved between
            // containers; with no container given, they go to Midground.
            if (newContainer == null)
            {
                newContainer = rCam.ReturnFContainer("Midground");
            }
            for (int i = 0; i < sLeaser.sprites.Length; i++)
            {
                newContainer.AddChild(sLeaser.sprites[i]);
            }

        }
        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            if (culled) return;



            // Both sprites sit at the chunk position, interpolated between the last and current
            // frame by timeStacker and shifted into screen space by camPos. The simulated body
            // point is not used here.
            sLeaser.sprites[0].x = Mathf.Lerp(slm.bodyChunks[0].lastPos.x, slm.bodyChunks[0].pos.x, timeStacker) - camPos.x;
            sLeaser.sprites[0].y = Mathf.Lerp(slm.bodyChunks[0].lastPos.y, slm.bodyChunks[0].pos.y, timeStacker) - camPos.y;


            sLeaser.sprites[1].x = Mathf.Lerp(slm.bodyChunks[0].lastPos.x, slm.bodyChunks[0].pos.x, timeStacker) - camPos.x;
            sLeaser.sprites[1].y = Mathf.Lerp(slm.bodyChunks[0].lastPos.y, slm.bodyChunks[0].pos.y, timeStacker) - camPos.y;



            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);



        }

        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            // Darkness 0 keeps spriteColor, and 1 gives the palette's black; 0.5 lands halfway.
            // This replaces the colour set in InitiateSprites, while the pixel sprite stays white.
            float f = slm.room.DarknessOfPoint(rCam, slm.firstChunk.pos);
            sLeaser.sprites[0].color = Color.Lerp(spriteColor, palette.blackColor, f);

            base.ApplyPalette(sLeaser, rCam, palette);
        }
    }
}
