/*
 * Reads HUD layouts from text scripts under Content\HUD and draws them with one SpriteBatch: a
 * full-screen overlay, the player's icon, health and score, a minimap, the trap and weapon strips,
 * enemy health bars, names and distances, and a fading kill notice. Each Make method reads its
 * script line by line in a fixed order into instance fields, and the matching draw method combines
 * those fields with static state from Player, EnemyManager and Asset_Handler every frame. Each
 * draw method runs its own Begin/End pair. The device, batch and font are static, so constructing
 * another HUD replaces them for every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib {
    public class HUD {

        // XNA objs
        private static ContentManager CONTENT;
        /// <summary>
        /// Kept only so drawHealthBar can project enemy world positions through the viewport.
        /// </summary>
        private static GraphicsDevice DEVICE;
        /// <summary>
        /// One batch shared by every draw method; each call opens and closes it, so the draw
        /// methods can be called in any order.
        /// </summary>
        private static SpriteBatch SB;
        /// <summary>
        /// Font for every number and label this class draws.
        /// </summary>
        private static SpriteFont SF;


        #region Basic Overlay Variables
        /// <summary>
        /// Stays null until makeOverLayTexture has run.
        /// </summary>
        Texture2D overlayTexture = null;
        /// <summary>
        /// Screen rectangle the overlay texture is stretched to fill, whatever the texture's own
        /// size.
        /// </summary>
        Rectangle overlayDestination;
        #endregion

        #region Private Player HUD variables
        // icon
        private Texture2D pIcon = null;
        /// <summary>
        /// Both positions are set to the same value when loaded; the icon is drawn at the draw
        /// position.
        /// </summary>
        private Vector2 pOriginalIconPosition = Vector2.Zero, pDrawIconPosition;
        /// <summary>
        /// Read from the script after the icon block. Distance and speed are set to zero when it is
        /// NONE.
        /// </summary>
        private ANIMATION2D pIconAnimation = ANIMATION2D.NONE;
        /// <summary>
        /// Only read from the script when an animation is named.
        /// </summary>
        private float pIconAnimationDistance = 0.0f, pIconAnimationSpeed = 0.0f;
        // health
        private Boolean pMakeHealthBar = false;
        /// <summary>
        /// The foreground bar is cropped to the player's health, not scaled, so it keeps its pixel
        /// height and left edge.
        /// </summary>
        private Texture2D pHealthBarBG = null, pHealthBar = null;
        /// <summary>
        /// Top-left corner shared by the background and the cropped foreground bar.
        /// </summary>
        private Vector2 pHealthBarPos;
        /// <summary>
        /// When set, the numeric health value is printed at the given position.
        /// </summary>
        private bool pMakeHealthString = false; private Vector2 pHealthStringPosition;
        // score icon
        private Texture2D pScoreIcon;
        /// <summary>
        /// Same paired original/draw layout as the player icon, filled from the score-icon block of
        /// the script.
        /// </summary>
        private Vector2 pOriginalScoreIconPosition = Vector2.Zero, pDrawScoreIconPosition;
        private ANIMATION2D pScoreAnimation = ANIMATION2D.NONE;
        private float pScoreAnimationDistance = 0.0f, pScoreAnimationSpeed = 0.0f;
        // score 
        private Boolean pMakeScoreBar = false;
        /// <summary>
        /// Loaded from fixed file names in the player folder, not named by the script.
        /// </summary>
        private Texture2D pScoreBarBG = null, pScoreBar = null;
        /// <summary>
        /// Top-left corner shared by both score bar layers.
        /// </summary>
        private Vector2 pScoreBarPos;
        /// <summary>
        /// When set, the raw score value is printed at this position.
        /// </summary>
        private bool pScoremakeString = false; private Vector2 pScoreStringPosition;
        #endregion

        #region minimap
        // map
        private Texture2D miniMap, minimapPlayer, minimapEnemy;
        /// <summary>
        /// Screen area the minimap occupies; in scrolling mode its width and height also size the
        /// source window cut from the map texture.
        /// </summary>
        private Rectangle miniMapDestRectangle;
        /// <summary>
        /// NONE when no minimap script exists for the level; drawMiniMap then draws nothing.
        /// </summary>
        private MiniMapType minimapType;
        // map conversion variables
        private float levelModelsMinX, levelModelsMaxX, levelModelsMinZ, levelModelsMaxZ;
        #endregion

        #region variables for weapons and traps
        /// <summary>
        /// Drawn under whichever trap or weapon is currently selected, as a highlight.
        /// </summary>
        private Texture2D selectionUITexture;
        /// <summary>
        /// Screen points where the trap strip and the weapon strip start; icons are laid out
        /// rightwards from them.
        /// </summary>
        private Vector2 TrapRootPosition, WeaponRootPosition;
        /// <summary>
        /// If the script names NONE, the distance and speed keep their earlier values.
        /// </summary>
        private ANIMATION2D trapAnimation;
        private float TrapAnimDistance, TrapAnimSpeed;
        #endregion

        #region enemy variables
        // health bars
        Texture2D eneHealthBarBG = null, eneHealthBar = null;
        // names
        private bool drawNames;
        /// <summary>
        /// Top-left of the first enemy name; later names move down by NameLineHeight each.
        /// </summary>
        private Vector2 NamePosition;
        /// <summary>
        /// Vertical step in pixels between consecutive names.
        /// </summary>
        private int NameLineHeight;
        /// <summary>
        /// Built from four byte lines in the script in r, g, b, a order.
        /// </summary>
        private Color nameColor;
        // distance from finish
        private Vector2 distancePosition;
        /// <summary>
        /// Vertical step between consecutive distance readouts.
        /// </summary>
        private int distanceLineHeight;
        /// <summary>
        /// Read as four bytes in r, g, b, a order, like the name colour.
        /// </summary>
        private Color distanceColor;
        #endregion

        #region variables for dead Enemy
        /// <summary>
        /// Fade level of the kill notice: reset to 255 on a new name and lowered by one on each
        /// DrawEnemyKilled call.
        /// </summary>
        private int deadEnemyDrawAlpha = 255;
        /// <summary>
        /// Last dead-enemy name seen; a different name restarts the fade.
        /// </summary>
        private string deadEnemyName = null;
        /// <summary>
        /// Background image behind the kill notice, set by makeDeadEnemyBGTexture.
        /// </summary>
        private Texture2D deadEnemyTexture = null;
        #endregion

        /// <summary>
        /// Stores the XNA objects in the static fields and builds the sprite batch on the given
        /// device. No script is read here, so the Make methods must run before their draw methods.
        /// </summary>
        public HUD(ContentManager content, GraphicsDevice device, SpriteFont spriteFont) {
            CONTENT = content;
            DEVICE = device;
            SB = new SpriteBatch(DEVICE);
            SF = spriteFont;
        }

        #region Drawing Basic Overlau
        /// <summary>
        /// Expects five lines in OverlayHUD.txt: texture name, then x, y, width and height of the
        /// destination rectangle. ".png" is appended to the name, and paths are relative to the
        /// working directory.
        /// </summary>
        public void makeOverLayTexture() {
            StreamReader overlayScript = new StreamReader(@".\Content\HUD\Scripts\OverlayHUD.txt");

            string textureFileName = TextParser.getStringFromString(overlayScript.ReadLine()) + ".png";
            overlayTexture = Asset_Handler.getTextureFromFilePath(@".\Content\HUD\" + textureFileName);

            int xPos = TextParser.getIntFromString(overlayScript.ReadLine());
            int yPos = TextParser.getIntFromString(overlayScript.ReadLine());
            int widthOfTexture = TextParser.getIntFromString(overlayScript.ReadLine());
            int heightOfTexture = TextParser.getIntFromString(overlayScript.ReadLine());

            overlayDestination = new Rectangle(xPos, yPos, widthOfTexture, heightOfTexture);
            overlayScript.Close();


        }
        #endregion

        #region Drawing Player Stuff
        // this function is used to add the player HUD to the level
        public void MakePlayerHUD(String playerName) {
            // PlayerHUD.txt is read strictly in order, and optional lines appear only when their
            // flag is true: icon flag [x, y], icon animation [distance, speed], health-bar flag
            // [x, y], health-string flag [x, y], score-icon flag [name, x, y], score animation
            // [distance, speed], score-bar flag [x, y], score-string flag [x, y]. A misplaced line
            // shifts every later value.
            StreamReader playerHUDScript = new StreamReader(@".\Content\HUD\Scripts\PlayerHUD.txt");

            //Icon
            string prefix = @".\Content\HUD\Player\";   // required for all HUD players
            string playHUDTex;
            // The icon texture is named after the player, not after a script line; only its
            // position comes from the script.
            if (TextParser.getBoolFromString(playerHUDScript.ReadLine())) {
                playHUDTex = prefix + playerName + ".dds";     // the texture
                pIcon = Asset_Handler.getTextureFromFilePath(playHUDTex);
                // getting icon texture
                float YPos, XPos;
                // determining initial draw position
                XPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                YPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                // init icon's draw position
                pOriginalIconPosition = new Vector2(XPos, YPos);
                pDrawIconPosition = pOriginalIconPosition;
            }
            else {
                // A false flag means no position lines follow, so none are read here.
                pIcon = null;
                pOriginalIconPosition = Vector2.Zero;
                pDrawIconPosition = pOriginalIconPosition;
            }

            // the animations
            pIconAnimation = TextParser.getAnimation2DFromString(playerHUDScript.ReadLine());
            // Distance and speed lines exist in the script only when an animation is named.
            if (pIconAnimation != ANIMATION2D.NONE) {
                pIconAnimationDistance = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                pIconAnimationSpeed = TextParser.getFloatFromString(playerHUDScript.ReadLine());
            }
            else {
                pIconAnimationDistance = 0.0f;
                pIconAnimationSpeed = 0.0f;
            }

            // Initializing health bar
            string prefix2 = @".\Content\HUD\Health Bars\";   // reuse this in case there are pther bars
            // DrawPlayerHUD draws the bar textures without checking for null, so the branch below
            // that clears them clears the flag too.
            pMakeHealthBar = TextParser.getBoolFromString(playerHUDScript.ReadLine());
            string pHealthBar_BG, pHealth_Bar;
            // Bar texture names come from Player rather than the script. They are joined to the
            // Health Bars folder as given, with no extension added.
            pHealthBar_BG = Player.getHealthHUDBG();
            pHealth_Bar = Player.getHealthHUDFG();
            // The two position lines follow the flag, so they are consumed even when the player has
            // no bar texture names.
            if (pMakeHealthBar) {
                if (pHealthBar_BG != null && pHealth_Bar != null) {
                    playHUDTex = prefix2 + pHealthBar_BG;
                    pHealthBarBG = Asset_Handler.getTextureFromFilePath(playHUDTex);
                    playHUDTex = prefix2 + pHealth_Bar;
                    pHealthBar = Asset_Handler.getTextureFromFilePath(playHUDTex);
                    // the position
                    float yPos, xPos;
                    xPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                    yPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                    pHealthBarPos = new Vector2(xPos, yPos);
                }
                else {
                    pMakeHealthBar = false;
                    playerHUDScript.ReadLine();
                    playerHUDScript.ReadLine();
                    pHealthBarBG = null;
                    pHealthBar = null;
                }
            }
            else {
                pHealthBarBG = null;
                pHealthBar = null;
            }

            // The position lines for the health text are read only when this flag is true.
            pMakeHealthString = TextParser.getBoolFromString(playerHUDScript.ReadLine());
            if (pMakeHealthString) {
                float yPos, xPos;
                xPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                yPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                pHealthStringPosition = new Vector2(xPos, yPos);
            }



            // Initializing score icon
            if (TextParser.getBoolFromString(playerHUDScript.ReadLine())) {
                // Unlike the player icon, the score icon's texture name is read from the script;
                // ".dds" is appended and it is loaded from the player folder.
                string scoreIconTexture = TextParser.getStringFromString(playerHUDScript.ReadLine());
                string scoreIconPath = prefix + scoreIconTexture + ".dds";     // the texture
                pScoreIcon = Asset_Handler.getTextureFromFilePath(scoreIconPath);
                // getting G_Icon texture
                float YPos, XPos;
                // determining initial draw position
                XPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                YPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                // init G_Icon's draw position
                pOriginalScoreIconPosition = new Vector2(XPos, YPos);
                pDrawScoreIconPosition = pOriginalScoreIconPosition;
            }
            else {
                pScoreIcon = null;
                pOriginalScoreIconPosition = Vector2.Zero;
                pDrawScoreIconPosition = pOriginalScoreIconPosition;
            }

            // the score animations
            pScoreAnimation = TextParser.getAnimation2DFromString(playerHUDScript.ReadLine());
            // Same optional distance/speed pair as the icon animation.
            if (pScoreAnimation != ANIMATION2D.NONE) {
                pScoreAnimationDistance = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                pScoreAnimationSpeed = TextParser.getFloatFromString(playerHUDScript.ReadLine());
            }
            else {
                pScoreAnimationDistance = 0.0f;
                pScoreAnimationSpeed = 0.0f;
            }

            // Initializing score bar
            pMakeScoreBar = TextParser.getBoolFromString(playerHUDScript.ReadLine());
            if (pMakeScoreBar) {
                // Fixed file names; the script supplies only the flag and the position.
                playHUDTex = prefix + "scorebg.dds";
                pScoreBarBG = Asset_Handler.getTextureFromFilePath(playHUDTex);
                playHUDTex = prefix + "score.dds";
                pScoreBar = Asset_Handler.getTextureFromFilePath(playHUDTex);
                // the position
                float yPos, xPos;
                xPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                yPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                pScoreBarPos = new Vector2(xPos, yPos);
            }
            else {
                pScoreBar = null;
                pScoreBarBG = null;
            }

            // the string
            pScoremakeString = TextParser.getBoolFromString(playerHUDScript.ReadLine());
            // The last block of the script; nothing after it is read.
            if (pScoremakeString) {
                float yPos, xPos;
                xPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                yPos = TextParser.getFloatFromString(playerHUDScript.ReadLine());
                pScoreStringPosition = new Vector2(xPos, yPos);
            }
            playerHUDScript.Close();
        }
        #endregion

        #region minimap
        /// <summary>
        /// Loads the minimap script named after ScriptName from the minimap folder. Line order:
        /// texture name (".png" appended), min X, max X, min Z, max Z, then destination x, y,
        /// width, height, then the mode. Int32.Parse is used, so those lines must be plain integers
        /// or a FormatException is thrown. If the script file is missing, only the map and the mode
        /// are reset.
        /// </summary>
        public void MakeMiniMap(String ScriptName) {
            string prefix = @".\Content\HUD\minimap\";
            string miniMapScriptFileName = prefix + ScriptName + ".txt"; // THis achievable because all level no.
            if (File.Exists(miniMapScriptFileName)) {
                StreamReader miniMapScript = new StreamReader(miniMapScriptFileName);

                string miniMapTexttureName = miniMapScript.ReadLine();
                miniMapTexttureName = prefix + miniMapTexttureName + ".png";
                miniMap = Asset_Handler.getTextureFromFilePath(miniMapTexttureName);
                // These world bounds drive the world-to-map mapping in drawMiniMap and are exposed
                // through the getters below.
                levelModelsMinX = Int32.Parse(miniMapScript.ReadLine());
                levelModelsMaxX = Int32.Parse(miniMapScript.ReadLine());
                levelModelsMinZ = Int32.Parse(miniMapScript.ReadLine());
                levelModelsMaxZ = Int32.Parse(miniMapScript.ReadLine());
                miniMapDestRectangle = new Rectangle();
                miniMapDestRectangle.X = Int32.Parse(miniMapScript.ReadLine());
                miniMapDestRectangle.Y = Int32.Parse(miniMapScript.ReadLine());
                miniMapDestRectangle.Width = Int32.Parse(miniMapScript.ReadLine());
                miniMapDestRectangle.Height = Int32.Parse(miniMapScript.ReadLine());
                string typeString = miniMapScript.ReadLine();
                // The comparison is exact and case-sensitive; any other text, including a missing
                // line, selects POSITION_MAPPING.
                if (typeString == "SCROLLING") {
                    minimapType = MiniMapType.SCROLLING;
                }
                else { minimapType = MiniMapType.POSITION_MAPPING; }
                miniMapScript.Close();
                miniMapScript.Dispose();

                // The marker textures are optional. Each is loaded only if its .xnb file exists
                // and is otherwise left null.
                miniMapScriptFileName = @".\Content\HUD\minimap\player.xnb";
                if (File.Exists(miniMapScriptFileName)) minimapPlayer = Asset_Handler.getTextureFromFilePath(miniMapScriptFileName);
                else minimapPlayer = null;

                miniMapScriptFileName = @".\Content\HUD\minimap\enemy.xnb";
                if (File.Exists(miniMapScriptFileName)) minimapEnemy = Asset_Handler.getTextureFromFilePath(miniMapScriptFileName);
                else minimapEnemy = null;
            } else { miniMap = null; minimapType = MiniMapType.NONE; }
        }
        #endregion

        #region variables needed For traps and weapons
        /// <summary>
        /// TrapsHUD.txt order: weapon strip x, y; trap strip x, y; selection texture name (".png"
        /// appended, from the HUD folder); trap animation, followed by distance and speed only when
        /// it is not NONE.
        /// </summary>
        public void MakeWeaponTrapsHUD() {
            StreamReader trapsHUDScript = new StreamReader(@".\Content\HUD\Scripts\TrapsHUD.txt");
            float xPos, yPos;
            xPos = TextParser.getFloatFromString(trapsHUDScript.ReadLine());
            yPos = TextParser.getFloatFromString(trapsHUDScript.ReadLine());
            WeaponRootPosition = new Vector2(xPos, yPos);
            xPos = TextParser.getFloatFromString(trapsHUDScript.ReadLine());
            yPos = TextParser.getFloatFromString(trapsHUDScript.ReadLine());
            TrapRootPosition = new Vector2(xPos, yPos);
            string tempName = TextParser.getStringFromString(trapsHUDScript.ReadLine());
            selectionUITexture = Asset_Handler.getTextureFromFilePath(@".\Content\HUD\" + tempName + ".png");

            // the trap animations
            trapAnimation = TextParser.getAnimation2DFromString(trapsHUDScript.ReadLine());
            if (trapAnimation != ANIMATION2D.NONE) {
                TrapAnimDistance = TextParser.getFloatFromString(trapsHUDScript.ReadLine());
                TrapAnimSpeed = TextParser.getFloatFromString(trapsHUDScript.ReadLine());
            }
            trapsHUDScript.Close();
        }
        #endregion

        #region enemy related variables

        // Stuff Needed for enemy HUD related stuff 
        public void MakeEnemyHUD() {
            // EnemyHUD.txt order: health-bar flag [background name, foreground name, each with
            // ".dds" from the Health Bars folder]; names flag [x, y, line height, r, g, b, a];
            // distance flag [x, y, line height, r, g, b, a].
            StreamReader enemyHUDScript = new StreamReader(@".\Content\HUD\Scripts\EnemyHUD.txt");
            float xPos, yPos;
            byte r, g, b, a;

            if (TextParser.getBoolFromString(enemyHUDScript.ReadLine())) {
                string tempName;
                tempName = TextParser.getStringFromString(enemyHUDScript.ReadLine());
                eneHealthBarBG = Asset_Handler.getTextureFromFilePath(@".\Content\HUD\Health Bars\" + tempName + ".dds");
                tempName = TextParser.getStringFromString(enemyHUDScript.ReadLine());
                eneHealthBar = Asset_Handler.getTextureFromFilePath(@".\Content\HUD\Health Bars\" + tempName + ".dds");
            }
            else {
                eneHealthBarBG = null;
                eneHealthBar = null;
            }

            drawNames = TextParser.getBoolFromString(enemyHUDScript.ReadLine());
            if (drawNames) {
                xPos = TextParser.getFloatFromString(enemyHUDScript.ReadLine());
                yPos = TextParser.getFloatFromString(enemyHUDScript.ReadLine());
                NamePosition = new Vector2(xPos, yPos);
                NameLineHeight = TextParser.getIntFromString(enemyHUDScript.ReadLine());
                r = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                g = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                b = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                a = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                nameColor = new Color(r, g, b, a);
            }

            // Held only in a local. The flag decides whether the seven distance lines are read,
            // and drawDistanceFromFinish does not consult it.
            bool drawDistance = TextParser.getBoolFromString(enemyHUDScript.ReadLine());
            if (drawDistance) {
                xPos = TextParser.getFloatFromString(enemyHUDScript.ReadLine());
                yPos = TextParser.getFloatFromString(enemyHUDScript.ReadLine());
                distancePosition = new Vector2(xPos, yPos);
                distanceLineHeight = TextParser.getIntFromString(enemyHUDScript.ReadLine());
                r = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                g = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                b = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                a = TextParser.getByteFromString(enemyHUDScript.ReadLine());
                distanceColor = new Color(r, g, b, a);
            }
            enemyHUDScript.Close();
        }
        #endregion

        #region Drawing Enemy/Dead Enemy Stuff
        /// <summary>
        /// TextureName is joined to the HUD folder as given, so it must include its extension.
        /// </summary>
        public void makeDeadEnemyBGTexture(string TextureName) {
            deadEnemyTexture = Asset_Handler.getTextureFromFilePath(@".\Content\HUD\" + TextureName);
        }
        #endregion

        #region Update
        /// <summary>
        /// Has no body, so icon draw positions stay where MakePlayerHUD put them.
        /// </summary>
        public void UpdatePlayerHUD() {
        }

        /// <summary>
        /// The level bounds return the values read by MakeMiniMap, or zero if it never loaded a
        /// script.
        /// </summary>
        public float getLevelMaxX() { return levelModelsMaxX; }

        public float getLevelMinX() { return levelModelsMinX; }

        public float getLevelMaxZ() { return levelModelsMaxZ; }

        public float getLevelMinZ() { return levelModelsMinZ; }

        /// <summary>
        /// The rectangle is returned by value, so changing the copy does not move the minimap.
        /// </summary>
        public Rectangle getMinimapDestinationRectangle() {
            return miniMapDestRectangle;
        }
        #endregion

        #region Public Drawing Interface
        /// <summary>
        /// SaveStateMode.SaveState restores the device's render state at End, so 2D drawing does
        /// not disturb later 3D rendering.
        /// </summary>
        public void DrawOverLay() {
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            SB.Draw(overlayTexture, overlayDestination, Color.White);
            SB.End();
        }

        public void DrawPlayerHUD() {
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            if (pIcon != null) SB.Draw(pIcon, pDrawIconPosition, Color.White);
            if (pMakeHealthBar) {
                SB.Draw(pHealthBarBG, pHealthBarPos, Color.White);
                // Health is treated as a 0–100 scale. Example: a 200 px bar at health 75 gives 200
                // × 0.75 = 150 px. The source rectangle has the same width, so the texture is cut
                // off, not squashed.
                int healthWidth = (int)((float)pHealthBar.Width * (Player.getHealth() / 100.0f));
                Rectangle destHealth = new Rectangle((int)pHealthBarPos.X, (int)pHealthBarPos.Y, healthWidth, pHealthBar.Height);
                Rectangle sourceHealth = new Rectangle(0, 0, healthWidth, pHealthBar.Height);
                SB.Draw(pHealthBar, destHealth, sourceHealth, Color.White);

            }
            if (pMakeHealthString) {
                // Printed with default formatting, with no label.
                SB.DrawString(SF, Player.getHealth().ToString(), pHealthStringPosition, Color.White);
            }
            if (pScoreIcon != null) SB.Draw(pScoreIcon, pDrawScoreIconPosition, Color.White);
            if (pMakeScoreBar) {
                SB.Draw(pScoreBarBG, pScoreBarPos, Color.White);
                // Same cropping as the health bar, with score on a 0–100 scale. Example: a 250 px
                // bar at score 40 gives 100 px.
                int scoreWidht = (int)((float)pScoreBar.Width * (Player.getScore() / 100.0f));
                Rectangle destScore = new Rectangle((int)pScoreBarPos.X, (int)pScoreBarPos.Y, scoreWidht, pScoreBar.Height);
                Rectangle sourceScore = new Rectangle(0, 0, scoreWidht, pScoreBar.Height);
                SB.Draw(pScoreBar, destScore, sourceScore, Color.White);
            }
            if (pScoremakeString) {
                SB.DrawString(SF, Player.getScore().ToString(), pScoreStringPosition, Color.White);
            }
            SB.End();
        }

        public void drawMiniMap() {
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            if (miniMap != null) {
                Rectangle sourceRectange;
                sourceRectange = new Rectangle();
                // World Z maps to map width. Example: Z range 0..1000, player Z 250, map width 800
                // gives 0.25 × 800 = 200 px.
                float percent = (Player.translate.Z - levelModelsMinZ) / (levelModelsMaxZ - levelModelsMinZ);
                float playerAmount = miniMap.Width * percent; ;
                // X maps to map height in reverse: maxX gives 0 and minX gives 1. Example: X range
                // -100..100 and player X 50 gives (50 − 100) / (−200) = 0.25, so 100 px on a 400
                // px map.
                percent = (Player.translate.X - levelModelsMaxX) / (levelModelsMinX - levelModelsMaxX);
                float playerAmountY = miniMap.Height * percent;

                if (minimapType == MiniMapType.SCROLLING) {
                    // The source window is centred horizontally on the player. Example:
                    // playerAmount 200 with a destination width of 160 gives source X 120. The
                    // window always starts at row 0 and has the destination's size, so no scaling
                    // happens.
                    sourceRectange = new Rectangle((int)(playerAmount - (float)miniMapDestRectangle.Width * 0.5f), 0,
                        miniMapDestRectangle.Width, miniMapDestRectangle.Height);
                    SB.Draw(miniMap, miniMapDestRectangle, sourceRectange, Color.White);
                    // In scrolling mode the player marker is fixed; its top-left corner sits at
                    // the centre of the minimap rectangle.
                    SB.Draw(minimapPlayer, new Vector2(miniMapDestRectangle.X + (float)miniMapDestRectangle.Width * 0.5f,
                        miniMapDestRectangle.Y + (float)miniMapDestRectangle.Height * 0.5f), Color.White);
                }
                else {
                    // The whole texture is stretched into the destination. The marker offsets are
                    // the texture-pixel amounts with the vertical one doubled, e.g. playerAmountY
                    // 100 puts the marker 200 px below the top.
                    sourceRectange = new Rectangle(0, 0, miniMap.Width, miniMap.Height);
                    SB.Draw(miniMap, miniMapDestRectangle, sourceRectange, Color.White);
                    SB.Draw(minimapPlayer, new Vector2(playerAmount + miniMapDestRectangle.X,
                        miniMapDestRectangle.Y + playerAmountY * 2), Color.White);
                    // Label drawn at the marker's position, rotated 90 degrees and scaled to 0.4.
                    SB.DrawString(SF, "YOU", new Vector2(playerAmount + miniMapDestRectangle.X,
                        miniMapDestRectangle.Y + playerAmountY * 2), Color.White, MathHelper.ToRadians(90), Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
                }


                // Opponent markers go through the same Z-to-width and X-to-height mapping as the
                // player marker, so the two must be changed together, and are shifted left by the
                // scrolled source window. With drawNames on, the name list is indexed alongside the
                // position list and must be at least as long.
                IList<Vector3> enemyPositions = EnemyManager.getPositionArray();
                // Stays empty when names are off, so enemyNames is indexed only inside the
                // drawNames branch.
                IList<string> enemyNames = new List<string>();
                if (drawNames) { enemyNames = EnemyManager.getNames(); }
                for (int i = 0; i < enemyPositions.Count; i++) {
                    percent = (enemyPositions[i].Z - levelModelsMinZ) / (levelModelsMaxZ - levelModelsMinZ);
                    playerAmount = miniMap.Width * percent; ;
                    percent = (enemyPositions[i].X - levelModelsMaxX) / (levelModelsMinX - levelModelsMaxX);
                    playerAmountY = miniMap.Height * percent;
                    // Subtracting sourceRectange.X follows the scroll. Example: source X 120 and
                    // enemy offset 300 put the marker 180 px from the left edge. In position
                    // mapping the source X is 0, so there is no shift.
                    SB.Draw(minimapEnemy, new Vector2(playerAmount + miniMapDestRectangle.X - sourceRectange.X,
                        miniMapDestRectangle.Y + playerAmountY * 2), Color.White);
                    if (drawNames) {
                        SB.DrawString(SF, enemyNames[i], new Vector2(playerAmount + miniMapDestRectangle.X - sourceRectange.X,
                                  miniMapDestRectangle.Y + playerAmountY * 2), Color.White, MathHelper.ToRadians(90),
                                  Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
                    }
                }

            }

            SB.End();
        }


        /// <summary>
        /// Walks all NumTraps slots and skips any with zero ammo, so the shown traps pack left to
        /// right by each icon's width. The inventory array must have at least NumTraps entries. The
        /// highlight is drawn before the icon so it sits underneath.
        /// </summary>
        public void drawTrapHUD() {
            // display available traps
            Vector2 trapPosition = TrapRootPosition;
            int[] trapInventoryAmmo = Player.getTrapInventoryAmmo();
            int currentTrap = Player.getCurrentTrap();
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            for (int i = 0; i < Asset_Handler.NumTraps; i++) {
                if (trapInventoryAmmo[i] != 0) {
                    if (i == currentTrap) SB.Draw(selectionUITexture, trapPosition, Color.White);
                    SB.Draw(Asset_Handler.traps[i].UITexture, trapPosition, Color.White);
                    // Ammo count at half scale, inset 4 px from the icon's top-left corner.
                    SB.DrawString(SF, trapInventoryAmmo[i].ToString(), new Vector2(trapPosition.X + 4.0f, trapPosition.Y + 4.0f), Color.Salmon, 0.0f,
                        Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
                    trapPosition.X += Asset_Handler.traps[i].UITexture.Width;
                }
            }
            SB.End();
        }

        /// <summary>
        /// The ammo array holds regular props first, then skin props starting at index NumProps.
        /// One cursor carries across both loops, so the skin props continue the same strip.
        /// </summary>
        public void drawWeapons() {
            Vector2 weaponPosition = WeaponRootPosition;
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            int[] weaponInventoryAmmo = Player.getWeaponInventoryAmmo();
            int currentWeapon = Player.getCurrentWeapon();
            for (int i = 0; i < Asset_Handler.NumProps; i++) {
                if (weaponInventoryAmmo[i] != 0) {
                    if (i == currentWeapon) SB.Draw(selectionUITexture, weaponPosition, Color.White);
                    SB.Draw(Asset_Handler.props[i].propUITexture, weaponPosition, Color.White);
                    SB.DrawString(SF, weaponInventoryAmmo[i].ToString(), new Vector2(weaponPosition.X + 4.0f, weaponPosition.Y + 4.0f), Color.Salmon, 0.0f,
                        Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
                    weaponPosition.X += Asset_Handler.props[i].propUITexture.Width;
                }
            }

            //scorer props
            for (int i = 0; i < Asset_Handler.numSkinProps; i++) {
                if (weaponInventoryAmmo[i + Asset_Handler.NumProps] != 0) {
                    // currentWeapon indexes the combined list. Example: with NumProps 3,
                    // currentWeapon 4 highlights skin prop 1. In the first loop it matches only
                    // when it is below NumProps.
                    if (i == currentWeapon - Asset_Handler.NumProps) SB.Draw(selectionUITexture, weaponPosition, Color.White);
                    SB.Draw(Asset_Handler.skinProps[i].propUITexture, weaponPosition, Color.White);
                    SB.DrawString(SF, weaponInventoryAmmo[i + Asset_Handler.NumProps].ToString(), new Vector2(weaponPosition.X + 4.0f, weaponPosition.Y + 4.0f), Color.Salmon, 0.0f,
                        Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
                    weaponPosition.X += Asset_Handler.skinProps[i].propUITexture.Width;
                }


            }
            SB.End();

        }


        /// <summary>
        /// The three visible-enemy lists are read as parallel lists at the same index. Each bar's
        /// top-left corner is the screen projection of a point 3 units above the enemy, using the
        /// identity world matrix, and the bar keeps its pixel size at any distance.
        /// </summary>
        public void drawHealthBar(Matrix view, Matrix projection) {
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            IList<Vector3> enemyPos = EnemyManager.getVisiblePositionArray();
            IList<float> enemyHealth = EnemyManager.getVisibleHealthArray();
            IList<float> enemyCurrHealth = EnemyManager.getVisibleCurrentHealthArray();

            for (int i = 0; i < enemyPos.Count; i++) {
                Vector3 drawPos = enemyPos[i];
                drawPos.Y += 3.0f;
                Vector3 projectedPos = DEVICE.Viewport.Project(drawPos, projection, view, Matrix.Identity);

                Rectangle destRectangle = new Rectangle((int)(projectedPos.X), (int)(projectedPos.Y), eneHealthBarBG.Width, eneHealthBarBG.Height);
                SB.Draw(eneHealthBarBG, destRectangle, Color.White);
                // The fill width is max width × current / maximum health. Example: 64 px at 30 of
                // 120 gives 16 px. No source rectangle is given, so the whole texture is squeezed
                // into that width instead of being cropped.
                destRectangle = new Rectangle((int)(projectedPos.X), (int)(projectedPos.Y), (int)((float)eneHealthBar.Width * (enemyCurrHealth[i] / enemyHealth[i])), eneHealthBar.Height);

                SB.Draw(eneHealthBar, destRectangle, Color.White);
            }
            SB.End();
        }

        /// <summary>
        /// Draws every name in a column from NamePosition, each NameLineHeight lower, rotated 90
        /// degrees at scale 0.25. Example: line height 20 puts the third name 40 px below the
        /// first.
        /// </summary>
        public void drawEnemyNames() {
            IList<string> names = EnemyManager.getNames();
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            for (int i = 0; i < names.Count; i++) {
                SB.DrawString(SF, names[i], new Vector2(NamePosition.X, NamePosition.Y + NameLineHeight * i), nameColor, MathHelper.ToRadians(90), Vector2.Zero, 0.25f, SpriteEffects.None, 0.0f);
            }
            SB.End();
        }

        /// <summary>
        /// Straight-line distance from the Min corner of the level-end box to each enemy, printed
        /// with default float formatting, one line per enemy in position-list order.
        /// </summary>
        public void drawDistanceFromFinish() {
            IList<Vector3> enemyPos = EnemyManager.getPositionArray();
            SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            for (int i = 0; i < enemyPos.Count; i++) {
                float distance = Vector3.Distance(SceneBoundingBoxes.LevelEndBox.Min, enemyPos[i]);
                SB.DrawString(SF, distance.ToString(), new Vector2(distancePosition.X, distancePosition.Y + distanceLineHeight * i), distanceColor);
            }
            SB.End();
        }

        /// <summary>
        /// A null name draws nothing and leaves the fade state unchanged. Names are compared by
        /// value, so a repeated name keeps fading, and after 255 calls the notice stops drawing.
        /// </summary>
        public void DrawEnemyKilled() {
            string name = EnemyManager.getDeadEnemyName();
            if (name != null) {
                if (deadEnemyName != name) {
                    deadEnemyDrawAlpha = 255;
                    deadEnemyName = name;
                }
                else {
                    deadEnemyDrawAlpha -= 1;
                }

                if (deadEnemyDrawAlpha > 0) {
                    SB.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                    // Fixed screen coordinates. The alpha is in 1..255 here, so the byte cast
                    // cannot wrap.
                    SB.Draw(deadEnemyTexture, new Vector2(350.0f, 60.0f), new Color((byte)255, (byte)255, (byte)255, (byte)deadEnemyDrawAlpha));
                    SB.DrawString(SF, "You WRECKED :" + deadEnemyName,
                                  new Vector2(400.0f, 360.0f), new Color((byte)242, (byte)101, (byte)34, (byte)deadEnemyDrawAlpha),
                                                    0.0f, new Vector2(0.0f, 0.0f), 0.75f, SpriteEffects.None, 0.0f);
                    SB.End();
                }
            }
        }
        #endregion
    }
}
