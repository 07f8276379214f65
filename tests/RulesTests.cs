/*
 * Checks the rules other code relies on. These cover TextParser's value and enum parsing,
 * cParticle emission and drawing, and how CustomBoundingBox merges per-bone boxes. They also cover
 * StaticModelAnimator's interpolation, looping and sound cues, RigidBodyAnimations' keyframe
 * editing and save round trip, and Asset_Handler.TurnToFace. Most tests build objects directly and
 * check return values; the particle tests read the text GameDriver.Drawn records for a draw call.
 * The assembly attribute turns off parallel runs for the whole test assembly, so these tests and
 * PropTests never overlap on the static Asset_Handler tables or the shared temporary animation
 * file.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PhantasmLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhantasmTests
{
    //Rules the jobs rest on: the script parser, bounding boxes, rigid body keyframes and turning
    public class RulesTests
    {
        //a one-shot system whose particles fly along X at 10 units a second
        static cParticle Particles(int count, int perFrame, float life)
        {
            GameDriver.Play("");
            ParticleSystemSettings settings = new ParticleSystemSettings();
            settings.NUM_PARTICLES = count;
            settings.EmitPerFrame = perFrame;
            settings.doOnce = true;
            settings.EmitRadius = Vector2.Zero;
            settings.MaximumAcceleration = Vector3.Zero;
            // Equal minimum and maximum lifetime and velocity, with zero acceleration and zero
            // emit radius, leave nothing random, so a particle's X is 10 times its age.
            settings.MinimumLifetime = settings.MaximumLifetime = life;
            settings.MinimumVelocity = settings.MaximumVelocity = new Vector3(10, 0, 0);
            return new cParticle(settings);
        }

        [Fact]
        public void OnlyLiveParticlesAreDrawnWhateverTheirSlot()
        {
            //slot 0 dies at X 5 and stays empty; slot 1, born later, lives on at X 7.5
            cParticle particles = Particles(2, 1, 1);
            // After 0.5 s the first particle is at X 5. The 0.75 s step takes it to age 1.25, past
            // its one-second life. The second particle, born in that step, reaches 0.75 × 10 =
            // 7.5, which the check expects as "7 0" in the drawn text.
            particles.Update(0.5f, Matrix.Identity);
            particles.Update(0.75f, Matrix.Identity);
            string shot = GameDriver.Drawn(() => particles.Draw2D(new SpriteBatch(null), Vector2.Zero));
            Assert.Contains("sprite default.dds 7 0", shot);
            // No sprite at X 5 shows the dead slot is skipped rather than drawn at its last
            // position.
            Assert.DoesNotContain("sprite default.dds 5 0", shot);
        }

        [Fact]
        public void AOneShotSystemStopsOnceItHasEmittedItsPool()
        {
            //two a frame into a pool of three: the second burst passes the pool size
            cParticle particles = Particles(3, 2, 0.1f);
            // A 0.1 s life with 0.2 s steps means no particle lasts from one update to the next,
            // so any sprite drawn after the third update would have to come from new emission.
            for (int i = 0; i < 3; i++)
                particles.Update(0.2f, Matrix.Identity);
            Assert.DoesNotContain("sprite", GameDriver.Drawn(() => particles.Draw2D(new SpriteBatch(null), Vector2.Zero)));
        }

        [Fact]
        public void TextParserReadsTheValueAfterTheFirstColon()
        {
            // Only the first colon splits, so "Foo: Bar" keeps its second colon, and the trailing
            // space is trimmed. A string with no colon comes back whole, trimmed.
            Assert.Equal("Foo: Bar", TextParser.getStringFromString("Name: Foo: Bar "));
            Assert.Equal("plain", TextParser.getStringFromString(" plain "));
            Assert.Equal(42, TextParser.getIntFromString("Width: 42"));
            Assert.Equal(1.5f, TextParser.getFloatFromString("Speed:1.5"));
            Assert.True(TextParser.getBoolFromString("FullScreen: true"));
            Assert.Equal(200, TextParser.getByteFromString("Red: 200"));
            // A non-numeric value surfaces as a FormatException rather than a default number.
            Assert.Throws<FormatException>(() => TextParser.getIntFromString("Width: wide"));
        }

        [Fact]
        public void UnknownKeywordsMapToNone()
        {
            Assert.Equal(LevelType.KILLALLENEMIES, TextParser.getLevelTypeFromString("Type: KILLALLENEMIES"));
            // Matching is case-sensitive: the lowercase keyword falls to NONE.
            Assert.Equal(LevelType.NONE, TextParser.getLevelTypeFromString("Type: killallenemies"));
            Assert.Equal(ANIMATION2D.SCALE_UPDOWN, TextParser.getAnimation2DFromString("Anim: SCALE_UPDOWN"));
            Assert.Equal(ANIMATION2D.NONE, TextParser.getAnimation2DFromString("Anim: SPIN"));
        }

        [Fact]
        public void CustomBoundingBoxScalesThenMovesEachBoneBoxIntoTheWorldBox()
        {
            BoundingBox unit = new BoundingBox(new Vector3(-1, -1, -1), new Vector3(1, 1, 1));
            CustomBoundingBox box = new CustomBoundingBox(new GraphicsDevice(),
                new[] { unit, unit }, new[] { new Vector3(2, 1, 1), Vector3.One });

            // Box 0 is scaled to X −2..2 and moved by 10 to 8..12, giving the maximum X of 12.
            box.Update(0, Matrix.CreateTranslation(new Vector3(10, 0, 0)));
            //box 1 was never updated, so its local corners still count
            Assert.Equal(new Vector3(-1, -1, -1), box.globalBB.Min);
            Assert.Equal(new Vector3(12, 1, 1), box.globalBB.Max);

            // Box 1 is a unit cube, so a quarter turn about Y keeps it at −1..1 in X and Z.
            // Lifting it by 5 puts it at Y 4..6, while box 0 still supplies the maximum X of 12.
            box.Update(1, Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(new Vector3(0, 5, 0)));
            Assert.Equal(6, box.globalBB.Max.Y, 3);
            Assert.Equal(-1, box.globalBB.Min.X, 3);
            Assert.Equal(12, box.globalBB.Max.X, 3);
        }

        static RigidBodyAnimation Animation(ushort[] flags, float speed, params float[] xs)
        {
            // Every bone in keyframe k sits at X xs[k] with zero rotation and the same speed; the
            // flags array sets the bone count.
            RigidBodyAnimation anim = new RigidBodyAnimation();
            anim.NumKeyFrames = xs.Length;
            anim.kFrames = new RBKeyFrame[xs.Length];
            for (int k = 0; k < xs.Length; k++)
            {
                anim.kFrames[k].TranslationValues = new Vector3[flags.Length];
                anim.kFrames[k].RotationValues = new Vector3[flags.Length];
                for (int b = 0; b < flags.Length; b++)
                    anim.kFrames[k].TranslationValues[b] = new Vector3(xs[k], 0, 0);
            }
            anim.BoneAnimationFlag = flags;
            anim.BoneAnimationSpeed = new float[flags.Length];
            for (int b = 0; b < flags.Length; b++)
                anim.BoneAnimationSpeed[b] = speed;
            return anim;
        }

        [Fact]
        public void StaticModelAnimatorInterpolatesAndLoopsOrHoldsByFlag()
        {
            //bone 0 loops (jump back to the first frame), bone 1 plays once
            StaticModelAnimator animator = new StaticModelAnimator(2);
            // At speed 0.25, each update covers a quarter of the way between two keyframes.
            animator.startAnimation(Animation(new ushort[] { 1, 3 }, 0.25f, 0, 10, 20));
            animator.resetAnimation();

            // Bone 0 reaches 17.5 on the seventh update and shows it again on the eighth. On the
            // ninth it is a quarter of the way from 0 to 10 again.
            float[] expected = { 2.5f, 5, 7.5f, 10, 12.5f, 15, 17.5f, 17.5f, 2.5f };
            for (int i = 0; i < expected.Length; i++)
            {
                animator.update();
                Assert.Equal(expected[i], animator.getTransValues()[0].X, 3);
            }
            // The play-once bone stops at 17.5, never reaching the last keyframe's 20, and sets
            // its end flag.
            Assert.Equal(17.5f, animator.getTransValues()[1].X, 3);
            Assert.True(animator.AnimEndFlag[1]);
            Assert.False(animator.AnimEndFlag[0]);
        }

        [Fact]
        public void StaticModelAnimatorBlendsFromTheLastFrameBackToTheFirst()
        {
            StaticModelAnimator animator = new StaticModelAnimator(1);
            animator.startAnimation(Animation(new ushort[] { 0 }, 0.5f, 0, 10));
            animator.resetAnimation();
            // At half a segment per update the value goes 5, then 10, then 5 on the way back
            // toward 0, and stays at 5 on the fourth update.
            float[] expected = { 5, 10, 5, 5 };
            for (int i = 0; i < expected.Length; i++)
            {
                animator.update();
                Assert.Equal(expected[i], animator.getTransValues()[0].X, 3);
            }
        }

        [Fact]
        public void StaticModelAnimatorStartsASoundOncePerVisitToItsFrame()
        {
            StaticModelAnimator animator = new StaticModelAnimator(1);
            RigidBodyAnimation anim = Animation(new ushort[] { 0 }, 0.25f, 0, 10);
            anim.numSounds = 1;
            anim.soundStartFrame = new[] { 0 };
            animator.startAnimation(anim);
            animator.resetAnimation();
            // At a quarter segment per update, eight updates pass before the animator is on frame
            // 0 again. The cue is therefore true only on the first and ninth updates.
            bool[] expected = { true, false, false, false, false, false, false, false, true };
            for (int i = 0; i < expected.Length; i++)
            {
                animator.update();
                Assert.Equal(expected[i], animator.getSoundStart(0));
            }
        }

        [Fact]
        public void StaticModelAnimatorHoldsASingleKeyframeInEveryMode()
        {
            StaticModelAnimator animator = new StaticModelAnimator(3);
            // A single keyframe at X 4 must hold for every flag value, with no segment to move
            // along.
            animator.startAnimation(Animation(new ushort[] { 1, 2, 3 }, 0.5f, 4));
            animator.resetAnimation();
            for (int i = 0; i < 6; i++)
            {
                animator.update();
                for (int b = 0; b < 3; b++)
                    Assert.Equal(4, animator.getTransValues()[b].X);
            }
        }

        [Fact]
        public void RigidBodyAnimationsKeepsKeyframesAndEventsInStepAndSavesWhatItLoaded()
        {
            RigidBodyAnimations anims = new RigidBodyAnimations(1, new[] { "Root" }, new[] { Matrix.Identity });
            anims.changeAnimName("idle", 0);
            for (int x = 0; x < 3; x++)
                anims.AddKeyFrame(new Vector3[1], new[] { new Vector3(x, 0, 0) }, 0);
            anims.attachSound("hum", 0);
            //a frame put in after frame 0 becomes the current one, and the sound moves up with frame 2
            anims.currentKeyFrame = 0;
            // Frames now read 0, 9, 1, 2 by X.
            anims.AddKeyFrame(new Vector3[1], new[] { new Vector3(9, 0, 0) }, 0);
            Assert.Equal(9, anims.getKeyFrameTranslationValues(0)[0].X);
            Assert.Equal(3, anims.getSoundStartFrame(0, 0));
            anims.currentKeyFrame = 2;
            // Removing frame 2 (X 1) leaves 0, 9, 2, and the sound shifts down with its frame.
            anims.removeKeyFrame(0);
            Assert.Equal(2, anims.getSoundStartFrame(0, 0));
            //removing the last frame steps back onto the new last one and resets the sound on it
            anims.removeKeyFrame(0);
            Assert.Equal(9, anims.getKeyFrameTranslationValues(0)[0].X);
            Assert.Equal(0, anims.getSoundStartFrame(0, 0));
            //an index left past the end, as from a longer animation, appends
            anims.currentKeyFrame = 5;
            // The frame is appended, giving 0, 9, 7, and becomes current.
            anims.AddKeyFrame(new Vector3[1], new[] { new Vector3(7, 0, 0) }, 0);
            Assert.Equal(3, anims.getNumberKeyFrames(0));
            Assert.Equal(7, anims.getKeyFrameTranslationValues(0)[0].X);

            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PhantasmTests.rba");
            anims.save(path);
            string saved = System.IO.File.ReadAllText(path);
            // Reloads through the file constructor and saves over the same path; identical text
            // shows that loading and saving again reproduces the file.
            new RigidBodyAnimations(1, path).save(path);
            Assert.Equal(saved, System.IO.File.ReadAllText(path));
        }

        [Fact]
        public void TurnToFaceTurnsAtMostTurnSpeedAndWraps()
        {
            // The target (0, 5) lies at Pi/2 from the origin. A turn speed of 0.1 stops short at
            // 0.1, while 3 is enough to land exactly on Pi/2.
            Assert.Equal(0.1f, Asset_Handler.TurnToFace(Vector2.Zero, new Vector2(0, 5), 0, 0.1f), 4);
            Assert.Equal(MathHelper.PiOver2, Asset_Handler.TurnToFace(Vector2.Zero, new Vector2(0, 5), 0, 3f), 4);
            //from just under Pi the shortest way to -Pi/2 is across Pi, so the angle wraps
            Assert.Equal(-MathHelper.Pi + 0.15f, Asset_Handler.TurnToFace(Vector2.Zero, new Vector2(0, -5), MathHelper.Pi - 0.05f, 0.2f), 4);
        }
    }
}
