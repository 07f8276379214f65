/*
 * Drives the game with scripted input through GameDriver and checks the text each "shot" step
 * records. The tests cover props that attack, animate and die, a prop built from a generated
 * animation file, the level 1 flyby's tutorial pictures and the terrain heights. The
 * generated-file test swaps an animation path in Asset_Handler's static ModelPackets table. It
 * puts the path back in a finally block, so later tests still load the real file.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PhantasmLib;
using Xunit;

namespace PhantasmTests
{
    //Animated level props, the level 1 flyby and the terrain
    public class PropTests
    {
        /// <summary>
        /// Shared opening for most scripts below; each test's own steps and shots start from the
        /// game state it leaves.
        /// </summary>
        const string StartLevel0 = "Enter\nwait 1\nEnter\nwait 2\n";

        [Fact]
        public void APropInRangeAttacksAndItsBoltHurtsThePlayerOnce()
        {
            // The first shot has no bolt, and a bolt mesh appears after the stick is held for 48
            // steps. The same "96" text then shows up 8 steps later and again after a further wait
            // of 6, which is how the test checks a single hit.
            string[] shots = GameDriver.Shots(StartLevel0 + "shot\npad LeftStick 0 1 x48\nshot\npad LeftStick 0 1 x8\nshot\nwait 6\nshot\n");
            Assert.DoesNotContain("PropBolt", shots[0]);
            Assert.Contains("mesh Projectiles/Models/PropBolt", shots[1]);
            Assert.Contains("text \"96\" 300 15", shots[2]);
            Assert.Contains("text \"96\" 300 15", shots[3]);
        }

        [Fact]
        public void ATackledPropDiesAndGoesWhileTheOtherKeepsItsAnimation()
        {
            // Moves left 58 and up 5, then presses Space 20 times before waiting. By the first
            // shot no turret mesh is drawn, while the windmill blade entry is.
            string[] shots = GameDriver.Shots(StartLevel0 + "Left x58\nUp x5\nSpace x20\nwait 25\nshot\nwait 10\nshot\n");
            Assert.DoesNotContain("turret", shots[0]);
            Assert.Contains("mesh Levels/Level0/Models/windmill blade DirectionalLight 3.6 2.4 -19.3", shots[0]);
            // Ten waits later the blade entry's middle number has moved from 2.4 to 3.6, so the
            // surviving prop is still animating.
            Assert.Contains("mesh Levels/Level0/Models/windmill blade DirectionalLight 3.6 3.6 -19.3", shots[1]);
            //the windmill still spins with its dust
            Assert.Contains("primitives PointList", shots[1]);
        }

        [Fact]
        public void APropStartsWithTheProjectilesOfTheAnimationItStartsIn()
        {
            GameDriver.Play(StartLevel0 + "wait 1\n");
            // Picks the first packet whose animation file names a turret; with none, FindIndex
            // gives -1 and the indexing below throws.
            int w = Array.FindIndex(Asset_Handler.ModelPackets, p => p.animationFilePath != null && p.animationFilePath.Contains("turret"));
            string turretFile = Asset_Handler.ModelPackets[w].animationFilePath;
            Model model = Asset_Handler.LevelModels[Asset_Handler.ModelPackets[w].ModelArrayRef];
            int bones = model.Bones.Count;
            Matrix[] pose = new Matrix[bones];
            // The model's own bone transforms become the rest pose of the animation set built
            // next, so every bone count matches the model.
            model.CopyBoneTransformsTo(pose);
            //an attack that fires a bolt comes first; both ranges reach the player
            RigidBodyAnimations anims = new RigidBodyAnimations(bones, new string[bones], pose);
            anims.AddAnimation();
            anims.changeAnimName("attack", 0);
            anims.setRange(100, 0);
            anims.setRange(50, 1);
            anims.AddKeyFrame(new Vector3[bones], new Vector3[bones], 0);
            // The bolt goes on the attack animation, index 0, the one the prop starts in.
            anims.attachProjectile("PropBolt", 3, 0);
            anims.AddKeyFrame(new Vector3[bones], new Vector3[bones], 1);
            // The same temporary path the RulesTests round trip writes; tests run one at a time,
            // so the two never overlap.
            string path = Path.Combine(Path.GetTempPath(), "PhantasmTests.rba");
            GraphicsDevice device = new GraphicsDevice();
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 800f / 600, 1, 10000);
            // Each call below advances one sixtieth of a second.
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
            try
            {
                //the second animation is idle, then one with no idle at all
                foreach (string second in new[] { "idle", "rest" })
                {
                    // Renaming animation 1 and saving again means the prop is rebuilt from a file
                    // whose second animation is "idle" on the first pass and "rest" on the second.
                    anims.changeAnimName(second, 1);
                    anims.save(path);
                    Asset_Handler.ModelPackets[w].animationFilePath = path;
                    level_model prop = new level_model(device, null, projection, Asset_Handler.ModelPackets[w].ModelID, 99, new Vector3(-2.5f, 0, -15), Vector3.Zero, -1);
                    Assert.True(prop.DrawModel(time, "DirectionalLightSpecular", Vector3.Zero, device));
                    prop.drawParticles(Vector3.Zero, time);
                    // Both variants must draw, emit particles and update without update returning
                    // true.
                    Assert.False(prop.update(time));
                }
            }
            finally
            {
                // Runs even when an assertion fails, because ModelPackets is static and the other
                // prop tests load this packet.
                Asset_Handler.ModelPackets[w].animationFilePath = turretFile;
            }
        }

        [Fact]
        public void TheFlybyShowsItsTutorialPicturesBeforePlayStarts()
        {
            // Holds the stick for 130 steps, then presses A, DPadDown and A with waits between
            // them.
            string start = "Enter\nwait 1\nEnter\nwait 2\npad LeftStick 0 1 x130\nwait 2\npad A\nwait 1\npad DPadDown\nwait 1\npad A\n";
            // The shots come about 2, 32 and 62 waits in. They show picture 0 without the hero
            // body, then picture 1, then no tutorial sprite and the hero body drawn.
            string[] shots = GameDriver.Shots(start + "wait 2\nshot\nwait 30\nshot\nwait 30\nshot\n");
            Assert.Contains("sprite Levels/Level1/Scripts/Flyby/tutorials/0", shots[0]);
            Assert.DoesNotContain("Hero body", shots[0]);
            Assert.Contains("sprite Levels/Level1/Scripts/Flyby/tutorials/1", shots[1]);
            Assert.DoesNotContain("tutorials", shots[2]);
            Assert.Contains("Hero body", shots[2]);
        }

        [Fact]
        public void TerrainHeightsComeFromTheHeightMapSmoothed()
        {
            GameDriver.Play("");
            GraphicsDevice device = new GraphicsDevice();
            ContentManager content = new ContentManager(null, "Content");
            // Asset_Handler is set up on the same device and content manager before the terrain
            // reads its height map.
            Asset_Handler.StaticInit(device, content, false);
            Terrain terrain = new Terrain(content, device);

            //the map's peak of 160 (row 12, column 18, rows flipped into Z) is spread by smoothing
            Assert.Equal(32, terrain.getWidhtHeight());
            // Row 12 of a 32-row map flipped into Z lands at 31 − 12 = 19, so (18, 19) is the
            // peak's position.
            Assert.Equal(5.1883f, terrain.getHeightValue(18, 19), 3);
            // Heights fall moving away from the peak along Z, from 19 to 15 to 9, and the far
            // corner is near zero.
            Assert.True(terrain.getHeightValue(18, 15) < terrain.getHeightValue(18, 19));
            Assert.True(terrain.getHeightValue(18, 9) < terrain.getHeightValue(18, 15));
            Assert.True(terrain.getHeightValue(0, 0) < 0.01f);
            // 32 by 32 vertices make 31 × 31 cells of two triangles each, 1922 in the drawn list.
            Assert.Contains("primitives TriangleList 1922", GameDriver.Shots(StartLevel0 + "shot\n")[0]);
        }
    }
}
