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
        Matrix projection;
        SpriteFont hudFont;

        //the menus open, the last one is on top and gets the input
        List<Menu_System> menus = new List<Menu_System>();
        List<string> unlockedPlayers = new List<string> { "Hero" };
        List<string> unlockedLevels = new List<string> { "0" };

        public int levelID;
        public int playerID;

        GamePadState oldPad;
        KeyboardState oldKeys;

        public PhantasmGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            Graphics_Settings.LoadSettings();
            graphics.PreferredBackBufferWidth = Graphics_Settings.screenWidth;
            graphics.PreferredBackBufferHeight = Graphics_Settings.screenHeight;
            graphics.IsFullScreen = Graphics_Settings.FullScreen;
            graphics.ApplyChanges();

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
            Weapons.StaticInit(dev, Content, projection);
            Pickups.staticInit(dev, Content);
            Player.StaticInit(dev, projection);
            EnemyManager.StaticInit(dev, Content, projection, true);
            SkyBox.StaticInit(Content, dev, Vector3.Zero, projection);
            Menu_System.StaticInit(dev, Content, projection, unlockedPlayers, unlockedLevels);
            hudFont = Content.Load<SpriteFont>(@"Fonts\HUDFont");

            menus.Add(new Menu_System("mainmenu"));
        }

        protected override void Update(GameTime gameTime)
        {
            GamePadState pad = GamePad.GetState(PlayerIndex.One);
            KeyboardState keys = Keyboard.GetState();

            if (menus.Count > 0)
            {
                Menu_System menu = menus[menus.Count - 1];
                Button_Behaviour[] behaviours = menu.Update(gameTime, pad, oldPad, keys, oldKeys);
                //a locked player or level holds NULL, and then the button does nothing
                if (Array.IndexOf(behaviours, Button_Behaviour.NULL) < 0)
                    foreach (Button_Behaviour behaviour in behaviours)
                        Act(menu, behaviour);
            }

            Sound_Handler.update();
            oldPad = pad;
            oldKeys = keys;
        }

        //acts on one behaviour of the activated button of the menu
        void Act(Menu_System menu, Button_Behaviour behaviour)
        {
            switch (behaviour)
            {
                case Button_Behaviour.GOTO_MENU:
                    menus[menus.IndexOf(menu)] = new Menu_System(menu.getMenuNumber());
                    break;
                case Button_Behaviour.NEW_MENU:
                    menus.Add(new Menu_System(menu.getMenuNumber()));
                    break;
                case Button_Behaviour.CLOSEMENU:
                case Button_Behaviour.CANCEL:
                    menus.Remove(menu);
                    break;
                case Button_Behaviour.SET_LEVEL:
                    levelID = menu.getLevelID();
                    break;
                case Button_Behaviour.SET_PLAYER:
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
                    WriteIni("Players", string.Join(",", unlockedPlayers));
                    WriteIni("Levels", string.Join(",", unlockedLevels));
                    break;
                case Button_Behaviour.GAME_LOAD:
                    Dictionary<string, string> ini = ReadIni();
                    if (ini.ContainsKey("Players") && ini.ContainsKey("Levels"))
                    {
                        unlockedPlayers = new List<string>(ini["Players"].Split(','));
                        unlockedLevels = new List<string>(ini["Levels"].Split(','));
                        Menu_System.reInitGameData(unlockedPlayers, unlockedLevels);
                    }
                    break;
                case Button_Behaviour.GAME_EXIT:
                    Exit();
                    break;
            }
        }

        //writes the parameter into the ini file and applies it where the game has a setter
        void SaveParameter(string name, float value, Menu_System menu)
        {
            WriteIni(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (name == "MusicVolume")
                Sound_Handler.setBackgroundVolume(value);
            else if (name == "FXVolume")
                Sound_Handler.setFXVolume(value);
        }

        static Dictionary<string, string> ReadIni()
        {
            Dictionary<string, string> ini = new Dictionary<string, string>();
            if (File.Exists(IniFile))
                foreach (string line in File.ReadAllLines(IniFile))
                    if (line.Contains("="))
                        ini[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            return ini;
        }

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
            foreach (Menu_System menu in menus)
                menu.draw(gameTime, tech, tech, tech, tech);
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
