using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;

//This class holds all the information for the level select screen such as 
//Buttons, Graphical Backgrounds and 3D Viewport for when the player is flying to each level
//Menu's are defined by a script which is found in the text file eg- mainmenu.txt
namespace PhantasmLib
{

    /// <summary>
    /// Owns one menu loaded from a text script. The static fields are shared by every instance and
    /// must be set by StaticInit before any constructor runs, since the constructor uses DEVICE to
    /// build its SpriteBatch and reads the level tables.
    /// </summary>
    public class Menu_System
    {
        //static int to store the number of different levels
        private static int numberLevels = 0;

        //we store this information about the Background image
        enum Background_Options
        {
            FIT_TO_SCREEN,
            ORIGINAL_SIZE,
        }

        #region Variables
        private string currentMenuNumber;

        //we store this information about the Background image
        private Texture2D BackgroundImage;
        private Background_Options BK_Options;
        private Vector2 backgroundPos;

        //this is the menu's background music
        private string backgroundMusicName;

        //this sound is played when changing menu button selection using dpad or thumbstick
        private string ButtonChangeMusicName;

        //this is the path to the folders used for the level
        private static string rootFolder = ".\\Content\\Menu\\viewPort Assets\\";

        //these store the device, content manager and projection used by every menu
        private static GraphicsDevice DEVICE;
        private static ContentManager CONTENT;
        private static Matrix PROJECTION;

        //this variable contains all the info of the viewport which is used for rotating and viewing the 
        //3D aspect of the level
        private ViewPort3D viewports;

        //these variables store information about the level assets

        //these strings stores the paths of the level script and models and textures
        static string[] scriptRoot;
        static string[] modelRoot;
        static string[] textureRoot;

        //these vector3 stores the camera information
        static Vector3[] camTar;
        static Vector3[] camPosition;

        //array of level objects
        level_model[] levelObjects;

        //int to store the number of models
        int NumModels;

        //these varaibles are for the slider information
        int NumberSliders;
        Slider[] sliders;

        //these variables are for the static graphical objects
        int NumberGraphics;
        Graphic[] graphics;

        //these  information are for the buttons

        ButtonSelection buttonSelectionMode;

        private enum ButtonSelection
        {
            UPDOWN,
            LEFTRIGHT
        }

        int NumberButtons;
        Button[] buttons;

        //This sprite batch will be used to draw all the level menu information
        SpriteBatch SB;

        //this int is to store the currently selected menu button
        int currentButton;

        //the scale at which the button is orginally drawn. Will scale up if
        //it has animation or behaviour attached
        float scale;

        Vector2 currentButtonOriginalPos;

        //this boolean is for the button animations so that they know which direction they 
        //should be animated in
        bool direction = true;

        //these variables count how long the select button is held down so sliders keep moving
        private static bool startCounter = false;
        private static int Counter = 0;
        private const int CounterMax = 20;

        static IList<string> UnloackedPlayerNames;
        static IList<string> UnloackedLevels;

        //this texture is drawn over the button if it has the behaviour NULL
        //this is used for testin and debugging
        Texture2D xMark;
        #endregion

        #region Static Init

