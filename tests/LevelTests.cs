/*
 * Plays level 0 and level 1 through GameDriver with scripted key and pad lines, then checks the
 * printed frames for where the hero, walls, sky box and menu sprites are drawn. PlayerAt picks the
 * hero's mesh line from a frame and PlayerX reads its X, so movement and collision are judged only
 * from drawn positions. The start strings build on each other, so every level 1 test first wins
 * level 0. After Play returns, the static handlers still hold the loaded level, and the HUD test
 * reads and changes it directly.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using PhantasmLib;
using Xunit;

namespace PhantasmTests
{
    //Playing a level, driven through the game as a player types
    public class LevelTests
    {
        //from the main menu into level 0, then into level 1 once level 0 is won
        const string StartLevel0 = "Enter\nwait 1\nEnter\nwait 2\n";
        const string WinLevel0 = StartLevel0 + "pad LeftStick 0 1 x130\nwait 2\n";
        /// <summary>
        /// After the win, A returns to the menu, DPadDown moves to the second level and A starts
        /// it; 54 frames then pass before anything further is typed.
        /// </summary>
        const string StartLevel1 = WinLevel0 + "pad A\nwait 1\npad DPadDown\nwait 1\npad A\nwait 54\n";

        static string PlayerAt(string shot)
        {
            // First throws InvalidOperationException when a frame has no hero line, so a test
            // fails there if the hero was not drawn.
            return shot.Split('\n').First(line => line.StartsWith("mesh Skinned Models/Hero body DirectionalLightSpecular"));
        }

        internal static float PlayerX(string shot)
        {
            // Split on spaces the line reads mesh, Skinned, Models/Hero, body,
            // DirectionalLightSpecular, X, Y, Z, so index 5 is X because the model path holds a
            // space; the invariant culture keeps the dot decimal under any thread culture.
            return float.Parse(PlayerAt(shot).Split(' ')[5], System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TheStickMovesThePlayerUntilAWallStopsIt()
        {
            string[] shots = GameDriver.Shots(StartLevel0 + "shot\npad LeftStick 1 0 x10\nshot\npad LeftStick 1 0 x50\nshot\npad LeftStick 1 0 x40\nshot\n");
            Assert.EndsWith("DirectionalLightSpecular 0 0 0", PlayerAt(shots[0]));
            Assert.InRange(PlayerX(shots[1]), 0.5f, 3.5f);
            //the east wall stands at X 4 to 5 and pushes the player's box back out
            Assert.InRange(PlayerX(shots[2]), 3.5f, 4.5f);
            // Forty more frames of full stick east keep X in the same range, so the wall holds.
            Assert.InRange(PlayerX(shots[3]), 3.5f, 4.5f);
        }

        [Fact]
        public void TheEastWallsEndStopsThePlayerComingFromTheNorth()
        {
            //past the finish box to the north of the east wall, then south into its end (Z -40)
            string shot = GameDriver.Shots(StartLevel0 + "pad LeftStick 0 1 x100\npad LeftStick 1 0 x14\npad LeftStick 0 1 x70\npad LeftStick 1 0 x3\npad LeftStick 0 -1 x20\nshot\n")[0];
            Assert.InRange(PlayerX(shot), 4f, 4.5f);
            // Index 7 of the same split is Z.
            Assert.InRange(float.Parse(PlayerAt(shot).Split(' ')[7], System.Globalization.CultureInfo.InvariantCulture), -41f, -40f);
        }

        [Fact]
        public void ALevelReadsItsDotNumbersUnderACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal sign, so dotted values such as 4.5 only match
            // if the level data is read and printed independently of the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string shot = GameDriver.Shots(StartLevel0 + "shot\n")[0];
                Assert.Contains("mesh Levels/Level0/Models/wall wall DirectionalLight 4.5 0 -17.5", shot);
                Assert.Contains("mesh skybox/sky_skybox sky BasicEffect 6 7.5 12", shot);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheOrbitCameraFollowsThePlayer()
        {
            //the sky box is drawn where the camera is
            string[] shots = GameDriver.Shots(StartLevel0 + "shot\nLeft x20\nshot\n");
            Assert.Contains("mesh skybox/sky_skybox sky BasicEffect 6 7.5 12", shots[0]);
            Assert.Contains("DirectionalLightSpecular 0 0 -5", PlayerAt(shots[1]));
            // Twenty Left presses move the hero from Z 0 to -5 and the sky box from Z 12 to 7, so
            // the camera keeps its offset of 6, 7.5, 12 from the hero.
            Assert.Contains("mesh skybox/sky_skybox sky BasicEffect 6 7.5 7", shots[1]);
        }

        [Fact]
        public void ReachingTheFinishBoxUnlocksTheNextLevelAndReturnsToTheMenu()
        {
            string shot = GameDriver.Shots(WinLevel0 + "pad A\nwait 1\nshot\n")[0];
            Assert.Contains("sprite Menu/Textures/btn_level2", shot);
            // No lock mark means the second level is now unlocked, and no hero means the level is
            // no longer drawn.
            Assert.DoesNotContain("Xmark", shot);
            Assert.DoesNotContain("Hero", shot);
        }

        [Fact]
        public void TheScriptedCameraSwitchesWhenThePlayerEntersItsBox()
        {
            //camera 1 looks from the west and cannot see the west wall; camera 2 looks from the east
            string[] shots = GameDriver.Shots(StartLevel1 + "shot\npad LeftStick 0 1 x40\nshot\n");
            Assert.Contains("mesh Levels/Level1/Models/base", shots[0]);
            Assert.DoesNotContain("wall DirectionalLight -20.5 0 0", shots[0]);
            Assert.Contains("wall DirectionalLight -20.5 0 0", shots[1]);
            Assert.DoesNotContain("wall DirectionalLight 0 0 20.5", shots[1]);
            //the sky box is drawn where the active scripted camera stands
            Assert.Contains("mesh skybox/sky_skybox sky BasicEffect -28 14 0", shots[0]);
            Assert.Contains("mesh skybox/sky_skybox sky BasicEffect 28 14 12", shots[1]);
        }

        [Fact]
        public void EscapePausesTheLevelAndResumeGoesOn()
        {
            // While paused, Left does not move the hero; after Enter on Resume the same 20 presses
            // move it to Z -5.
            string[] shots = GameDriver.Shots(StartLevel0 + "Escape\nwait 1\nLeft x20\nshot\nEnter\nwait 1\nLeft x20\nshot\n");
            Assert.Contains("sprite Menu/Textures/btn_resume", shots[0]);
            Assert.Contains("DirectionalLightSpecular 0 0 0", PlayerAt(shots[0]));
            Assert.DoesNotContain("btn_resume", shots[1]);
            Assert.Contains("DirectionalLightSpecular 0 0 -5", PlayerAt(shots[1]));
            //the pause menu's music replaced the level's, which plays again after Resume
            Assert.True(Sound_Handler.IsPlaying("Level0Music"));
        }

        [Fact]
        public void APlayerWithoutHealthBarTexturesKeepsTheRestOfTheHUD()
        {
            GameDriver.Play(StartLevel0);
            // Play has returned, but the level's characters stay in the static handlers, which the
            // rest of the test reads and changes.
            int hero = Character_Handler.getIndexFromID(Asset_Handler.getEnemyID("Hero"));
            Character_Handler.sCharacter character = Character_Handler.Characters[hero];
            character.HealthhudBG = null;
            // The entry is copied out, changed and stored back, so the change reaches the list
            // whether sCharacter is a struct or a class.
            Character_Handler.Characters[hero] = character;
            HUD hud = new HUD(null, new GraphicsDevice(), null);
            hud.MakePlayerHUD("Hero");
            // Drawn runs only DrawPlayerHUD in a bare game, so the frame holds just this HUD.
            string shot = GameDriver.Drawn(hud.DrawPlayerHUD);
            Assert.DoesNotContain("hero_bg", shot);
            Assert.Contains("text \"100\" 300 15", shot);
            Assert.Contains("sprite HUD/Player/scorebg 90 85", shot);
        }
    }
}
