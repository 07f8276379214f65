using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using System.IO;

namespace PhantasmLib
{
    /// <summary>
    /// Static loader and lookup table for skinned characters; staticInit must run before any other
    /// member, since Characters starts out null.
    /// </summary>
    public static class Character_Handler
    {
        //Structure for holding all the level characters
        public static IList<sCharacter> Characters;
        static ContentManager CONTENT;
        static GraphicsDevice DEVICE;
        
        
        /// <summary>
        /// One loaded character, combining the model script with the optional per-bone and
        /// per-animation save file.
        /// </summary>
        public struct sCharacter
        {
            public int ID;
            public string scriptName;
            public Model SkinnedModel;
            public SkinningData skinningData;
            public int NumBones;
            public int boneID;
            public Texture2D TextureSet;
            public Texture2D SpecularTexture;
            
            public int numAnimations;
            public string[] AnimationName;

            /// <summary>
            /// One entry per animation clip, in the same order as AnimationName.
            /// </summary>
            public AnimationAttached[] attachedItems;
            
            public float Y_offset;
            /// <summary>
            /// Indexed by bone, sized to NumBones, and all zero when no save file exists.
            /// </summary>
            public Microsoft.Xna.Framework.Vector3[] boneAttachTranslation;
            public Microsoft.Xna.Framework.Vector3[] boneAttachRotation;
            public float health;
            public float AIIntervalUpper;
            public float AIIntervalLower;

            public string HealthhudFG;
            public string HealthhudBG;
        };
     
        /// <summary>
        /// Per-animation attachments, with frame values read as floats from the save file.
        /// </summary>
        public struct AnimationAttached
        {
            //Things that are attached/triggered by a specific animation frame of the character
            public int numParticles;
            public string[] particleName;
            public int[] ParticleBoneIndex;
            public float[] ParticleStartEmissionFrame;
            public int numProjectiles;
            public string[] ProjectileName;
            public int[] ProjectileBoneIndex;
            public float[] ProjectileStartEmissionFrame;
            /// <summary>
            /// Cleared at load and left for runtime code to set once a projectile has been spawned.
            /// </summary>
            public bool[] projectileAddedFlag;
            public int numSounds;
            public string[] soundNames;
            public float[] soundStartFrame;
            public bool[] isPlaying;
            public float HitPoints;
            public float MovementSpeed;
            public float minRange;
            public float Range;
        };

        //Initializes everything
        public static void staticInit(GraphicsDevice dev, ContentManager content)
        {
            DEVICE = dev;
            CONTENT = content;
            Characters = new List<sCharacter>();
        }

        //Loads a character and adds it to the Characters list
        public static void LoadLevelCharacters(string ScriptPath)
        {
            // The same script loaded twice adds two entries with the same ID, and the lookups
            // below return only the first of them.
            Characters.Add(MakeCharacter(ScriptPath));
        }