        //This Static Init function loads all the assets for the 3D viewport for flying over the 
        //level at the level select
        public static void StaticInit(GraphicsDevice device, ContentManager Content, Matrix Projection,IList<string> unloackedPlayers, IList<string> unloackedLevels)
        {
            DEVICE = device;
            CONTENT = Content;
            PROJECTION = Projection;

            // Read the data from the level script file
            StreamReader levelScript = new StreamReader(rootFolder + "Level Script.txt");

            // The first line is the level count and sizes every per-level array. Each level then
            // takes exactly nine lines, in order: script folder, model folder, texture folder,
            // camera position X, Y, Z and camera target X, Y, Z. A missing or non-numeric line
            // throws here.
            numberLevels = int.Parse(levelScript.ReadLine());
            scriptRoot = new string[numberLevels];
            modelRoot = new string[numberLevels];
            textureRoot = new string[numberLevels];
            camTar = new Vector3[numberLevels];
            camPosition = new Vector3[numberLevels];
            for (int i = 0; i < numberLevels; i++)
            {
                scriptRoot[i] = levelScript.ReadLine();
                modelRoot[i] = levelScript.ReadLine();
                textureRoot[i] = levelScript.ReadLine();
                float one = float.Parse(levelScript.ReadLine());
                float two = float.Parse(levelScript.ReadLine());
                float three = float.Parse(levelScript.ReadLine());
                camPosition[i] = new Vector3(one, two, three);
                one = float.Parse(levelScript.ReadLine());
                two = float.Parse(levelScript.ReadLine());
                three = float.Parse(levelScript.ReadLine());
                camTar[i] = new Vector3(one, two, three);
            }
            levelScript.Close();
            // These lists are kept by reference, not copied. Unlock checks in later constructors
            // see whatever the lists hold at that time, and reInitGameData swaps them.
            UnloackedPlayerNames = unloackedPlayers;
            UnloackedLevels = unloackedLevels;

        }
        #endregion
        //This is the main constructor for the menu_system class which takes the
        //menu script and reads all the information for this menu
        public Menu_System(string ScriptFileName)
        {
            currentMenuNumber = ScriptFileName;
            SB = new SpriteBatch(DEVICE);


            //read the papth of the scrips and textures which are used for this menu
            string scriptFolder = ".\\Content\\Menu\\Scripts\\";
            string textureFolder = ".\\Content\\Menu\\Textures\\";

            //open the menu script for reading
            StreamReader menuScript = new StreamReader(scriptFolder + ScriptFileName + ".txt");


            //read the background texture
            string BackgroundName = menuScript.ReadLine();

            BackgroundName = textureFolder + BackgroundName + ".xnb";
            // A missing background file is allowed and leaves the image null. draw then skips the
            // background but still offsets graphics and buttons by backgroundPos.
            if (File.Exists(BackgroundName))
                BackgroundImage = Asset_Handler.getTextureFromFilePath(BackgroundName);
            else
                BackgroundImage = null;

            //read the background texture attribute which is how the background will
            //be drawn
            string BK_OptionsString = menuScript.ReadLine();
            // Any value other than FIT_TO_SCREEN, including a typo, is treated as ORIGINAL_SIZE
            // and consumes two more lines as the X and Y position.
            if (BK_OptionsString == "FIT_TO_SCREEN")
            {
                BK_Options = Background_Options.FIT_TO_SCREEN;
                backgroundPos.X = 0;
                backgroundPos.Y = 0;
            }
            else
            {
                //if the texture isnt resized to fit the screen we have to read the position
                //where it is drawn
                BK_Options = Background_Options.ORIGINAL_SIZE;
                backgroundPos.X = float.Parse(menuScript.ReadLine());
                backgroundPos.Y = float.Parse(menuScript.ReadLine());
            }

            // All background sounds are stopped before this menu's music starts, so opening a menu
            // replaces the previous menu's music.
            Sound_Handler.stopALLBackgroundSounds();
            //read background music for this menu
            backgroundMusicName = menuScript.ReadLine();
            Sound_Handler.Play(backgroundMusicName, SoundEmitterType.BackGround, 1);

            //read button change music name
            ButtonChangeMusicName = menuScript.ReadLine();


            //the 3D viewport shows as if the player is flying over the level before they 
            //play it. This reads the level ID and stores it in the viewport 
            //to see which assets should be loaded later on
            string LevelID = menuScript.ReadLine();
            // A NULL or null level line skips the whole viewport block, so none of its lines may
            // appear in the script. Any other value is only a flag; the actual level number is
            // read further down.
            if (LevelID != "NULL" && LevelID != "null")
            {
                //read the view ports dimensions
                int Vx = int.Parse(menuScript.ReadLine());
                int Vy = int.Parse(menuScript.ReadLine());
                int Vwidth = int.Parse(menuScript.ReadLine());
                int Vheight = int.Parse(menuScript.ReadLine());
                // The dimensions are stored, but draw never uses them to clip or size the 3D
                // rendering.
                viewports.Dimensions = new Rectangle(Vx, Vy, Vwidth, Vheight);

                //read the level ID which is displayed in the view port
                LevelID = menuScript.ReadLine();
                // The id must be written as LEVEL_n, for example LEVEL_2 gives index 2. It indexes
                // the static level tables, so it must be below numberLevels.
                viewports.levelID = int.Parse(LevelID.Replace("LEVEL_", ""));

                //now load all the levels assets
                loadModels(DEVICE, CONTENT, PROJECTION, viewports.levelID);

                //now we read the info for the the robot and characters which are to be drawn
                //in the viewports for animation
                viewports.DisplayCharacters = new List<Characters>();
                // Vx and Vy are reused here as the character count and character id. Each
                // character takes four lines: CHARACTER_n, then X, Y and Z.
                Vx = int.Parse(menuScript.ReadLine());
                for (int i = 0; i < Vx; i++)
                {
                    Vy = int.Parse(menuScript.ReadLine().Replace("CHARACTER_", ""));
                    //load the enemy if the handler hasnt done so already
                    if (Character_Handler.getIndexFromID(Vy) == -1)
                        Character_Handler.LoadLevelCharacters(Asset_Handler.getEnemyName(Vy));
                    //read position
                    float X = float.Parse(menuScript.ReadLine());
                    float Y = float.Parse(menuScript.ReadLine());
                    float Z = float.Parse(menuScript.ReadLine());
                    //create character
                    //no need to set lookat, particles, target, hue as this this is being drawn for the
                    //viewport
                    Characters tempChar = new Characters(
                     Vy,
                     new Vector3(X, Y, Z),
                     null,
                     0,
                    EnemyLookATType.NONE,
                     1);

                    viewports.DisplayCharacters.Add(tempChar);
                }

                // do the same as above but for robots

                viewports.DisplayRobot = new List<Robot>();
                Vx = int.Parse(menuScript.ReadLine());
                for (int i = 0; i < Vx; i++)
                {
                    // Robots follow the same four-line layout as characters, written as ROBOT_n.
                    // The name is also looked up through getEnemyName.
                    Vy = int.Parse(menuScript.ReadLine().Replace("ROBOT_", ""));
                    if (Robot_Handler.getIndexFromID(Vy) == -1)
                        Robot_Handler.LoadLevelRobot(Asset_Handler.getEnemyName(Vy));
                    //read position
                    float X = float.Parse(menuScript.ReadLine());
                    float Y = float.Parse(menuScript.ReadLine());
                    float Z = float.Parse(menuScript.ReadLine());
                    //create robot
                    //no need to set lookat, particles, target, hue as this this is being drawn for the
                    //viewport
                    Robot tempRobo = new Robot(
                    Vy,
                    new Vector3(X, Y, Z),
                    null,
                    EnemyLookATType.NONE,
                    1);

                    viewports.DisplayRobot.Add(tempRobo);
                }

                //read the main player

                LevelID = menuScript.ReadLine();
                // This line is always consumed inside the viewport block. Only a DRAW_SETPLAYER_n
                // value reads three more position lines; any other text is used up without adding
                // a player.
                if (LevelID.Contains("DRAW_SETPLAYER_"))
                {
                    float X = float.Parse(menuScript.ReadLine());
                    float Y = float.Parse(menuScript.ReadLine());
                    float Z = float.Parse(menuScript.ReadLine());
                    // playerPos must be set before loadViewPortPlayer, because the Characters
                    // constructor receives viewports.playerPos.
                    viewports.playerPos = new Vector3(X, Y, Z);
                    loadViewPortPlayer(int.Parse(LevelID.Replace("DRAW_SETPLAYER_", "")));
                }
            }
            else
            {
                // With no viewport, levelObjects is null and NumModels is 0. The viewport struct
                // keeps its defaults, so levelID is 0 and Update and draw still index the camera
                // tables with level 0.
                NumModels = 0;
                levelObjects = null;
            }

            //read sliders
            NumberSliders = int.Parse(menuScript.ReadLine());
            // With a count of zero the array stays null. Draw and the count-bounded loops are
            // fine, but getSliderValue, getSliderIDString and the slider step methods index it
            // directly.
            if (NumberSliders > 0)
            {
                sliders = new Slider[NumberSliders];
                for (int i = 0; i < NumberSliders; i++)
                {
                    string texName = menuScript.ReadLine();
                    // Slider, graphic and button textures are always the .png file named in the
                    // script, unlike the background, which is checked as an .xnb file.
                    sliders[i].BGTex = Asset_Handler.getTextureFromFilePath(textureFolder + texName + ".png");
                    texName = menuScript.ReadLine();
                    sliders[i].Tex = Asset_Handler.getTextureFromFilePath(textureFolder + texName + ".png");
                    sliders[i].Min = float.Parse(menuScript.ReadLine());
                    sliders[i].Max = float.Parse(menuScript.ReadLine());
                    sliders[i].step = float.Parse(menuScript.ReadLine());
                    sliders[i].value = float.Parse(menuScript.ReadLine());
                    // Both Parse calls are arguments of one constructor call, and C# evaluates
                    // arguments left to right, so X is read before Y.
                    sliders[i].position = new Vector2(float.Parse(menuScript.ReadLine()), float.Parse(menuScript.ReadLine()));
                    sliders[i].Identifier = menuScript.ReadLine();

                }
            }


            //read graphics on screen
            NumberGraphics = int.Parse(menuScript.ReadLine());
            if (NumberGraphics > 0)
            {
                graphics = new Graphic[NumberGraphics];
                for (int i = 0; i < NumberGraphics; i++)
                {
                    string texName = menuScript.ReadLine();
                    graphics[i].Image = Asset_Handler.getTextureFromFilePath(textureFolder + texName + ".png");
                    float x = float.Parse(menuScript.ReadLine());
                    float y = float.Parse(menuScript.ReadLine());
                    graphics[i].Start_Position = new Vector2(x, y);
                }
            }
            else
            {
                NumberGraphics = 0;
                graphics = null;
            }

            //read the button selection mode
            string BSM = menuScript.ReadLine();
            // Anything other than UPDOWN, including a misspelling, selects LEFTRIGHT mode.
            if (BSM == "UPDOWN")
                buttonSelectionMode = ButtonSelection.UPDOWN;
            else
                buttonSelectionMode = ButtonSelection.LEFTRIGHT;

            //read the buttons and their respective behaviour
            NumberButtons = int.Parse(menuScript.ReadLine());
            if (NumberButtons > 0)
            {
                buttons = new Button[NumberButtons];
                for (int i = 0; i < NumberButtons; i++)
                {
                    //read the button textures
                    string texName = menuScript.ReadLine();
                    buttons[i].Image = Asset_Handler.getTextureFromFilePath(textureFolder + texName + ".png");

                    //read button position
                    float x = float.Parse(menuScript.ReadLine());
                    float y = float.Parse(menuScript.ReadLine());
                    buttons[i].Position = new Vector2(x, y);

                    //read button behaviour
                    int ButtonBehaviourSize = int.Parse(menuScript.ReadLine());
                    buttons[i].behaviour = new Button_Behaviour[ButtonBehaviourSize];
                    for (int j = 0; j < ButtonBehaviourSize; j++)
                    {
                        string BB = menuScript.ReadLine();
                        // The branches use Contains and are tested top to bottom, so the first
                        // matching keyword wins. For example, a line containing GAME_LEVEL must
                        // not also contain GAME_START, and SET_PLAYER is tested before
                        // DRAW_SETPLAYER. Do not reorder these branches without checking every
                        // keyword.
                        if (BB.Contains("GAME_START"))
                            buttons[i].behaviour[j] = Button_Behaviour.GAME_START;
                        else if (BB.Contains("GAME_LEVEL"))
                            buttons[i].behaviour[j] = Button_Behaviour.GAME_LEVEL;
                        else if (BB.Contains("SET_PLAYER"))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.SET_PLAYER;
                            BB = BB.Replace("SET_PLAYER_", "");
                            buttons[i].playerName = BB;

                            // A locked player turns this behaviour into NULL. Any NULL in a button
                            // stops it from activating on the gamepad and makes draw put the X
                            // mark over it.
                            if (!UnloackedPlayerNames.Contains(BB))
                                buttons[i].behaviour[j] = Button_Behaviour.NULL;
                        }
                        else if (BB.Contains("SET_LEVEL"))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.SET_LEVEL;
                            BB = BB.Replace("SET_LEVEL_", "");

                            // The number is parsed before the unlock check. A non-numeric suffix
                            // throws here, and the unlock list is compared against the raw text,
                            // so "03" and "3" do not match.
                            buttons[i].LevelID = int.Parse(BB);

                            if (!UnloackedLevels.Contains(BB))
                                buttons[i].behaviour[j] = Button_Behaviour.NULL;

                        }
                        else if (BB.Contains("SET_SLIDERUP"))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.SET_SLIDERUP;
                            BB = BB.Replace("SET_SLIDERUP_", "");

                            // SET_SLIDERUP_n and SET_SLIDERDOWN_n store n as the index into
                            // sliders. Both write the same field, so one button can refer to only
                            // one slider.
                            buttons[i].SliderID = int.Parse(BB);

                        }
                        else if (BB.Contains("SET_SLIDERDOWN"))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.SET_SLIDERDOWN;
                            BB = BB.Replace("SET_SLIDERDOWN_", "");

                            buttons[i].SliderID = int.Parse(BB);
                        }
                        else if (BB == "GAME_LOAD")
                            buttons[i].behaviour[j] = Button_Behaviour.GAME_LOAD;
                        else if (BB == "GAME_SAVE")
                            buttons[i].behaviour[j] = Button_Behaviour.GAME_SAVE;
                        else if (BB == "GAME_EXIT")
                            buttons[i].behaviour[j] = Button_Behaviour.GAME_EXIT;

