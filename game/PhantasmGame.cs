/*
 * Runs the game: LoadContent sets the display from Graphics_Settings, builds the projection,
 * initialises PhantasmLib's static classes and opens the main menu. Each Update does one of three
 * things: it pauses a running level, steps the level, or feeds input to the top menu and carries
 * out the behaviours its button returns. A level exists only while the levels field is non-null.
 * StartLevel fills that field along with the camera, HUD and pickups, and it returns to null when
 * the level is won, lost or left through GOTO_MENU. Draw renders the level, if any, and then every
 * open menu over it. Saved parameters and unlocked players and levels go to a key=value ini file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PhantasmLib;

namespace Phantasm
{
    //The game class: creates PhantasmLib's classes in the order their static state needs,
    //runs the menus and acts on the behaviours of the buttons
    public class PhantasmGame : Game
    {
        //the game's ini file holds saved parameters and the unlocked players and levels
        public static string IniFile = "Phantasm.ini";

        GraphicsDeviceManager graphics;
        /// <summary>
        /// Built once in LoadContent and handed to many static classes, so its aspect ratio is the
        /// one from the settings at load time.
        /// </summary>
        Matrix projection;
        SpriteFont hudFont;
        SpriteBatch sprites;
        /// <summary>
        /// Stays null unless the terrain script file exists, and DrawLevel checks for that.
        /// </summary>
        Terrain terrain;

        //the menus open, the last one is on top and gets the input
        List<Menu_System> menus = new List<Menu_System>();
        /// <summary>
        /// Names and level IDs are kept as strings. GAME_LOAD replaces both lists and passes the
        /// new ones to Menu_System.reInitGameData, and UpdateLevel appends levels as they are
        /// unlocked.
        /// </summary>
        List<string> unlockedPlayers = new List<string> { "Hero" };
        List<string> unlockedLevels = new List<string> { "0" };

        int levelID;
        /// <summary>
        /// A value of -1 means no player was chosen, and StartLevel then takes the first unlocked
        /// player.
        /// </summary>
        int playerID = -1;
        /// <summary>
        /// Set by saving the PlayerHue parameter and passed to Player.Load at the start of a level.
        /// </summary>
        float playerHue;

        //the level being played, null in the menus
        Levels_Manager levels;
        Camera camera;
        HUD hud;
        List<Pickups> pickups = new List<Pickups>();
        Matrix view = Matrix.Identity;
        /// <summary>
        /// True while the level's Flyby clip plays; during that time UpdateLevel moves only the
        /// imported camera and runs no input or game logic.
        /// </summary>
        bool flyby;
        /// <summary>
        /// Chosen in StartLevel from the level type and passed to Spawns_Manager.Update each frame.
        /// </summary>
        EnemyLookATType lookAt;

        /// <summary>
        /// The previous frame's input, so a press counts only on the frame the key or button goes
        /// down, not for as long as it is held.
        /// </summary>
        GamePadState oldPad;
        KeyboardState oldKeys;

        public PhantasmGame()
        {
            //the content files write their numbers with a dot, whatever the machine's culture
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            // The settings must be loaded before the back buffer size, full-screen flag and
            // projection are taken from them.
            Graphics_Settings.LoadSettings();
            graphics.PreferredBackBufferWidth = Graphics_Settings.screenWidth;
            graphics.PreferredBackBufferHeight = Graphics_Settings.screenHeight;
            graphics.IsFullScreen = Graphics_Settings.FullScreen;
            graphics.ApplyChanges();

            // A 45-degree field of view with near and far planes at 1 and 10000; the float cast
            // keeps the aspect exact, since 1280 / 720 gives 1.78 this way instead of the integer
            // 1.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                (float)Graphics_Settings.screenWidth / Graphics_Settings.screenHeight, 1.0f, 10000.0f);

            GraphicsDevice dev = GraphicsDevice;
            Sound_Handler.Initialize();
            Asset_Handler.StaticInit(dev, Content, true);
            ParticleSystemSettings.StaticInit(dev);
            cParticle.staticInit(dev, Content);
            Projectiles.StaticInit(dev, Content);
            Characters.StaticInt(dev, Content, false);
            Character_Handler.staticInit(dev, Content);
            Robot_Handler.staticInit(dev, Content);
            Robot.staticInit(dev, Content, false);
            // Weapons, Player, EnemyManager, SkyBox and Menu_System all receive the projection
            // built above, so it must exist before these calls.
            Weapons.StaticInit(dev, Content, projection);
            Pickups.staticInit(dev, Content);
            Player.StaticInit(dev, projection);
            EnemyManager.StaticInit(dev, Content, projection, true);
            SkyBox.StaticInit(Content, dev, Vector3.Zero, projection);
            Menu_System.StaticInit(dev, Content, projection, unlockedPlayers, unlockedLevels);
            hudFont = Content.Load<SpriteFont>(@"Fonts\HUDFont");
            sprites = new SpriteBatch(dev);
            // The relative path is resolved against the working directory, so terrain loads only
            // when the game runs from the folder holding Content.
            if (File.Exists(@".\Content\Terrain\Scripts\Terrain Script.txt"))
                terrain = new Terrain(Content, dev);

            menus.Add(new Menu_System("mainmenu"));
        }

        protected override void Update(GameTime gameTime)
        {
            // Only the first gamepad is read.
            GamePadState pad = GamePad.GetState(PlayerIndex.One);
            KeyboardState keys = Keyboard.GetState();

            // Escape or Start pressed this frame while a level runs with no menu open pauses the
            // level; because UpdateLevel runs only when the menu list is empty, the level stays
            // frozen under any menu.
            if (levels != null && menus.Count == 0 && (keys.IsKeyDown(Keys.Escape) && oldKeys.IsKeyUp(Keys.Escape)
                || pad.IsButtonDown(Buttons.Start) && oldPad.IsButtonUp(Buttons.Start)))
            {
                Sound_Handler.PauseALL();
                menus.Add(new Menu_System("pausemenu"));
            }
            else if (levels != null && menus.Count == 0)
                UpdateLevel(gameTime, pad, keys);
            else if (menus.Count > 0)
            {
                // Only the top menu gets input; menus below it are drawn but not updated.
                Menu_System menu = menus[menus.Count - 1];
                Button_Behaviour[] behaviours = menu.Update(gameTime, pad, oldPad, keys, oldKeys);
                //a locked player or level holds NULL, and then the button does nothing
                if (Array.IndexOf(behaviours, Button_Behaviour.NULL) < 0)
                    foreach (Button_Behaviour behaviour in behaviours)
                        Act(menu, behaviour);
            }

            // Runs every frame, in menus as well as in a level.
            Sound_Handler.update();
            // Saved last, after every use of the old state this frame, so the next frame compares
            // against this one.
            oldPad = pad;
            oldKeys = keys;
        }

        //acts on one behaviour of the activated button of the menu
        void Act(Menu_System menu, Button_Behaviour behaviour)
        {
            // Behaviours of one button are handled in array order, so a button listing SET_LEVEL
            // before GAME_LEVEL starts the level it just chose.
            switch (behaviour)
            {
                case Button_Behaviour.GOTO_MENU:
                    //leaving the pause menu for another menu ends the level
                    levels = null;
                    // Replaces the menu in its own slot, so any menus beneath it stay open.
                    menus[menus.IndexOf(menu)] = new Menu_System(menu.getMenuNumber());
                    break;
                case Button_Behaviour.NEW_MENU:
                    // Pushes the new menu on top, where it takes the input until it is closed.
                    menus.Add(new Menu_System(menu.getMenuNumber()));
                    break;
                case Button_Behaviour.CLOSEMENU:
                case Button_Behaviour.CANCEL:
                    menus.Remove(menu);
                    if (levels != null && menus.Count == 0)
                    {
                        //the pause menu replaced the level's music with its own: play the level's again
                        Sound_Handler.UnPauseALL();
                        Sound_Handler.stopALLBackgroundSounds();
                        Sound_Handler.Play(levels.getSoundCueName(), SoundEmitterType.BackGround, 1);
                    }
                    break;
                case Button_Behaviour.SET_LEVEL:
                    levelID = menu.getLevelID();
                    break;
                case Button_Behaviour.SET_PLAYER:
                    // Turns the menu's player name into the asset ID that StartLevel and
                    // Player.Load use.
                    playerID = Asset_Handler.getEnemyID(menu.getPlayerName());
                    break;
                case Button_Behaviour.DRAW_SETPLAYER:
                    playerID = menu.getDrawPlayerID();
                    menu.loadViewPortPlayer(playerID);
                    break;
                case Button_Behaviour.SET_SLIDERUP:
                    menu.incrementSlider(menu.getSliderID());
                    break;
                case Button_Behaviour.SET_SLIDERDOWN:
                    menu.decrementSlider(menu.getSliderID());
                    break;
                case Button_Behaviour.SAVE_PARAMETER:
                    SaveParameter(menu.getParameterName(), menu.getSliderValue(), menu);
                    break;
                case Button_Behaviour.GAME_SAVE:
                    // Each list is stored as one comma-joined line, such as Players=Hero and
                    // Levels=0,1,2.
                    WriteIni("Players", string.Join(",", unlockedPlayers));
                    WriteIni("Levels", string.Join(",", unlockedLevels));
                    break;
                case Button_Behaviour.GAME_LOAD:
                    Dictionary<string, string> ini = ReadIni();
                    // Both keys must be present; otherwise the current unlock lists are kept.
                    if (ini.ContainsKey("Players") && ini.ContainsKey("Levels"))
                    {
                        unlockedPlayers = new List<string>(ini["Players"].Split(','));
                        unlockedLevels = new List<string>(ini["Levels"].Split(','));
                        Menu_System.reInitGameData(unlockedPlayers, unlockedLevels);
                    }
                    break;
                case Button_Behaviour.GAME_START:
                case Button_Behaviour.GAME_LEVEL:
                    StartLevel();
                    break;
                case Button_Behaviour.GAME_EXIT:
                    Exit();
                    break;
            }
        }

        //writes the parameter into the ini file and applies it where the game has a setter
        void SaveParameter(string name, float value, Menu_System menu)
        {
            // Written with the invariant culture so that, for example, 0.5 becomes MusicVolume=0.5
            // and parses back on any machine; names other than the three below are only written to
            // the file.
            WriteIni(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (name == "MusicVolume")
                Sound_Handler.setBackgroundVolume(value);
            else if (name == "FXVolume")
                Sound_Handler.setFXVolume(value);
            else if (name == "PlayerHue")
            {
                playerHue = value;
                menu.setVPplayerHue(value);
            }
        }

        //loads the chosen level with the chosen player, in the order the static state needs
        void StartLevel()
        {
            GraphicsDevice dev = GraphicsDevice;
            levels = new Levels_Manager();
            // The level number must be set before loadModels and the script-path getters run.
            levels.currentLevel = levelID;
            levels.loadModels(dev, Content, projection);
            // No player was picked in the menus, so the first unlocked one is used.
            if (playerID < 0)
                playerID = Asset_Handler.getEnemyID(unlockedPlayers[0]);
            levels.loadCamBoundingBoxes();
            // The level's script folder, relative to the working directory; the lights, pickups,
            // cameras and flyby below are all read from it.
            string scripts = @".\Content\Levels" + levels.getScriptRootPath();
            SceneBoundingBoxes.LoadBoundingBoxes(levels.getScriptRootPath());
            SkyBox.LoadTetuture(dev, levels.getSkyBoxTextureName());
            if (File.Exists(scripts + @"\Lights.txt"))
                Point_Light.LoadLevelLights(scripts + @"\Lights.txt", Content.Load<Model>(@"Defaults\LightMarker"), dev);

            LevelType type = levels.getLevelType();
            // Kill-all levels point enemies at the finish box; every other level type points them
            // at the player.
            lookAt = type == LevelType.KILLALLENEMIES ? EnemyLookATType.FinishBoxMinZ : EnemyLookATType.PlayerPosition;
            // Enemy state is reset before the new spawn points load their enemy types.
            EnemyManager.Reinit();
            // The list may be null, in which case only the player's type is loaded.
            IList<int> enemyIDs = Spawns_Manager.loadSpawnPoints(levels.getScriptRootPath());
            if (enemyIDs != null)
                foreach (int id in enemyIDs)
                    LoadEnemyType(id);
            // The player's own type goes through the same loader, so its handler holds it before
            // Player.Load.
            LoadEnemyType(playerID);
            Player.Load(playerID, levels.getPlayerSpawn(), playerHue);

            // Pickups from a previous level are dropped before this level's file is read.
            pickups.Clear();
            if (File.Exists(scripts + @"\Pick Ups.txt"))
            {
                StreamReader reader = new StreamReader(scripts + @"\Pick Ups.txt");
                // The file format is a count line, then a number that is read past, then nine
                // lines per pickup: world ID, model ID, position xyz, rotation xyz and a last
                // integer; a count of 2 takes 2 + 18 = 20 lines.
                int count = int.Parse(reader.ReadLine());
                float.Parse(reader.ReadLine());
                for (int i = 0; i < count; i++)
                {
                    int worldID = int.Parse(reader.ReadLine());
                    int modelID = int.Parse(reader.ReadLine());
                    Vector3 position = new Vector3(float.Parse(reader.ReadLine()), float.Parse(reader.ReadLine()), float.Parse(reader.ReadLine()));
                    Vector3 rotation = new Vector3(float.Parse(reader.ReadLine()), float.Parse(reader.ReadLine()), float.Parse(reader.ReadLine()));
                    pickups.Add(new Pickups(projection, modelID, worldID, position, rotation, int.Parse(reader.ReadLine())));
                }
                reader.Close();
            }

            // Built after the player and level are loaded, because it uses the player's name and
            // the level's minimap script.
            hud = new HUD(Content, dev, hudFont);
            hud.makeOverLayTexture();
            hud.MakePlayerHUD(Asset_Handler.getEnemyName(playerID));
            hud.MakeMiniMap(levels.getMinimapScriptName());
            hud.MakeWeaponTrapsHUD();
            hud.MakeEnemyHUD();
            hud.makeDeadEnemyBGTexture("deadEnemy.png");

            camera = new Camera(levels.getPlayerSpawn());
            if (levels.getCameraType() == "CAMERA_SCRIPTED")
                camera.loadCameras(scripts + @"\Cameras.txt", Content.Load<Model>(@"Defaults\LightMarker"));
            // A Flyby folder in the script folder makes the level open with that clip before play
            // starts.
            flyby = Directory.Exists(scripts + @"\Flyby");
            if (flyby)
                Imported_Camera.LoadCameras(dev, Content, view, projection, scripts + @"\Flyby");
            // With the menus gone and levels set, the next Update runs the level.
            menus.Clear();
        }

        //loads a robot or character type unless its handler has it already, as Menu_System does
        static void LoadEnemyType(int id)
        {
            // An index of -1 means the handler has not loaded this type yet; IDs that are neither
            // ROBOT nor CHARACTER load nothing.
            if (Asset_Handler.getEnemyType(id) == EnemyType.ROBOT && Robot_Handler.getIndexFromID(id) == -1)
                Robot_Handler.LoadLevelRobot(Asset_Handler.getEnemyName(id));
            else if (Asset_Handler.getEnemyType(id) == EnemyType.CHARACTER && Character_Handler.getIndexFromID(id) == -1)
                Character_Handler.LoadLevelCharacters(Asset_Handler.getEnemyName(id));
        }

        void UpdateLevel(GameTime gameTime, GamePadState pad, KeyboardState keys)
        {
            if (flyby)
            {
                // A true return from Imported_Camera.Update ends the flyby, and normal play begins
                // on the next frame.
                flyby = !Imported_Camera.Update(gameTime);
                view = camera.ImportedCameraUpdate();
                SkyBox.Update(camera.getPosition());
                level_model.update(view);
                return;
            }
            string camType = levels.getCameraType();
            // A connected pad takes over from the keyboard entirely for this frame.
            if (pad.IsConnected)
                Player.HandleInput(pad, oldPad, camType);
            else
                Player.HandleInput(keys, oldKeys, camType);
            // The yaw is read after input but before Player.update, and the orbit camera below
            // uses this value.
            float yaw = Player.cameraRotation.Y;
            PlayerGameStatus status = Player.update(gameTime, view);
            Spawns_Manager.Update(gameTime, lookAt);
            EnemyManager.update(gameTime, view, true);
            EnemyManager.playerEnemyCollsion();
            levels.update(gameTime);
            levels.CollisionPlayerLevelObjects();
            SceneBoundingBoxes.Update();
            Player.CheckEnemyTrapCollision();
            // Walks backwards so that RemoveAt does not skip an entry: removing index 2 moves
            // index 3 down to 2, which has already been checked.
            for (int i = pickups.Count - 1; i >= 0; i--)
                if (pickups[i].collisionDetection(Player.getBoundingBox()))
                    pickups.RemoveAt(i);

            // A camera type matching none of these strings leaves the view as it was last frame.
            if (camType == "CAMERA_ORBIT")
                view = camera.update(yaw, levels.getCamZoom(), Player.translate + levels.getCamTargetOffset());
            else if (camType == "CAMERA_SHOULDER")
                view = camera.updateShoulderCam();
            else if (camType == "CAMERA_SIDESCROLL")
                view = camera.update(levels.getCamPositionOffset(), levels.getCamTargetOffset());
            else if (camType == "CAMERA_SIDESCROLLFIXED")
                view = camera.updateSideScrollFixed(levels.getCamPositionOffset(), levels.getCamTargetOffset());
            else if (camType == "CAMERA_SCRIPTED")
                view = camera.updateScriptedCamera(levels.camBoundingBoxCollision());
            SkyBox.Update(camera.getPosition());
            Point_Light.Update(gameTime);
            level_model.update(view);
            Pickups.update(view);
            cParticle.update(view, projection);

            LevelType type = levels.getLevelType();
            // A BOTH level needs the finish box and every spawn wave completed; reaching the box
            // early wins nothing.
            bool won = status == PlayerGameStatus.ReachedFinishedBox && type == LevelType.REACHFINISHBOX
                || status == PlayerGameStatus.KilledAllEnemies && type == LevelType.KILLALLENEMIES
                || status == PlayerGameStatus.ReachedFinishedBox && type == LevelType.BOTH && Spawns_Manager.AllWavesCompleted;
            //getCharacterReachedFinishBox checks the robots too
            bool lost = status == PlayerGameStatus.Death || EnemyManager.getCharacterReachedFinishBox() >= 0;
            // A win unlocks the next level once; for example, winning level 2 of 5 adds "3" if it
            // is absent, while winning the last level adds nothing.
            if (won && levelID + 1 < levels.getNumberofLevels() && !unlockedLevels.Contains((levelID + 1).ToString()))
                unlockedLevels.Add((levelID + 1).ToString());
            if (won || lost)
            {
                // Either outcome drops the level and reopens the main menu as the only menu.
                levels = null;
                menus.Add(new Menu_System("mainmenu"));
            }
        }

        /// <summary>
        /// A missing file gives an empty dictionary, and lines without '=' are skipped. The key is
        /// the text before the first '=' and the value is the rest, so a=b=c gives key a and value
        /// b=c. A later duplicate key overwrites an earlier one.
        /// </summary>
        static Dictionary<string, string> ReadIni()
        {
            Dictionary<string, string> ini = new Dictionary<string, string>();
            if (File.Exists(IniFile))
                foreach (string line in File.ReadAllLines(IniFile))
                    if (line.Contains("="))
                        ini[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            return ini;
        }

        /// <summary>
        /// Every write reads the whole file, changes one key and rewrites all lines, so the other
        /// saved keys survive.
        /// </summary>
        static void WriteIni(string name, string value)
        {
            Dictionary<string, string> ini = ReadIni();
            ini[name] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in ini)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(IniFile, lines.ToArray());
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Graphics_Settings.ClearColor);
            string tech = Graphics_Settings.ShaderTechnique;
            if (levels != null)
                DrawLevel(gameTime, tech);
            // Menus are drawn in list order after the level, so the top menu ends up over
            // everything else.
            foreach (Menu_System menu in menus)
                menu.draw(gameTime, tech, tech, tech, tech);
        }

        void DrawLevel(GameTime gameTime, string tech)
        {
            Vector3 camPos = camera.getPosition();
            SkyBox.Draw(view);
            if (terrain != null)
                terrain.Draw(view, projection, new Vector3(0, 100, 0), camPos, false);
            if (flyby)
            {
                //the flyby shows the level with the tutorial picture of its current clip
                levels.draw(gameTime, tech, camPos, GraphicsDevice, false);
                // A clip with no picture shows only the level.
                Texture2D picture = Imported_Camera.getCurrentTexture();
                if (picture != null)
                {
                    // SaveState makes SpriteBatch restore the device states it changes, so the 3D
                    // drawing on later frames keeps its own render states.
                    sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                    sprites.Draw(picture, Vector2.Zero, Color.White);
                    sprites.End();
                }
                return;
            }
            levels.draw(gameTime, tech, camPos, GraphicsDevice, false);
            EnemyManager.draw(gameTime, camPos, tech);
            Player.draw(tech, false, gameTime, camPos);
            foreach (Pickups pickup in pickups)
            {
                pickup.DrawModel(gameTime, tech, camPos);
                pickup.drawParticles(gameTime, camPos);
            }
            levels.drawParticles(camPos, gameTime);
            levels.drawProjectiles(view, projection, GraphicsDevice, camPos, gameTime);

            // The HUD is drawn after all 3D content so it lies over the scene.
            hud.DrawOverLay();
            hud.DrawPlayerHUD();
            hud.drawMiniMap();
            hud.drawTrapHUD();
            hud.drawWeapons();
            hud.drawHealthBar(view, projection);
            hud.drawEnemyNames();
            // The distance readout appears only when the level has an end box to measure to.
            if (SceneBoundingBoxes.levelEndBoxExists)
                hud.drawDistanceFromFinish();
            hud.DrawEnemyKilled();
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            new PhantasmGame().Run();
        }
    }
}
