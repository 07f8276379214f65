using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using PhantasmLib;
using Phantasm;
using Xunit;

namespace PhantasmTests
{
    //Enemies and the fight in level 1, played once through as a player would
    public class FightTests
    {
        //win level 0, then start level 1 and wait out its flyby
        const string StartLevel1 = "Enter\nwait 1\nEnter\nwait 2\npad LeftStick 0 1 x130\nwait 2\npad A\nwait 1\npad DPadDown\nwait 1\npad A\nwait 62\n";

        static readonly Lazy<string[]> Fight = new Lazy<string[]>(() => GameDriver.Shots(StartLevel1 + "shot\n"
            //take the weapon and trap pick-ups and select the mace and the first trap
            + "pad LeftStick 1 0 x26\nwait 2\npad LeftStick -1 0 x50\nwait 2\npad RightTrigger 1\nwait 2\npad RightShoulder\nwait 2\nshot\n"
            //walk into the sensor, then stand in the character's way
            + "pad LeftStick 1 0 x24\npad LeftStick 0 1 x44\nwait 40\nshot\n"
            + "pad LeftStick 0 -1 x20\npad LeftStick -1 0 x16\nwait 210\nshot\n"
            //three mace swings kill the character
            + "pad X\nwait 30\npad X\nwait 30\npad X\nwait 30\nshot\n"
            //a trap placed in the robot's way kills it
            + "pad LeftStick 0 -1 x32\npad LeftStick 1 0 x26\nwait 1\npad B\nwait 1\npad LeftStick 1 0 x22\nwait 60\nshot\nwait 90\nshot\n"
            //take the health, place the other trap; the second wave comes
            + "pad LeftStick 0 -1 x8\npad LeftStick -1 0 x20\nwait 1\npad RightShoulder\nwait 1\npad B\nwait 1\nshot\n"
            + "pad LeftStick 0 1 x60\npad LeftStick -1 0 x28\npad RightTrigger 1\nwait 40\nshot\n"
            //the blaster kills the character (the buffered second shot plays out), the trap the robot, and the level is won
            + "pad X\nwait 60\npad X\nwait 60\nshot\nwait 60\n"
            + "pad LeftStick 0 -1 x36\npad LeftStick -1 0 x32\nwait 100\nshot\nwait 200\nshot\n"));

        [Fact]
        public void PickUpsAddTheirAmmoAndHealthOnce()
        {
            string[] shots = Fight.Value;
            Assert.Contains("mesh Pick Up/models/PickupTrap", shots[0]);
            Assert.DoesNotContain("PickupTrap", shots[1]);
            Assert.DoesNotContain("PickupWeapon", shots[1]);
            Assert.Contains("text \"2\" 14 484", shots[1]);
            Assert.Contains("text \"1\" 14 544", shots[1]);
            //the health pick-up adds its 30 once
            Assert.Contains("text \"48\" 300 15", shots[6]);
            Assert.DoesNotContain("PickupHealth", shots[7]);
            Assert.Contains("text \"78\" 300 15", shots[7]);
            Assert.Contains("text \"78\" 300 15", shots[8]);
        }

        [Fact]
        public void TheSensorSpawnsAWaveThatHurtsThePlayer()
        {
            string[] shots = Fight.Value;
            Assert.DoesNotContain("RobotSentry", shots[1]);
            Assert.Contains("mesh Robots/Models/RobotSentry body", shots[2]);
            Assert.Contains("mesh Skinned Models/EnemyGrunt body", shots[2]);
            Assert.Contains("sprite HUD/Health Bars/enemy_fg", shots[2]);
            Assert.Contains("text \"92\" 300 15", shots[2]);
            Assert.Contains("text \"74\" 300 15", shots[3]);
        }

        [Fact]
        public void AWeaponKillsTheCharacterAndATrapTheRobot()
        {
            string[] shots = Fight.Value;
            Assert.DoesNotContain("EnemyGrunt body", shots[4]);
            Assert.Contains("RobotSentry body", shots[4]);
            Assert.Contains("text \"You WRECKED :", shots[4]);
            //the character coming from the east pushed the player back west, not into itself
            Assert.True(LevelTests.PlayerX(shots[4]) < LevelTests.PlayerX(shots[3]));
            Assert.Contains("RobotSentry body", shots[5]);
            Assert.DoesNotContain("RobotSentry body", shots[6]);
        }

        [Fact]
        public void ClearingTheLastWaveWinsTheLevel()
        {
            string[] shots = Fight.Value;
            Assert.Contains("EnemyGrunt body", shots[8]);
            Assert.Contains("RobotSentry body", shots[8]);
            //the held weapons draw with the lit techniques of the shipped DirectionalLightSpecular mode
            Assert.Matches("WeaponMace head DirectionalLight -?[0-9]", shots[1]);
            Assert.Contains("WeaponBlaster body DirectionalLightSpecular", shots[8]);
            Assert.DoesNotContain("EnemyGrunt body", shots[10]);
            Assert.Contains("RobotSentry body", shots[10]);
            Assert.Contains("sprite Menu/Textures/btn_start", shots[11]);
        }

        [Fact]
        public void ARobotInThePlayersWayShootsAndPushesThePlayerBack()
        {
            string[] shots = GameDriver.Shots(StartLevel1 + "pad LeftStick 1 0 x24\npad LeftStick 0 1 x44\npad LeftStick -1 0 x12\nwait 40\nshot\nwait 300\nshot\n");
            //the bolt that hit the player stays there for the half second its script gives
            Assert.Contains("text \"92\" 300 15", shots[0]);
            Assert.Contains("mesh Projectiles/Models/RobotBolt", shots[0]);
            //the robot coming from the east pushes the player west and does not drag it east
            Assert.Contains("RobotSentry body", shots[1]);
            Assert.True(LevelTests.PlayerX(shots[1]) <= LevelTests.PlayerX(shots[0]));
        }