                        else if (BB.Contains("GOTO_MENU"))
                        {
                            // MenuID is the text after the prefix and is later used as a script
                            // file name. Both GOTO_MENU and NEW_MENU write the same field.
                            buttons[i].behaviour[j] = Button_Behaviour.GOTO_MENU;

                            BB = BB.Replace("GOTO_MENU_", "");

                            buttons[i].MenuID = BB;
                        }
                        else if (BB.Contains("NEW_MENU"))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.NEW_MENU;

                            BB = BB.Replace("NEW_MENU_", "");

                            buttons[i].MenuID = BB;
                        }


                        else if (BB.Contains("CLOSEMENU"))
                            buttons[i].behaviour[j] = Button_Behaviour.CLOSEMENU;
                        else if (BB.Contains("CANCEL"))
                            buttons[i].behaviour[j] = Button_Behaviour.CANCEL;

                        else if (BB.Contains("DRAW_SETPLAYER"))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.DRAW_SETPLAYER;

                            BB = BB.Replace("DRAW_SETPLAYER_", "");

                            buttons[i].setPlayerID = int.Parse(BB);
                            // Unlike SET_PLAYER, the unlock check here uses the enemy name
                            // resolved from the id, not the raw text.
                            BB = Asset_Handler.getEnemyName(buttons[i].setPlayerID);


