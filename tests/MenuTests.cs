/*
 * Checks the menu screens by playing typed key lines through GameDriver and reading either the
 * last drawn menu frame or the saved ini file.
 */
using System.IO;
using Phantasm;
using Xunit;

namespace PhantasmTests
{
    //The menus, driven through the game as a player types
    public class MenuTests
    {
        static string LastShot(string output)
        {
            // Cuts the output at the last menu background so that only the final menu frame is
            // checked; with no such sprite, LastIndexOf gives -1 and Substring throws.
            return output.Substring(output.LastIndexOf("sprite Menu/Textures/menu_bg"));
        }

        [Fact]
        public void EnterOnStartOpensTheLevelSelectWithTheSecondLevelLocked()
        {
            string shot = LastShot(GameDriver.Play("Enter\nwait 1\nshot\n"));
            Assert.Contains("sprite Menu/Textures/btn_level1", shot);
            Assert.Contains("sprite Menu/Textures/Xmark 400 300 200 50", shot);
        }

        [Fact]
        public void EnterOnALockedLevelDoesNothing()
        {
            // Down moves to the locked second level, so Enter leaves the level select on screen.
            string shot = LastShot(GameDriver.Play("Enter\nwait 1\nDown\nEnter\nwait 1\nshot\n"));
            Assert.Contains("sprite Menu/Textures/btn_level2", shot);
        }

        [Fact]
        public void HeldEnterMovesASliderToItsBoundAndSavesTheParameter()
        {
            // Deleted first so that MusicVolume=1 can only come from this run's save.
            File.Delete(Path.Combine(Path.GetTempPath(), "PhantasmTests.ini"));
            // Holding Enter for 60 frames pushes the music slider to its right end at X 500, and
            // that bound is saved as 1.
            string shot = LastShot(GameDriver.Play("Down\nEnter\nwait 1\nDown\nEnter x60\nshot\n"));
            Assert.Contains("sprite Menu/Textures/slider_knob 500 180", shot);
            Assert.Contains("MusicVolume=1", File.ReadAllText(PhantasmGame.IniFile));
        }

        [Fact]
        public void LoadRestoresTheSavedUnlocks()
        {
            string ini = Path.Combine(Path.GetTempPath(), "PhantasmTests.ini");
            File.WriteAllText(ini, "MusicVolume=0.25\n");
            //save writes the unlock lists beside the parameters
            GameDriver.Play("Down\nwait 1\nDown\nwait 1\nDown\nEnter\n");
            Assert.Contains("Levels=0", File.ReadAllText(ini));
            Assert.Contains("MusicVolume=0.25", File.ReadAllText(ini));

            // Level 1 is listed as unlocked, so after Load the level select shows no lock mark.
            File.WriteAllText(ini, "Players=Hero\nLevels=0,1\n");
            string shot = LastShot(GameDriver.Play("Down\nwait 1\nDown\nEnter\nwait 1\nUp\nwait 1\nUp\nEnter\nwait 1\nshot\n"));
            Assert.Contains("sprite Menu/Textures/btn_level2", shot);
            Assert.DoesNotContain("Xmark", shot);
        }

        [Fact]
        public void ExitEndsTheGameBeforeTheRestOfTheInput()
        {
            string output = GameDriver.Play("Up\nEnter\nwait 1\nshot\n");
            // Up moves the selection to Exit; no sprite line at all means the game stopped before
            // drawing even one menu frame.
            Assert.DoesNotContain("sprite", output);
        }
    }
}