        [Fact]
        public void AnAttackPlaysOutWhileTheStickIsHeldPartly()
        {
            GameDriver.Shots(StartLevel1 + "pad LeftStick 1 0 x26\nwait 2\npad LeftStick -1 0 x50\nwait 2\npad RightTrigger 1\nwait 2\n"
                + "pad X LeftStick 0 0.3\npad LeftStick 0 0.3 x5\n");
            //walking slowly does not cancel the mace swing
            Assert.Equal(PlayerAnimStatus.Quick_Attack, Player.playerStatus);
        }

        [Fact]
        public void OverlappingEnemiesOfOneKindArePushedApartAlongTheShorterOverlap()
        {
            //level 0 loads the robot and the character; each second one stands 0.2 east and 0.6 south of the first
            GameDriver.Shots("Enter\nwait 1\nEnter\nwait 2\n");
            EnemyManager.Reinit();
            EnemyManager.AddRobot(20, new Vector3(0, 0, 20), EnemyLookATType.PlayerPosition);
            EnemyManager.AddRobot(20, new Vector3(0.2f, 0, 20.6f), EnemyLookATType.PlayerPosition);
            EnemyManager.AddCharacter(10, new Vector3(10, 0, 20), EnemyLookATType.PlayerPosition);
            EnemyManager.AddCharacter(10, new Vector3(10.2f, 0, 20.6f), EnemyLookATType.PlayerPosition);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
            EnemyManager.update(frame, Matrix.Identity, false);
            EnemyManager.draw(frame, Vector3.Zero, "DirectionalLightSpecular");
            EnemyManager.update(frame, Matrix.Identity, false);
            //both of each pair move apart along Z, the shorter overlap, and keep their X
            IList<Vector3> at = EnemyManager.getPositionArray();
            for (int first = 0; first < 4; first += 2)
            {
                Assert.True(at[first].Z < 20 && at[first + 1].Z > 20.6f);
                Assert.Equal(first * 5, at[first].X);
                Assert.Equal(first * 5 + 0.2f, at[first + 1].X);
            }
        }

        [Fact]
        public void ProjectilesLeaveTheRemovalQueueByTheirOwnIndex()
        {
            GameDriver.Shots("wait 1\n");
            Projectiles bolts = new Projectiles(0);
            //two bolts on the ground are queued for removal, the third flies up
            bolts.addProjectile(Matrix.CreateTranslation(new Vector3(0, -1, 0)), Vector3.Zero);
            bolts.addProjectile(Matrix.CreateTranslation(new Vector3(1, -1, 0)), Vector3.Zero);
            bolts.addProjectile(Matrix.CreateTranslation(new Vector3(0, 50, 0)), Vector3.Zero);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.3), TimeSpan.Zero, TimeSpan.FromSeconds(0.3));
            for (int i = 0; i < 4; i++)
                bolts.Update(frame, Matrix.Identity, new Vector3(0, 100, 0), false);
            //a removal with an index past the end changes nothing
            bolts.removeProjectile(5);
            Assert.Equal(0, bolts.collision(new BoundingBox(new Vector3(-100, 10, -100), new Vector3(100, 1000, 100))));
        }

        [Fact]
        public void AnEnemyReachingTheBaseLosesTheLevel()
        {
            string[] shots = GameDriver.Shots(StartLevel1 + "pad LeftStick 0 1 x44\npad LeftStick 1 0 x56\nwait 650\nshot\nwait 200\nshot\n");
            Assert.Contains("text \"100\" 300 15", shots[0]);
            Assert.Contains("RobotSentry body", shots[0]);
            Assert.Contains("sprite Menu/Textures/btn_start", shots[1]);
        }

        [Fact]
        public void ThePlayerSelectMenuPreviewsAndItsHueCarriesIntoTheLevel()
        {
            File.Delete(PhantasmGame.IniFile);
            string[] shots = GameDriver.Shots("Enter\nwait 1\nDown\nwait 1\nDown\nwait 1\nEnter\nwait 2\nshot\n"
                + "Enter\nwait 1\nDown\nwait 1\nEnter\nwait 1\nDown\nwait 1\nDown\nwait 1\nEnter\nwait 1\nEnter\nwait 1\nshot\n"
                + "Down\nwait 1\nEnter\nwait 1\nEnter\nwait 2\n");
            Assert.Contains("mesh Menu/viewPort Assets/../../Levels/Level0/Models/floor", shots[0]);
            Assert.Contains("mesh Skinned Models/Hero body DirectionalLightSpecular 0 0 -7", shots[0]);
            Assert.Contains("mesh Skinned Models/EnemyGrunt body", shots[0]);
            Assert.Contains("mesh Robots/Models/RobotSentry body", shots[0]);
            Assert.Contains("sprite Menu/Textures/Xmark 50 220", shots[0]);
            Assert.Contains("sprite Menu/Textures/slider_knob 366.7 480", shots[1]);
            Assert.Contains("PlayerHue=120", File.ReadAllText(PhantasmGame.IniFile));
            //a hue of 120 degrees turns red into green, green into blue and blue into red
            Matrix hue = Character_Handler.Characters[Character_Handler.getIndexFromID(1)]
                .SkinnedModel.Meshes[0].Effects[0].Parameters["colorMatrix"].GetValueMatrix();
            Assert.Equal(0, hue.M11, 3);
            Assert.Equal(1, hue.M12, 3);
        }
    }
}