                            if (!UnloackedPlayerNames.Contains(BB))
                                buttons[i].behaviour[j] = Button_Behaviour.NULL;
                        }

                        else if (BB.Contains(Button_Behaviour.SAVE_PARAMETER.ToString()))
                        {
                            buttons[i].behaviour[j] = Button_Behaviour.SAVE_PARAMETER;
                            BB = BB.Replace("SAVE_PARAMETER_", "");
                            buttons[i].parametreName = BB;
                        }

                        else
                            buttons[i].behaviour[j] = Button_Behaviour.NULL;
                    }


                    //read the texture which is drawn over button when it is rolled over
                    texName = menuScript.ReadLine();
                    buttons[i].ButtonHightlight = Asset_Handler.getTextureFromFilePath(textureFolder + texName + ".png");

                    //read the particles which are drawn around the edges when button is 
                    //rolled over
                    string ButtonP = menuScript.ReadLine();
                    // NULL or null means no particle effect. Any other value names a particle
                    // script under Content\Particles\Scripts.
                    if (ButtonP != "NULL" && ButtonP != "null")
                    {
                        ParticleSystemSettings ButtonSettings = new ParticleSystemSettings(".\\Content\\Particles\\Scripts\\" + ButtonP + ".txt");
                        buttons[i].higlightParticle = new cParticle(ButtonSettings);
                    }
                    else
                        buttons[i].higlightParticle = null;

                    //read button animation
                    string BA = menuScript.ReadLine();
                    // An unrecognised animation name leaves RolloverAction at its default, which
                    // is the first enum member, TRANSLATE_UP.
                    if (BA == "TRANSLATE_UP")
                        buttons[i].RolloverAction = ANIMATION2D.TRANSLATE_UP;
                    else if (BA == "TRANSLATE_DOWN")
                        buttons[i].RolloverAction = ANIMATION2D.TRANSLATE_DOWN;
                    else if (BA == "TRANSLATE_UPDOWN")
                        buttons[i].RolloverAction = ANIMATION2D.TRANSLATE_UPDOWN;
                    else if (BA == "TRANSLATE_LEFT")
                        buttons[i].RolloverAction = ANIMATION2D.TRANSLATE_LEFT;
                    else if (BA == "TRANSLATE_RIGHT")
                        buttons[i].RolloverAction = ANIMATION2D.TRANSLATE_RIGHT;
                    else if (BA == "TRANSLATE_LEFTRIGHT")
                        buttons[i].RolloverAction = ANIMATION2D.TRANSLATE_LEFTRIGHT;
                    else if (BA == "SCALE_UP")
                        buttons[i].RolloverAction = ANIMATION2D.SCALE_UP;
                    else if (BA == "SCALE_DOWN")
                        buttons[i].RolloverAction = ANIMATION2D.SCALE_DOWN;
                    else if (BA == "SCALE_UPDOWN")
                        buttons[i].RolloverAction = ANIMATION2D.SCALE_UPDOWN;

                    //read the button speed and distance for animations
                    buttons[i].distance = float.Parse(menuScript.ReadLine());
                    buttons[i].speed = float.Parse(menuScript.ReadLine());
                }

                //make the first button the currently selected button
                currentButton = 0;
                // currentButtonOriginalPos is the rest position of the selected button. Animations
                // move Position relative to it, and it is written back when the selection changes.
                currentButtonOriginalPos = buttons[0].Position;
                scale = 1;
            }
            else
            {
                // With no buttons, Update and draw still index buttons[currentButton], so every
                // menu script is expected to define at least one button.
                buttons = null;
            }

            xMark = Asset_Handler.getTextureFromFilePath(".\\Content\\Menu\\Textures\\Xmark.png");


            //close the menu script
            menuScript.Close();
            menuScript.Dispose();
        }

        #region Methods
        //this function loads all the special assets for the player which are drawn in more detail
        //in the viewport
        public void loadViewPortPlayer(int ID)
        {
            viewports.SetPlayerID = ID;
            //load the enemy if the handler hasnt done so already
            if (Character_Handler.getIndexFromID(viewports.SetPlayerID) == -1)
                Character_Handler.LoadLevelCharacters(Asset_Handler.getEnemyName(ID));

            viewports.player = new Characters(
                      ID,
                     viewports.playerPos,
                   null,
                    0,
                   EnemyLookATType.NONE,
                    1);
        }
        //This function loads all the viewport assets based on the level ID
        public void loadModels(GraphicsDevice dev, ContentManager cont, Matrix proj, int currentLevel)
        {
            //get all the names of the textures, models and scripts
            string scriptRoot = Menu_System.scriptRoot[currentLevel];
            string modelRoot = Menu_System.modelRoot[currentLevel];
            string textureRoot = Menu_System.textureRoot[currentLevel];

            ///get the paths to the textures and models which are used in the level
            modelRoot = rootFolder + modelRoot;
            textureRoot = rootFolder + textureRoot;

            //load all the models and textures
            Asset_Handler.LoadAllAsset(modelRoot, textureRoot);


            scriptRoot = rootFolder + scriptRoot;
            //open the script used for this level
            StreamReader levelObjectScript = new StreamReader(scriptRoot + "\\Level Models.txt");

            NumModels = int.Parse(levelObjectScript.ReadLine());
            levelObjects = new level_model[NumModels];

            // This value is parsed only so the line is consumed. It must still be a valid float,
            // or the parse throws.
            float.Parse(levelObjectScript.ReadLine());

            //load all the models and their information for the level
            for (int i = 0; i < NumModels; i++)
            {
                int texID = int.Parse(levelObjectScript.ReadLine());
                int modelID = int.Parse(levelObjectScript.ReadLine());
                float one = float.Parse(levelObjectScript.ReadLine());
                float two = float.Parse(levelObjectScript.ReadLine());
                float three = float.Parse(levelObjectScript.ReadLine());
                Vector3 pos = new Vector3(one, two, three);
                float one2 = float.Parse(levelObjectScript.ReadLine());
                float two2 = float.Parse(levelObjectScript.ReadLine());
                float three2 = float.Parse(levelObjectScript.ReadLine());
                Vector3 ScaleRotater = new Vector3(one2, two2, three2);
                int AttachedPart = int.Parse(levelObjectScript.ReadLine());
                //-1 indicates no atached model
                if (AttachedPart < 0)
                    AttachedPart = -1;
                levelObjects[i] = new level_model(dev, cont, proj, modelID, texID, pos, ScaleRotater, AttachedPart);
            }

            levelObjectScript.Close();
            levelObjectScript.Dispose();
        }

        public string getCurrentMenuScript()
        {
            return currentMenuNumber;
        }

        //This function Updates the menu all the back ground viewport assets are updated
        //and any user input is managed here
        public Button_Behaviour[] Update(GameTime gameTime,
           GamePadState currentGamePadState, GamePadState oldGamePadState, KeyboardState currentKeyboardState, KeyboardState oldKeyboardState)
        {
            // The default result is a single NULL entry. Callers get a real behaviour array only
            // when a press activates the selected button.
            Button_Behaviour[] mainMenuBehaviour = new Button_Behaviour[1];
            mainMenuBehaviour[0] = Button_Behaviour.NULL;

            // The keyboard is read only when the gamepad is disconnected, so a connected pad
            // disables keyboard navigation.
            if (currentGamePadState.IsConnected)
                mainMenuBehaviour = HandleGamePadInput(currentGamePadState, oldGamePadState);
            else
                mainMenuBehaviour = HandleKeyboardInput(currentKeyboardState, oldKeyboardState);



            // Counter counts Update calls while the activate button is held, not elapsed time. It
            // only goes above CounterMax after the press has been held for more than CounterMax
            // frames.
            if (startCounter)
                Counter++;

            // update static level models
            if (levelObjects != null)
            {
                for (int i = 0; i < NumModels; i++)
                    levelObjects[i].update(gameTime);
            }
            //update button particles
            if (buttons[currentButton].higlightParticle != null)
                buttons[currentButton].higlightParticle.Update((float)gameTime.ElapsedGameTime.TotalSeconds, Matrix.Identity);

            //update button animations
            switch (buttons[currentButton].RolloverAction)
            {
                case ANIMATION2D.TRANSLATE_UP:
                    // The button moves speed per frame until it passes original minus distance.
                    // The last step can overshoot by up to speed, because the limit is checked
                    // before the move.
                    if (buttons[currentButton].Position.Y > currentButtonOriginalPos.Y - buttons[currentButton].distance)
                        buttons[currentButton].Position.Y -= buttons[currentButton].speed;
                    break;
                case ANIMATION2D.TRANSLATE_DOWN:
                    if (buttons[currentButton].Position.Y < currentButtonOriginalPos.Y + buttons[currentButton].distance)
                        buttons[currentButton].Position.Y += buttons[currentButton].speed;
                    break;
                case ANIMATION2D.TRANSLATE_UPDOWN:
                    // direction is a single field shared by all buttons. Changing the selection
                    // does not reset it, so a ping-pong animation on the new button may start in
                    // either direction.
                    if (direction)
                    {
                        if (buttons[currentButton].Position.Y > currentButtonOriginalPos.Y - buttons[currentButton].distance)
                            buttons[currentButton].Position.Y -= buttons[currentButton].speed;
                        else
                            direction = false;
                    }
                    else
                    {
                        if (buttons[currentButton].Position.Y < currentButtonOriginalPos.Y + buttons[currentButton].distance)
                            buttons[currentButton].Position.Y += buttons[currentButton].speed;
                        else
                            direction = true;
                    }
                    break;

                case ANIMATION2D.TRANSLATE_LEFT:
                    if (buttons[currentButton].Position.X > currentButtonOriginalPos.X - buttons[currentButton].distance)
                        buttons[currentButton].Position.X -= buttons[currentButton].speed;
                    break;
                case ANIMATION2D.TRANSLATE_RIGHT:
                    if (buttons[currentButton].Position.X < currentButtonOriginalPos.X + buttons[currentButton].distance)
                        buttons[currentButton].Position.X += buttons[currentButton].speed;
                    break;
                case ANIMATION2D.TRANSLATE_LEFTRIGHT:
                    if (direction)
                    {
                        if (buttons[currentButton].Position.X > currentButtonOriginalPos.X - buttons[currentButton].distance)
                            buttons[currentButton].Position.X -= buttons[currentButton].speed;
                        else
                            direction = false;
                    }
                    else
                    {
                        if (buttons[currentButton].Position.X < currentButtonOriginalPos.X + buttons[currentButton].distance)
                            buttons[currentButton].Position.X += buttons[currentButton].speed;
                        else
                            direction = true;
                    }
                    break;

                case ANIMATION2D.SCALE_UP:
                    // scale is also a single field. It is reset to 1 on every selection change and
                    // is applied in draw only to the selected button.
                    if (scale < 1 + buttons[currentButton].distance)
                        scale += buttons[currentButton].speed;
                    break;
                case ANIMATION2D.SCALE_DOWN:
                    if (scale > 1 - buttons[currentButton].distance)
                        scale -= buttons[currentButton].speed;
                    break;
                case ANIMATION2D.SCALE_UPDOWN:
                    if (direction)
                    {
                        if (scale < 1 + buttons[currentButton].distance)
                            scale += buttons[currentButton].speed;
                        else
                            direction = false;
                    }
                    else
                    {
                        if (scale > 1 - buttons[currentButton].distance)
                            scale -= buttons[currentButton].speed;
                        else
                            direction = true;
                    }
                    break;


            }



            #region Camera Movement
            //get the level camera
            Matrix levelView = Matrix.CreateLookAt(camPosition[viewports.levelID], camTar[viewports.levelID], Vector3.Up);

            //pass the camera to the level 
            level_model.update(levelView);

            //update the player in viewport
            if (viewports.player != null)
                viewports.player.update(
                  gameTime,
                 levelView,
                   Vector3.Zero, 0.01f);

            //update only the currently visible characters in viewport
            if (viewports.DisplayCharacters != null)
            {
                for (int i = 0; i < viewports.DisplayCharacters.Count; i++)
                {
                    viewports.DisplayCharacters[i].update(
                     gameTime,
                    levelView,
                   Vector3.Zero, 0.01f);
                }
            }

            //update only the currently visible robot in viewport
            if (viewports.DisplayRobot != null)
            {
                for (int i = 0; i < viewports.DisplayRobot.Count; i++)
                {
                    viewports.DisplayRobot[i].Update(gameTime, true);
                }
            }

            #endregion



            return mainMenuBehaviour;
        }


        //This function handles gamepad input and navigates the currently selected 
        //button depending on the movement 
        public Button_Behaviour[] HandleGamePadInput(GamePadState currentGamePadState, GamePadState oldGamePadState)
        {
            if (NumberButtons > 0)
            {
                //if the menu button which is selected isnt the null behaviour then we check
                //if the user has pressed the A button and if they have then we return the
                //link to the button behaviour
                if (!buttons[currentButton].behaviour.Contains(Button_Behaviour.NULL))
                {
                    if (currentGamePadState.IsButtonDown(Buttons.A)
                        && oldGamePadState.IsButtonUp(Buttons.A))
                    {
                        // A new press returns at once, so the selection-moving code below does not
                        // run in the same frame.
                        startCounter = true;
                              return buttons[currentButton].behaviour;
                    }
                    else if(startCounter)
                    {
                        if (currentGamePadState.IsButtonUp(Buttons.A))
                        {
                            startCounter = false;
                            Counter = 0;
                        }
                        else if(Counter > CounterMax)
                        {
                            if (buttons[currentButton].behaviour.Contains(Button_Behaviour.SET_SLIDERUP) ||
                             buttons[currentButton].behaviour.Contains(Button_Behaviour.SET_SLIDERDOWN))
                                        return buttons[currentButton].behaviour;
                        }
                    
                    }
                     
                }

                //switch the current button to the top or bottom one respectively 
                //dependent upon the button selection mode
                if (buttonSelectionMode == ButtonSelection.UPDOWN)
                {
                    //check for a button press and make the selected button
                    //the one above
                    if (currentGamePadState.IsButtonDown(Buttons.DPadUp)
                        && oldGamePadState.IsButtonUp(Buttons.DPadUp))
                    {
                        // The outgoing button snaps back to its rest position before the index
                        // changes, so an interrupted animation cannot leave it offset.
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        // Selection wraps around: moving up from index 0 goes to the last button.
                        if (currentButton > 0)
                            currentButton--;
                        else
                            currentButton = NumberButtons - 1;

                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        // The new button's current Position becomes its rest position. It has
                        // already been restored when it was last deselected.
                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;


                    }
                    //do the same with the left thumbstick
                    if (currentGamePadState.ThumbSticks.Left.Y > 0.9f
                        && oldGamePadState.ThumbSticks.Left.Y < 0.9f)
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton > 0)
                            currentButton--;
                        else
                            currentButton = NumberButtons - 1;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }


                    //same as above except to select the lower button
                    if (currentGamePadState.IsButtonDown(Buttons.DPadDown)
                        && oldGamePadState.IsButtonUp(Buttons.DPadDown))
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton < NumberButtons - 1)
                            currentButton++;
                        else
                            currentButton = 0;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.Y < -0.9f
                        && oldGamePadState.ThumbSticks.Left.Y > -0.9f)
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton < NumberButtons - 1)
                            currentButton++;
                        else
                            currentButton = 0;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }

                }
                else
                {
                    //do the same as above except with Left Right selection mode
                    if (currentGamePadState.IsButtonDown(Buttons.DPadRight)
                        && oldGamePadState.IsButtonUp(Buttons.DPadRight))
                    {
                        // In LEFTRIGHT mode, right moves to the previous index and left to the
                        // next one, the reverse of the on-screen direction suggested by the names.
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton > 0)
                            currentButton--;
                        else
                            currentButton = NumberButtons - 1;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.X > 0.9f
                        && oldGamePadState.ThumbSticks.Left.X < 0.9f)
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton > 0)
                            currentButton--;
                        else
                            currentButton = NumberButtons - 1;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }


                    if (currentGamePadState.IsButtonDown(Buttons.DPadLeft)
                        && oldGamePadState.IsButtonUp(Buttons.DPadLeft))
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton < NumberButtons - 1)
                            currentButton++;
                        else
                            currentButton = 0;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.X < -0.9f
                        && oldGamePadState.ThumbSticks.Left.X > -0.9f)
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton < NumberButtons - 1)
                            currentButton++;
                        else
                            currentButton = 0;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();

                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                }
            }



            // Reached when nothing was activated this frame. Navigation alone never returns a
            // behaviour.
            Button_Behaviour[] mainMenuBehaviour = new Button_Behaviour[1];
            mainMenuBehaviour[0] = Button_Behaviour.NULL;
            return mainMenuBehaviour;
        }


        //This function is pretty much the same as above except its dealing with
        //keyboard input
        public Button_Behaviour[] HandleKeyboardInput(KeyboardState currentKeyboardState, KeyboardState oldKeyboardState)
        {

            if (NumberButtons > 0)
            {
                if (currentKeyboardState.IsKeyDown(Keys.Enter)
                         && oldKeyboardState.IsKeyUp(Keys.Enter))
                {
                    // The keyboard path activates any button, including one that holds a NULL
                    // behaviour, unlike the gamepad path.
                    startCounter = true;
                    return buttons[currentButton].behaviour;
                }
                else if(startCounter)
                {
                    if(currentKeyboardState.IsKeyUp(Keys.Enter))
                    {
                        startCounter = false;
                        Counter = 0;
                    }
                    else if(Counter > CounterMax)
                    {
                        if (buttons[currentButton].behaviour.Contains(Button_Behaviour.SET_SLIDERUP) ||
                            buttons[currentButton].behaviour.Contains(Button_Behaviour.SET_SLIDERDOWN))
                            return buttons[currentButton].behaviour;
                    }

                }

                if (buttonSelectionMode == ButtonSelection.UPDOWN)
                {
                    if (currentKeyboardState.IsKeyDown(Keys.Up)
                       && oldKeyboardState.IsKeyUp(Keys.Up))
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton > 0)
                            currentButton--;
                        else
                            currentButton = NumberButtons - 1;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();
                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }

                    if (currentKeyboardState.IsKeyDown(Keys.Down)
                       && oldKeyboardState.IsKeyUp(Keys.Down))
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton < NumberButtons - 1)
                            currentButton++;
                        else
                            currentButton = 0;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();
                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                }
                else
                {
                    if (currentKeyboardState.IsKeyDown(Keys.Right)
                     && oldKeyboardState.IsKeyUp(Keys.Right))
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton > 0)
                            currentButton--;
                        else
                            currentButton = NumberButtons - 1;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();
                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                    if (currentKeyboardState.IsKeyDown(Keys.Left)
                       && oldKeyboardState.IsKeyUp(Keys.Left))
                    {
                        buttons[currentButton].Position = currentButtonOriginalPos;
                        if (currentButton < NumberButtons - 1)
                            currentButton++;
                        else
                            currentButton = 0;
                        Sound_Handler.Play(ButtonChangeMusicName, SoundEmitterType.BackGround, 1);

                        //reset the Highlighting of the button we rolled onto (if it uses particles)
                        if (buttons[currentButton].higlightParticle != null)
                            buttons[currentButton].higlightParticle.Reset();
                        currentButtonOriginalPos = buttons[currentButton].Position;
                        scale = 1;
                    }
                }
            }

            Button_Behaviour[] mainMenuBehaviour = new Button_Behaviour[1];
            mainMenuBehaviour[0] = Button_Behaviour.NULL;
            return mainMenuBehaviour;
        }


        //This function changes the current players hue to the hue given
        //NOTE: hue is a value from 0 to 1
        public void setVPplayerHue(float hue)
        {
            // This assumes the script defined a DRAW_SETPLAYER line. Otherwise viewports.player is
            // null and the call throws.
            viewports.player.setHUE(hue);
        }

        /// <summary>
        /// These getters read the currently selected button. They are meaningful only just after
        /// Update returned that button's behaviour, since navigation changes currentButton.
        /// </summary>
        public string getPlayerName()
        {
            return buttons[currentButton].playerName;
        }

        public string getMenuNumber()
        {
            return buttons[currentButton].MenuID;
        }

        public int getLevelID()
        {
            return buttons[currentButton].LevelID;
        }

        public int getSliderID()
        {
            return buttons[currentButton].SliderID;
        }

        public string getSliderIDString(int Index)
        {
            return sliders[Index].Identifier;
        }

        public int getDrawPlayerID()
        {
            return buttons[currentButton].setPlayerID;
        }

        public int getViewportPlayerID()
        {
            return viewports.SetPlayerID;
        }

        public float incrementSlider(int Index)
        {
            if (Index >= 0 && Index < NumberSliders)
                if (sliders[Index].value <= sliders[Index].Max - sliders[Index].step)
                    sliders[Index].value += sliders[Index].step;
            // An out-of-range index skips the change but the next line still indexes sliders, so
            // it throws instead of returning quietly.
            return sliders[Index].value;
        }

        public float decrementSlider(int Index)
        {
            if (Index >= 0 && Index < NumberSliders)
                if (sliders[Index].value >= sliders[Index].Min + sliders[Index].step)
                    sliders[Index].value -= sliders[Index].step;
            return sliders[Index].value;
        }

        public float getSliderValue()
        {
            return sliders[buttons[currentButton].SliderID].value;
        }


        /// <summary>
        /// Replaces the unlock lists used by later constructors. Menus already built keep the NULL
        /// behaviours they resolved while loading.
        /// </summary>
        public static void reInitGameData(IList<string> unlockPlayers, IList<string> unlockLevels)
        {
            UnloackedPlayerNames = unlockPlayers;
            UnloackedLevels = unlockLevels;
        }



        public string getParameterName() { return buttons[currentButton].parametreName; }
        public void draw(GameTime gameTime, string TechFlagLevelModels, string TechFlagRobots, string TechFlagCharacters, string TechFlagPlayer)
        {
            // The background gets its own sprite batch, ended before the 3D models are drawn.
            // SaveStateMode.SaveState restores the device state that SpriteBatch changes, so the
            // 3D pass starts from the previous state.
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            if (BackgroundImage != null)
            {
                Rectangle Destination;
                if (BK_Options == Background_Options.FIT_TO_SCREEN)
                    Destination = new Rectangle((int)backgroundPos.X, (int)backgroundPos.Y, Graphics_Settings.screenWidth, Graphics_Settings.screenHeight);
                else
                    Destination = new Rectangle((int)backgroundPos.X, (int)backgroundPos.Y, BackgroundImage.Width, BackgroundImage.Height);
                SB.Draw(BackgroundImage, Destination, Color.White);
            }
            SB.End();


            //draw the level models
            for (int i = 0; i < NumModels; i++)
            {
                levelObjects[i].DrawModel(gameTime, TechFlagLevelModels, camPosition[viewports.levelID], DEVICE);
            }

            // draw the player if it isnt null
            if (viewports.player != null)
                viewports.player.draw(PROJECTION, TechFlagPlayer, camPosition[viewports.levelID]);


            // draw every character if it isnt null and each characters draw checks to see if its visible 
            // by the viewport

            if (viewports.DisplayCharacters != null)
            {
                for (int i = 0; i < viewports.DisplayCharacters.Count; i++)
                    viewports.DisplayCharacters[i].draw(PROJECTION, TechFlagCharacters, camPosition[viewports.levelID]);
            }


            //draw every robot if they arent null and each robot draw checks to see if it is visible
            //by the viewport
            if (viewports.DisplayRobot != null)
            {
                Matrix levelView = Matrix.CreateLookAt(camPosition[viewports.levelID], camTar[viewports.levelID], Vector3.Up);
                

                for (int i = 0; i < viewports.DisplayRobot.Count; i++)
                    viewports.DisplayRobot[i].Draw(gameTime, levelView, 
                        PROJECTION, TechFlagRobots, camPosition[viewports.levelID]);
            }



            //draw texture sliders
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            for (int i = 0; i < NumberSliders; i++)
            {
                SB.Draw(sliders[i].BGTex, sliders[i].position, Color.White);
                //calculate percent
                float inv_value = sliders[i].value - sliders[i].Max;
                float inv_min = sliders[i].Min - sliders[i].Max;
                float Percent = inv_value / inv_min;
                float Movement = (1 - Percent) * sliders[i].BGTex.Width;


                SB.Draw(sliders[i].Tex, new Vector2(Movement + sliders[i].position.X, sliders[i].position.Y), Color.White);
            }

            //draw Graphics on screen
            for (int i = 0; i < NumberGraphics; i++)
            {
                // Graphics and buttons are placed relative to backgroundPos, so moving an
                // ORIGINAL_SIZE background moves the whole layout with it.
                int x = (int)(graphics[i].Start_Position.X + backgroundPos.X);
                int y = (int)(graphics[i].Start_Position.Y + backgroundPos.Y);
                int width = graphics[i].Image.Width;
                int height = graphics[i].Image.Height;
                Rectangle destinationRectangle = new Rectangle(x, y, width, height);

                SB.Draw(graphics[i].Image, destinationRectangle, Color.White);
            }

            //draw Buttons on screen

            for (int i = 0; i < NumberButtons; i++)
            {
                int x = (int)(buttons[i].Position.X + backgroundPos.X);
                int y = (int)(buttons[i].Position.Y + backgroundPos.Y);
                int width = buttons[i].Image.Width;
                int height = buttons[i].Image.Height;
                Rectangle destinationRectangle = new Rectangle(x, y, width, height);
                //draw highlight under button
                if (i == currentButton)
                {
                    // Only the selected button is drawn scaled. Its top-left x and y stay the
                    // same, but the centre origin below makes Position act as the centre.
                    width = (int)(buttons[i].Image.Width * scale);
                    height = (int)(buttons[i].Image.Height * scale);
                    destinationRectangle = new Rectangle(x, y, width, height);
                    Rectangle tempRect = destinationRectangle;

                    // The highlight is drawn a little larger than the button, 2 pixels wider and
                    // 20 pixels taller, under the button because of the Immediate sort mode.
                    tempRect.Width += 2;
                    tempRect.Height += 20;

                    SB.Draw(buttons[i].ButtonHightlight,
                        tempRect,
                        null,
                        Color.White,
                        0.0f,
                        new Vector2(buttons[i].ButtonHightlight.Width / 2, buttons[i].ButtonHightlight.Height / 2),
                        SpriteEffects.None,
                        0.0f);

                }
                // The origin is half the texture size, so the button is centred on its position
                // rather than drawn from its top-left corner.
                SB.Draw(buttons[i].Image,
                          destinationRectangle,
                            null,
                            Color.White,
                            0.0f,
                            new Vector2(buttons[i].Image.Width / 2, buttons[i].Image.Height / 2),
                            SpriteEffects.None,
                            0.0f);
                //mark with a red X if the button has no behaviour
                for (int j = 0; j < buttons[i].behaviour.Length; j++)
                    if (buttons[i].behaviour[j] == Button_Behaviour.NULL)
                    {
                        SB.Draw(xMark,
                          destinationRectangle,
                            null,
                            Color.White,
                            0.0f,
                            new Vector2(xMark.Width / 2, xMark.Height / 2),
                            SpriteEffects.None,
                            0.0f);
                    }
            }
            SB.End();
            // Particles are drawn after the batch has ended, at the raw button Position without
            // the backgroundPos offset.
            if (buttons[currentButton].higlightParticle != null)
                buttons[currentButton].higlightParticle.Draw2D(SB, buttons[currentButton].Position);
        }
        #endregion

        #region Structs
        //This struct stores a viewport for the 3D aspect of the level
        struct ViewPort3D
        {
            //These are the viewports dimensions
            public Rectangle Dimensions;
            //this is the ID of the level which will be displayed in the viewport
            public int levelID;
            //this is the ID of the player we are going to play the level with
            public int SetPlayerID;
            public Characters player;
            //where to draw the player in the viewport
            public Vector3 playerPos;
            //these are the list of all the characters and robots to draw in the viewport
            public IList<Characters> DisplayCharacters;
            public IList<Robot> DisplayRobot;
        }

        //This struct stores information for the 2D graphics in the front-ends
        struct Graphic
        {
            public Texture2D Image;
            public Vector2 Start_Position;
        }
        //this struct stores all the information for the buttons in the front-ends
        struct Button
        {
            public Texture2D Image;
            public Vector2 Position;
            public Button_Behaviour[] behaviour;
            public cParticle higlightParticle;
            public Texture2D ButtonHightlight;
            public ANIMATION2D RolloverAction;
            public float distance;
            public float speed;

            #region BehaviourVariables
            //This variable stores the path to the nect menu when behaviour is NEW_MENU or GOTO_MENU
            public string MenuID;

            //this is the player name when behaviour is SET_PLAYER
            public string playerName;

            //this is the level ID when behaviour is SET_LEVEL
            public int LevelID;
            /// <summary>
            /// The index into sliders, used by the SET_SLIDERUP and SET_SLIDERDOWN behaviours and
            /// by getSliderValue.
            /// </summary>
            public int SliderID;

            //this variable holds the ID if the player which is going to be drawn in ingame800x600screen
            public int setPlayerID;

            //this string is the name of the parameter of ini file which will be saved with current output value
            public string parametreName;
            #endregion
        }

        //This struct stores all the information for sliders for front-ends
        struct Slider
        {
            public Texture2D BGTex;
            public Texture2D Tex;
            public float Min;
            public float Max;
            public float step;
            public float value;
            public Vector2 position;
            public string Identifier;
        }
        #endregion

       
    }
}