        //This function combines the general character properties in the character script as well as the attached properties from the character behavior save file 
        //to generate a character structure.
        static sCharacter MakeCharacter(string ScriptPath)
        {
            // Lines are read in a fixed order: ID, model name, texture base, bone ID, Y offset,
            // health, two AI intervals, then two HUD names. Any missing or non-numeric line
            // throws.
            sCharacter returnCharacter = new sCharacter();
            returnCharacter.scriptName = ScriptPath;
            
            
            //First, character general properties are used to make the temporary sCharacter structure.

            //Path of character .txt file
            String pathscript = Asset_Handler.SkinnedModelsRootFolder + "Model Scripts\\" + ScriptPath + ".txt";
          
            //OPEN CHARACTER INFO FILE
            StreamReader reader = File.OpenText(pathscript);

            //Store our character ID from the first line of the file in ID temp variable.
            returnCharacter.ID = int.Parse(reader.ReadLine());

            //Store our character model name into string modelName variable.
            string modelName = reader.ReadLine();

            //Crazy string stuff below. Basically its applying a path that has been 
            //derived from the path of the character script
            string pathname;
            // Strips the file name and then the "Model Scripts" folder to get the skinned models
            // root, then appends the model name.
            int index = pathscript.LastIndexOf("\\");
            pathname = pathscript.Remove(index, ((pathscript.Length) - index));

            index = pathname.LastIndexOf("\\");
            pathname = pathname.Remove(index, ((pathname.Length) - index));
            pathname = pathname + "\\" + modelName;
            // Removes 7 characters after the first 2 to turn a file path into a ContentManager
            // asset path; this assumes the root folder string has a fixed prefix length.
            pathname = pathname.Remove(2, 7);
            



            //Deserialize the .XNB model
            returnCharacter.SkinnedModel = CONTENT.Load<Model>(pathname);

            //Bone count, animation count
            returnCharacter.skinningData = returnCharacter.SkinnedModel.Tag as SkinningData;
            // Taken from the Model and not from skinningData, so the bone arrays below match the
            // model's bone collection.
            returnCharacter.NumBones = returnCharacter.SkinnedModel.Bones.Count;


            //Store the path of the model's diffuse texture in string rt
            string rt = reader.ReadLine();

            //Apply the path we previously used and load the diffuse texture
            rt = Asset_Handler.SkinnedModelsRootFolder + "Textures\\" + rt + "_d.dds";
            // The texture line gives the base name only, so "_d.dds" is added here for the diffuse
            // map.
            returnCharacter.TextureSet = Asset_Handler.getTextureFromFilePath(rt);

            //Load specular texture
            rt = rt.Replace("_d.dds", "_s.xnb");
            // Without a specular file the field stays null, so shaders must handle a missing
            // specular map.
            if(File.Exists(rt) == true)
            {
                returnCharacter.SpecularTexture = Asset_Handler.getTextureFromFilePath(rt);
            }
            else
            {
                returnCharacter.SpecularTexture = null;
            }
            // Trims the 6-character "_s.xnb" suffix; rt is not used again afterwards.
            rt = rt.Remove(rt.Length - 6, 6);

           
            //Store the ID of the bone this character will be attached to. Minus-one if not attached.
            returnCharacter.boneID = int.Parse(reader.ReadLine());

            //Store the associated floating point height value of this character and its vertical offset from the ground
            returnCharacter.Y_offset = float.Parse(reader.ReadLine());//The height

            //Store the character's health
            returnCharacter.health = int.Parse(reader.ReadLine());//The maximum health

            //Store the number of aniamtions this character has
            returnCharacter.numAnimations = returnCharacter.skinningData.AnimationClips.Count;

            //Store the names of the animations in the function's local temp variable.
            returnCharacter.AnimationName = new string[returnCharacter.numAnimations];

            // The animation order follows the dictionary's enumeration order, and attachedItems[q]
            // in the save file must follow the same order.
            int index1 = 0;
            { //This magic loop gets the animation names  
                foreach (KeyValuePair<string, SkinnedModel.AnimationClip> kvp in returnCharacter.skinningData.AnimationClips)
                {
                    returnCharacter.AnimationName[index1] = (kvp.Key);
                    index1++;
                }
            }
            // The AI and HUD lines may carry a "label:" prefix, which TextParser strips; the
            // earlier lines must be bare values.
            returnCharacter.AIIntervalLower = TextParser.getFloatFromString(reader.ReadLine());
            returnCharacter.AIIntervalUpper = TextParser.getFloatFromString(reader.ReadLine());

            returnCharacter.HealthhudBG = TextParser.getStringFromString(reader.ReadLine());
            returnCharacter.HealthhudFG = TextParser.getStringFromString(reader.ReadLine());


            // Close and then Dispose on the same reader is a redundant call that does no harm.
            reader.Close();
            reader.Dispose();

            //Now, make a character behaviour structure (as an array for each animation) that stores all the attached parameters & functions that occur
            //within each of this character's animations
            //Load the animation "save file"
            String boneSavePath = Asset_Handler.SkinnedModelsRootFolder + "save files\\" + ScriptPath + ".txt";
            returnCharacter.boneAttachTranslation = new Microsoft.Xna.Framework.Vector3[returnCharacter.NumBones];
            returnCharacter.boneAttachRotation = new Microsoft.Xna.Framework.Vector3[returnCharacter.NumBones];
            returnCharacter.attachedItems = new AnimationAttached[returnCharacter.numAnimations];

            // Save file layout: six float lines per bone, then for each animation the particle,
            // projectile and sound blocks, each a count followed by that many entries, and then
            // four floats.
            if (File.Exists(boneSavePath) == true)
            {

                //Open the .txt character animation file which store all attached behaviours for the character and its animations
                StreamReader ReadSaveFile = new StreamReader(boneSavePath);


                
                //Read the character behaviour properties for each bone
                for (int kd = 0; kd < returnCharacter.NumBones; kd++)
                {
                    // The line count must match the model exactly; an extra or a missing bone
                    // shifts every value that follows.
                    returnCharacter.boneAttachTranslation[kd].X = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.boneAttachTranslation[kd].Y = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.boneAttachTranslation[kd].Z = float.Parse(ReadSaveFile.ReadLine());


                    returnCharacter.boneAttachRotation[kd].X = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.boneAttachRotation[kd].Y = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.boneAttachRotation[kd].Z = float.Parse(ReadSaveFile.ReadLine());
                }

                //Read the character behavious for each animation, i.e, number of stuff attached, which stuff etc.
                for (int q = 0; q < returnCharacter.numAnimations; q++)
                {
                    returnCharacter.attachedItems[q].numParticles = int.Parse(ReadSaveFile.ReadLine());
                    int num = returnCharacter.attachedItems[q].numParticles;
                    returnCharacter.attachedItems[q].particleName = new string[num];
                    returnCharacter.attachedItems[q].ParticleStartEmissionFrame = new float[num];
                    returnCharacter.attachedItems[q].ParticleBoneIndex = new int[num];

                    for (int i = 0; i < num; i++)
                    {
                        returnCharacter.attachedItems[q].particleName[i] = ReadSaveFile.ReadLine();
                        returnCharacter.attachedItems[q].ParticleBoneIndex[i] = int.Parse(ReadSaveFile.ReadLine());
                        returnCharacter.attachedItems[q].ParticleStartEmissionFrame[i] = float.Parse(ReadSaveFile.ReadLine());
                    }

                    returnCharacter.attachedItems[q].numProjectiles = int.Parse(ReadSaveFile.ReadLine());
                    num = returnCharacter.attachedItems[q].numProjectiles;
                    returnCharacter.attachedItems[q].ProjectileName = new string[num];
                    returnCharacter.attachedItems[q].ProjectileStartEmissionFrame = new float[num];
                    returnCharacter.attachedItems[q].ProjectileBoneIndex = new int[num];
                    returnCharacter.attachedItems[q].projectileAddedFlag = new bool[num];
                    for (int i = 0; i < num; i++)
                    {
                        returnCharacter.attachedItems[q].ProjectileName[i] = ReadSaveFile.ReadLine();
                        returnCharacter.attachedItems[q].ProjectileBoneIndex[i] = int.Parse(ReadSaveFile.ReadLine());
                        returnCharacter.attachedItems[q].ProjectileStartEmissionFrame[i] = float.Parse(ReadSaveFile.ReadLine());
                        returnCharacter.attachedItems[q].projectileAddedFlag[i] = false;
                    }

                    //now sound stuff
                    returnCharacter.attachedItems[q].numSounds = int.Parse(ReadSaveFile.ReadLine());
                    num = returnCharacter.attachedItems[q].numSounds;
                    returnCharacter.attachedItems[q].soundNames = new string[num];
                    returnCharacter.attachedItems[q].soundStartFrame = new float[num];
                    returnCharacter.attachedItems[q].isPlaying = new bool[num];

                    for (int i = 0; i < num; i++)
                    {
                        returnCharacter.attachedItems[q].soundNames[i] = ReadSaveFile.ReadLine();
                        returnCharacter.attachedItems[q].soundStartFrame[i] = float.Parse(ReadSaveFile.ReadLine());
                        returnCharacter.attachedItems[q].isPlaying[i] = false;
                    }

                    //now HitPoints
                    returnCharacter.attachedItems[q].HitPoints = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.attachedItems[q].minRange = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.attachedItems[q].Range = float.Parse(ReadSaveFile.ReadLine());
                    returnCharacter.attachedItems[q].MovementSpeed = float.Parse(ReadSaveFile.ReadLine());
                }

                ReadSaveFile.Close();
                ReadSaveFile.Dispose();
                
            }
            else
            {
   
                for (int kd = 0; kd < returnCharacter.NumBones; kd++)
                {
                    returnCharacter.boneAttachTranslation[kd].X = 0;
                    returnCharacter.boneAttachTranslation[kd].Y = 0;
                    returnCharacter.boneAttachTranslation[kd].Z = 0;


                    returnCharacter.boneAttachRotation[kd].X = 0;
                    returnCharacter.boneAttachRotation[kd].Y = 0;
                    returnCharacter.boneAttachRotation[kd].Z = 0;
                }

                for (int q = 0; q < returnCharacter.numAnimations; q++)
                {
                    // With no save file the count fields are zero and the arrays are null, so
                    // callers must check the count before they index.
                    returnCharacter.attachedItems[q].numParticles = 0;
                    returnCharacter.attachedItems[q].numProjectiles = 0;
                    returnCharacter.attachedItems[q].numSounds = 0;
                    returnCharacter.attachedItems[q].particleName = null;
                    returnCharacter.attachedItems[q].ParticleStartEmissionFrame = null;
                    returnCharacter.attachedItems[q].ParticleBoneIndex = null;
                    returnCharacter.attachedItems[q].ProjectileName = null;
                    returnCharacter.attachedItems[q].ProjectileStartEmissionFrame = null;
                    returnCharacter.attachedItems[q].ProjectileBoneIndex = null;
                    returnCharacter.attachedItems[q].projectileAddedFlag = null;
                    returnCharacter.attachedItems[q].soundNames = null;
                    returnCharacter.attachedItems[q].soundStartFrame = null;
                    returnCharacter.attachedItems[q].isPlaying = null;
                    returnCharacter.attachedItems[q].HitPoints = 0;
                    returnCharacter.attachedItems[q].minRange = 0;
                    returnCharacter.attachedItems[q].Range = 0;
                    returnCharacter.attachedItems[q].MovementSpeed = 0;
                }
            }
            //return our load character structure
            return returnCharacter;
        }


        /// <summary>
        /// Linear search that returns the first match, or -1 when no character has that ID.
        /// </summary>
        public static int getIndexFromID(int ID)
        {
            for (int q = 0; q < Characters.Count; q++)
            {
                if (ID == Characters[q].ID)
                {
                    return q;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null when the ID is not found.
        /// </summary>
        public static string getScriptNameFromID(int ID)
        {
            for (int q = 0; q < Characters.Count; q++)
            {
                if (ID == Characters[q].ID)
                {
                    return Characters[q].scriptName;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches against the script path given at load, not the model name, and returns -1 when
        /// not found.
        /// </summary>
        public static int getIDFromName(string name)
        {
            for (int q = 0; q < Characters.Count; q++)
            {
                if (name == Characters[q].scriptName)
                {
                    return Characters[q].ID;
                }
            }
            return -1;
        }

        //unload text file arrays for garbage collection at end of application
        public static void Unload()
        {

            // Removing items while q increases skips every other entry; the list is set to null
            // right after, which drops the rest.
            for (int q = 0; q < Characters.Count; q++ )
            {
                Characters.RemoveAt(q);
            }
            Characters = null; 
        }
    }
}
