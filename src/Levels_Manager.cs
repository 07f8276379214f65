using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace PhantasmLib
{
    public class Levels_Manager
    {

        public struct Levels
        {
            public int numLevels;
            public LevelType[] levelType;
            public bool[] WeaponEnabled;
            public string[] scriptRoot;//root path to where script is stored
            public string[] modelRoot;//root path to where models level models are stored
            public string[] textureRoot;//root path to where textue is stored
            public string[] skyboxTexture;//root path to where the skybox texture are stored
            public string[] MinimapScriptName;//path to minimap script file
            public string[] backgroundMusicPath;//path to music to be played for given level
            public Vector3[] playerSpawn; //where player is spawned on this level.
            public String[] camType;
         
            public float[] camZoom;
           
            //this will hold the camera positions for the sidescroll and sidescroll fixed 
            public Vector3[] camPosOffset;
            public Vector3[] camTarOffset;

            
        }


        private Levels levels;
        public int currentLevel;          //what is the current level index
        
        private level_model[] levelObjects;        //holds all the models in this level
        public int NumModels;   
        public int NumModelsVisible;
        public int NumModelsNotVisible;

        public int SelectedWorldID = -1;

     
        //bounding box Collision data for the camera
        private int numCamBoundingBoxes;
        private int[] CamBoundingBoxID;
        private BoundingBox[] camBoundingBoxes;
        private string CamCollisionDEBUG;


        public Levels_Manager()
        {
            string Path = ".\\Content\\Levels";
            //read from the levelscript.txt file to get the levelpaths and other data
            StreamReader reader = new StreamReader(Path +"\\Levelscript.txt");
            // The first line is the level count; every per-level array is sized from it, so a
            // count larger than the number of blocks in the file makes ReadLine run out and a
            // Parse throw.
            int numLevels = int.Parse(reader.ReadLine());
            levels.numLevels = numLevels;
            levels.modelRoot = new String[numLevels];
            levels.textureRoot = new String[numLevels];
            levels.skyboxTexture = new string[numLevels];
            levels.MinimapScriptName = new String[numLevels];
            levels.scriptRoot = new String[numLevels];
            levels.levelType = new LevelType[numLevels];
            levels.WeaponEnabled = new bool[numLevels];
            levels.backgroundMusicPath = new String[numLevels];

            levels.camTarOffset = new Vector3[numLevels];
            levels.camPosOffset = new Vector3[numLevels];
            levels.camType = new String[numLevels];
            levels.playerSpawn = new Vector3[numLevels];
            levels.camZoom = new float[numLevels];

            
            
            // Per level the fixed part is 11 lines (type, weapon flag, six paths, three spawn
            // floats) followed by the camera lines, for example 11 + 4 = 15 lines for an orbit
            // level.
            for (int i = 0; i < numLevels; i++)
            {
                //read the paths
                levels.levelType[i] = TextParser.getLevelTypeFromString(reader.ReadLine());
                levels.WeaponEnabled[i] = TextParser.getBoolFromString(reader.ReadLine());

                levels.scriptRoot[i] = reader.ReadLine();
                levels.modelRoot[i] = reader.ReadLine();
                levels.textureRoot[i] = reader.ReadLine();
                levels.skyboxTexture[i] = reader.ReadLine();
                levels.MinimapScriptName[i] = reader.ReadLine();
                levels.backgroundMusicPath[i] = reader.ReadLine();
                //read the spawn position
                levels.playerSpawn[i].X = float.Parse(reader.ReadLine());
                levels.playerSpawn[i].Y = float.Parse(reader.ReadLine());
                levels.playerSpawn[i].Z = float.Parse(reader.ReadLine());

                //read the camera type and also if a custom camera offset is required
                levels.camType[i] = reader.ReadLine();
                // Each camera type consumes a different number of lines from Levelscript.txt:
                // orbit takes 4 (target offset and zoom), shoulder 3, sidescroll types 6, and any
                // other type none. A level block in the file must match its type exactly or every
                // later level reads shifted lines.
                if (levels.camType[i] == "CAMERA_ORBIT")
                {
                    levels.camTarOffset[i].X = float.Parse(reader.ReadLine());
                    levels.camTarOffset[i].Y = float.Parse(reader.ReadLine());
                    levels.camTarOffset[i].Z = float.Parse(reader.ReadLine());
                    levels.camZoom[i] = float.Parse(reader.ReadLine());

                }
                else if (levels.camType[i] == "CAMERA_SHOULDER")
                {
                    levels.camTarOffset[i].X = float.Parse(reader.ReadLine());
                    levels.camTarOffset[i].Y = float.Parse(reader.ReadLine());
                    levels.camTarOffset[i].Z = float.Parse(reader.ReadLine());
                }
                else if (levels.camType[i] == "CAMERA_SIDESCROLL" || levels.camType[i] == "CAMERA_SIDESCROLLFIXED")
                {
                    //read the camera position and target offsets
                    levels.camPosOffset[i].X = float.Parse(reader.ReadLine());
                    levels.camPosOffset[i].Y = float.Parse(reader.ReadLine());
                    levels.camPosOffset[i].Z = float.Parse(reader.ReadLine());

                    levels.camTarOffset[i].X = float.Parse(reader.ReadLine());
                    levels.camTarOffset[i].Y = float.Parse(reader.ReadLine());
                    levels.camTarOffset[i].Z = float.Parse(reader.ReadLine());

                }
            }
            reader.Close();
        }
        public void loadModels(GraphicsDevice dev, ContentManager cont, Matrix proj)
        {
            string baseFolder = ".\\Content\\Levels";
               
            // scriptRoot, modelRoot and textureRoot are appended straight onto the base folder
            // with no separator added, so the stored values need their own leading separator.
            string Path = levels.scriptRoot[currentLevel];
            string modelFolder = levels.modelRoot[currentLevel];
            string TextureFolder = levels.textureRoot[currentLevel];

            modelFolder = baseFolder + modelFolder;
            TextureFolder = baseFolder+TextureFolder;

            Asset_Handler.LoadAllAsset(modelFolder, TextureFolder); //load all the static content (same for all engines)

            Path = baseFolder + Path;
            
            
            //the first thing in the Levels Models.txt is a number that specified the number of models used
            StreamReader reader = new StreamReader(Path + "\\Level Models.txt");
            // Level Models.txt starts with the model count, then the sky height, then 10 lines per
            // model: world ID, model ID, three position floats, three rotation floats and the light
            // ID.
            NumModels = int.Parse(reader.ReadLine());
            NumModelsVisible = 0;
            NumModelsNotVisible = 0;
            levelObjects = new level_model[NumModels];

            //skip the sky height
            float.Parse(reader.ReadLine());

            //this will read the levels script file and load all the levels that are specified in there.
            for (int i = 0; i < NumModels; i++)
            {
                int WorldID = int.Parse(reader.ReadLine());
                int ModelID = int.Parse(reader.ReadLine());

                //position
                float X = float.Parse(reader.ReadLine());
                float Y = float.Parse(reader.ReadLine());
                float Z = float.Parse(reader.ReadLine());
                Vector3 position = new Vector3(X, Y, Z);

                //rotation
                float X1 = float.Parse(reader.ReadLine());
                float Y1 = float.Parse(reader.ReadLine());
                float Z1 = float.Parse(reader.ReadLine());
                Vector3 rotation = new Vector3(X1, Y1, Z1);

                //the light ID
                int lightID = int.Parse(reader.ReadLine());
                //make all negative values into -1's
                if (lightID < 0)
                {
                    lightID = -1;
                }


                levelObjects[i] = new level_model(dev, cont, proj, ModelID, WorldID, position, rotation,lightID);
                
                
            }



            reader.Close();
            reader.Dispose();

            //play the background music
            Sound_Handler.stopALLBackgroundSounds();//shuts off all the existing background music that is playing
            Sound_Handler.Play(levels.backgroundMusicPath[currentLevel], SoundEmitterType.BackGround, 1);

            // Loading replaces levelObjects, so a selection index from the previous level would
            // point into the wrong array.
            SelectedWorldID = -1;//it should stop rendering highlights at this point.


        }
        public void loadCamBoundingBoxes()
        {

            // Camera boxes exist only for scripted cameras; for other types the previous count and
            // arrays are left as they were, so camBoundingBoxCollision and drawCamBoundingBoxes
            // keep using the last loaded set.
            if (levels.camType[currentLevel] == "CAMERA_SCRIPTED")
            {
                String baseFolder = ".\\Content\\Levels";
                
                StreamReader reader = System.IO.File.OpenText(baseFolder+levels.scriptRoot[currentLevel] + "\\Cameraboxes.txt");

                // Cameraboxes.txt holds a count and then 7 lines per box: the camera ID and two
                // corner points, taken as BoundingBox min and max, so the first point must hold
                // the smaller coordinates.
                numCamBoundingBoxes = int.Parse(reader.ReadLine());

                camBoundingBoxes = new BoundingBox[numCamBoundingBoxes];
                CamBoundingBoxID = new int[numCamBoundingBoxes];

                for (int i = 0; i < numCamBoundingBoxes; i++)
                {
                    CamBoundingBoxID[i] = int.Parse(reader.ReadLine());

                    float x = float.Parse(reader.ReadLine());
                    float y = float.Parse(reader.ReadLine());
                    float z = float.Parse(reader.ReadLine());
                    
                    Vector3 vec1 = new Vector3(x, y, z);

                    x = float.Parse(reader.ReadLine());
                    y = float.Parse(reader.ReadLine());
                    z = float.Parse(reader.ReadLine());
                    
                    Vector3 vec2 = new Vector3(x, y, z);


                    camBoundingBoxes[i] = new BoundingBox(vec1, vec2);

                }
                reader.Close();
            }
        }
        public void update(GraphicsDevice dev, ContentManager content, Ray mouseRay, GameTime gameTime)
        {
            //updates stuff like particles
            
            NumModelsVisible = 0;
            NumModelsNotVisible = 0;
            for (int i = 0; i < NumModels; i++)
            {
                // After a removal, i still advances, so the object that slid into slot i is not
                // updated this frame; it gets its update on the next pass.
                if (levelObjects[i].update(gameTime))
                {
                    removeObjectFromWorld(i);
                }
            }
        }
        /// <summary>
        /// the returned value is how many models where removed from the scene.
        /// </summary>
        public int update(GameTime gameTime)
        {
            //updates stuff like particles
            //Sound only version update.
            NumModelsVisible = 0;
            NumModelsNotVisible = 0;
            int NumModelsRemoved = 0;
            for (int i = 0; i < NumModels; i++)
            {
                // Same shifting as the other update: a removed object makes the following object
                // skip one update, and the returned count is how many came out this frame.
                if (levelObjects[i].update(gameTime))
                {
                    removeObjectFromWorld(i);
                    NumModelsRemoved++;
                }
            }
            return NumModelsRemoved;
        }

       
        public Boolean CollisionPlayerLevelObjects()
        {
            //simple function that will just check if the player collided with any object in the scene.
            //used for movement prediction
            for (int i = 0; i < NumModels; i++)
            {
                // Returns on the first hit, so it says whether any object collides, not which one.
                if (levelObjects[i].CollisionDetectionPlayer())
                {
                    return true;
                }

            }

            return false;
        }
        /// <summary>
        /// Removing one object rebuilds the array at size NumModels - 1 and copies every survivor
        /// twice through copyObject, so indices after WorldId shift down by one. Callers in a loop
        /// over NumModels see the shorter count on the next check, but the index they hold now
        /// names the next object.
        /// </summary>
        private void removeObjectFromWorld(int WorldId)
        {
            //use by update funcs after they've finished
            level_model[] temp = new level_model[NumModels - 1];
            //move all the objs not to be deleted into a temp array
            int j = 0;
            for (int i = 0; i < NumModels; i++)
            {
                if (i != WorldId)
                {
                    temp[j] = new level_model();
                    temp[j].copyObject(levelObjects[i]);
                    j++;
                }
            }
            //drop the number of models in the scene by one.
            NumModels -= 1;
            //this will move everything back into the og array
            levelObjects = new level_model[NumModels];
            for (int i = 0; i < NumModels; i++)
            {
                levelObjects[i] = new level_model();
                levelObjects[i].copyObject(temp[i]);
            }
            //the selection follows its object down one slot, or goes with it
            if (SelectedWorldID == WorldId)
                SelectedWorldID = -1;
            else if (SelectedWorldID > WorldId)
                SelectedWorldID--;

        }
        public string getScriptRootPath()
        {
            return levels.scriptRoot[currentLevel];
        }
        public string getModelRootPath()
        {
            return levels.modelRoot[currentLevel];
        }
        public string getTextureRootPath()
        {
            return levels.textureRoot[currentLevel];
        }
        public string getMinimapScriptName()
        {
            return levels.MinimapScriptName[currentLevel];
        }
        public string getCameraType()
        {
            return levels.camType[currentLevel];
        }
        public LevelType getLevelType()
        {
            return levels.levelType[currentLevel];
        }
        public bool getLevelWeaponEnabled()
        {
            return levels.WeaponEnabled[currentLevel];
        }
        public string getSoundCueName()
        {
            // -1 is treated as no current level here; the other getters index with currentLevel
            // directly and would throw on -1.
            if (currentLevel != -1)
            {
                return levels.backgroundMusicPath[currentLevel];
            }
            return null;
        }
        public Vector3 getPlayerSpawn()
        {
            return levels.playerSpawn[currentLevel];
        }
        public Vector3 getCamPositionOffset()
        {
            return levels.camPosOffset[currentLevel];
        }
        public float getCamZoom()
        {
            return levels.camZoom[currentLevel];
        }
        public Vector3 getCamTargetOffset()
        {
            return levels.camTarOffset[currentLevel];
        }
        public int getNumberofLevels()
        {
            return this.levels.numLevels;
        }
        public int getSelectedModelID()
        {
            //returns an int that can be mapped to an editable object.  -1  indicates the player is not selectable
            if (SelectedWorldID != -1)
            {
                // SelectedWorldID is used as an index into levelObjects, not compared with
                // WorldID, so it must stay below NumModels; removals in update adjust it.
                return levelObjects[SelectedWorldID].ModelID;
            }
            return -1;
        }
        public Boolean getSLAMFlag()
        {
            if (SelectedWorldID != -1)
            {
                return levelObjects[SelectedWorldID].SLAMFlag;

            }
            return false;
        }
        public int getSelectedWorldID()
        {
            if (SelectedWorldID != -1)
            {
                return levelObjects[SelectedWorldID].WorldID;

            }
            return -1;
        }
        public int getSelectedLightID()
        {
            if (SelectedWorldID != -1)
            {
                return levelObjects[SelectedWorldID].lightID;

            }
            return -1;
        }
        public string getCamCollisionDebug()
        {
            return CamCollisionDEBUG;
        }
        public string getSkyBoxTextureName()
        {
            return levels.skyboxTexture[currentLevel];
        }


        public void draw(GameTime gameTime,string techFlag,Vector3 camPosition,GraphicsDevice dev,Boolean drawWireFrame)
        {


            Boolean ModelVisible = false;
            //draws all levels in the object into the current scene

            for (int i = 0; i < NumModels; i++)
            {

                ModelVisible = levelObjects[i].DrawModel(gameTime, techFlag,camPosition,dev);
                if (ModelVisible)
                {
                    NumModelsVisible += 1;
                }
                else
                {
                    NumModelsNotVisible += 1;
                }

                
            }

            if (SelectedWorldID != -1)
            {
                if (drawWireFrame == true && techFlag == "Toon")
                {
                    dev.RenderState.FillMode = FillMode.WireFrame;
                    // Only the selected object is drawn a second time with the "Selected"
                    // technique in wireframe, and fill mode goes back to solid straight after, so
                    // later draws are not left in wireframe.
                    ModelVisible = levelObjects[SelectedWorldID].DrawModel(gameTime, "Selected", camPosition, dev);
                    dev.RenderState.FillMode = FillMode.Solid;
                }
            }
        }

       

        
        //Collision check functions
        public int camBoundingBoxCollision()
        {
            // Boxes are tested in file order and the first one overlapping the player's global box
            // wins, so with overlapping boxes the earlier entry in Cameraboxes.txt takes priority.
            for (int i = 0; i < numCamBoundingBoxes; i++)
            {
                //this will hold which of the camera bounding boxes the player is currently in
                BoundingBox playerBox = Player.getGlobalBoundingBox();
                BoundingBox playerBox2 = Player.getBoundingBox().globalBB;

                BoundingSphere playerSphere = new BoundingSphere(Player.translate, 5);


                if (camBoundingBoxes[i].Intersects(playerBox))
                {
                    CamCollisionDEBUG = "Collision Camera ID : " + CamBoundingBoxID[i];
                    return CamBoundingBoxID[i];

                }

                
            }
            // The debug text is overwritten on every call, so it always reflects the latest check.
            CamCollisionDEBUG = "Collision Camera ID : " + "NONE";
            return -1;
        }
        public void drawParticles(Vector3 camPos, GameTime gameTime)
        {
            for (int i = 0; i < NumModels; i++)
            {
                levelObjects[i].drawParticles(camPos, gameTime);
            }

        }
        public void drawProjectiles(Matrix view, Matrix projection, GraphicsDevice dev, Vector3 camPos, GameTime gameTime)
        {
            for (int i = 0; i < NumModels; i++)
            {
                levelObjects[i].drawProjectiles(view, projection, dev, camPos, (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }
        public void drawBoundingBoxes(GraphicsDevice dev)
        {
            for (int i = 0; i < NumModels; i++)
            {
                levelObjects[i].drawBoundingBOx(dev);
            }
        }
        public void drawCamBoundingBoxes(GraphicsDevice dev, Matrix projection, Matrix view)
        {
            for (int i = 0; i < numCamBoundingBoxes; i++)
            {
                // GetCorners gives 8 corners, 0-3 on one face and 4-7 on the opposite face in the
                // same order, which DrawCube relies on to join face edges and the four side edges.
                Vector3[] corners = camBoundingBoxes[i].GetCorners();
                DrawCube(dev, view, projection, corners);
            }

            BoundingBox playerBox = Player.getGlobalBoundingBox();

            Vector3[] corners1 = playerBox.GetCorners();
            DrawCube(dev, view, projection, corners1);

        }
        void DrawCube(GraphicsDevice dev, Matrix view, Matrix projection, Vector3[] corners)
        {

            //front
            DrawLine(dev, corners[0], corners[1], Color.Red, view, projection);
            DrawLine(dev, corners[0], corners[3], Color.Red, view, projection);
            DrawLine(dev, corners[2], corners[1], Color.Red, view, projection);
            DrawLine(dev, corners[2], corners[3], Color.Red, view, projection);

            //back
            DrawLine(dev, corners[4], corners[5], Color.Blue, view, projection);
            DrawLine(dev, corners[4], corners[7], Color.Blue, view, projection);
            DrawLine(dev, corners[6], corners[5], Color.Blue, view, projection);
            DrawLine(dev, corners[6], corners[7], Color.Blue, view, projection);

            //sides
            DrawLine(dev, corners[4], corners[0], Color.Green, view, projection);
            DrawLine(dev, corners[5], corners[1], Color.Green, view, projection);
            DrawLine(dev, corners[3], corners[7], Color.Green, view, projection);
            DrawLine(dev, corners[2], corners[6], Color.Green, view, projection);
        }
        void DrawLine(GraphicsDevice dev, Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection)
        {
            // A new BasicEffect and VertexDeclaration are made and disposed for every line, so a
            // cube costs 12 of each; this path is meant for debug outlines only.
            BasicEffect basicEffect = new BasicEffect(dev, null);
            VertexPositionColor[] lineVertices = new VertexPositionColor[2]
                    {
                        new VertexPositionColor(point1, color),
                        new VertexPositionColor(point2, color)
                    };

            basicEffect.VertexColorEnabled = true;
            basicEffect.View = view;
            basicEffect.Projection = projection;

            basicEffect.Begin();
            EffectPass pass = basicEffect.CurrentTechnique.Passes[0];
            pass.Begin();


            dev.VertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);
            dev.DrawUserPrimitives<VertexPositionColor>(
                        PrimitiveType.LineList, lineVertices, 0, 1);
            dev.VertexDeclaration.Dispose();

            pass.End();
            basicEffect.End();
            basicEffect.Dispose();
        }

    }
}
