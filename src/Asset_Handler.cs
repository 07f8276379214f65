/*
 * Loads the game's content into static arrays that the rest of the program reads by index: level
 * textures and models with a script packet for each model, enemy ID and name records, particle
 * settings, projectiles, traps, static and skinned weapon props, and pick-up items. StaticInit
 * must run first, because the content loaders go through the ContentManager it stores and
 * loadTraps assigns the effect it loads. Each loader lists a content folder and reads plain-text
 * scripts with one value per line in a fixed order. It then turns the names in those scripts into
 * indexes into arrays that earlier loaders filled, which is why LoadGameAssets calls its loaders
 * in a set order. TurnToFace and WrapAngle are standalone angle helpers that use none of this
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using SkinnedModel;

namespace PhantasmLib
{
    #region game asset structs and classes

    /// <summary>
    /// All loaded assets live in static fields, so the process holds one shared copy, and each
    /// loader replaces the arrays it owns every time it runs.
    /// </summary>
    public class Asset_Handler
    {
        /// <summary>
        /// One record per enemy script, built by loadEnemyInfoPackets and searched linearly by
        /// getEnemyType, getEnemyName and getEnemyID.
        /// </summary>
        public struct EnemyInfoPacket
        {
            public int ID;
            /// <summary>
            /// ROBOT for scripts from the robot folder and CHARACTER for skinned-model scripts;
            /// only loadEnemyInfoPackets sets this.
            /// </summary>
            public EnemyType Type;
            public string Name;
        }

        static public int NumLevelTextures;
        /// <summary>
        /// One texture per .xnb file in the folder given to LoadAllAsset, in the order
        /// Directory.GetFiles returned them; the ModelObject texture references index into this
        /// array.
        /// </summary>
        static public Texture2D[] LevelTextures;
        /// <summary>
        /// One model per .xnb file in the model folder; ModelObject.ModelArrayRef indexes into this
        /// array.
        /// </summary>
        static public Model[] LevelModels;

        /// <summary>
        /// Parsed form of one level model script: which LevelModels entry to draw, which
        /// LevelTextures entries to use, and how the model collides and scrolls.
        /// </summary>
        public struct ModelObject
        {
            public int ModelID;
            /// <summary>
            /// Index into LevelModels of the first model whose bare file name equals the script's
            /// second line; it stays 0 from array creation when no name matches.
            /// </summary>
            public int ModelArrayRef;
            /// <summary>
            /// Index of the texture named '&lt;base&gt;_d', or 0 (the first loaded texture) when no
            /// such texture exists.
            /// </summary>
            public int TextureSetArrayRef_d;
            /// <summary>
            /// Holds the index of the texture with the '_g' suffix, or -1 when no such texture
            /// exists.
            /// </summary>
            public int TextureSetArrayRef_s;
            public int CollisionFlag;
            public int uvFlag;
            public float scrollSpeed;
            /// <summary>
            /// The _dt and _st references follow the same rule with the '_dt' and '_gt' suffixes: 0
            /// and -1 respectively when absent.
            /// </summary>
            public int TextureSetArrayRef_dt;
            public int TextureSetArrayRef_st;
            /// <summary>
            /// Full path of the RBA file whose bare name equals the model name, or null when none
            /// matches or the RBA folder is missing.
            /// </summary>
            public string animationFilePath;
        }

        /// <summary>
        /// One entry per .txt file in the Model Scripts folder, rebuilt from scratch on each
        /// LoadAllAsset call.
        /// </summary>
        static public ModelObject[] ModelPackets;
        static public int NumModelPackets;

        /// <summary>
        /// Settings for a skinned weapon prop, read by LoadSkinProps from a script with the same
        /// line layout as Props.
        /// </summary>
        public struct SkinnedProps
        {
            public string propName;
            public Texture2D propUITexture;
            /// <summary>
            /// Both particle fields index ParticleSettings and hold -1 when the script names no
            /// loaded particle.
            /// </summary>
            public int QUICKParticleAHIndex;
            public int HEAVYParticleAHIndex;
            /// <summary>
            /// Both projectile fields index projectiles; they are set only for ranged props and
            /// stay -1 for melee props or unmatched names.
            /// </summary>
            public int QUICKprojectileAHIndex;
            public int HEAVYprojectileAHIndex;
            public bool AttackType; // 'false' means melee attacks, 'true' means ranged attacks
            public float QuickHitPoints;
            public float HeavyHitPoints;
            /// <summary>
            /// Read from three separate script lines, X, Y and Z in that order.
            /// </summary>
            public Vector3 offset;
            public float delay;

        }

        /// <summary>
        /// Filled by LoadSkinProps; if its folder is missing neither this array nor the count is
        /// assigned, so the array can stay null.
        /// </summary>
        static public SkinnedProps[] skinProps;
        static public int numSkinProps;

        /// <summary>
        /// Same data as SkinnedProps for static weapon props, loaded by LoadProps and matched by
        /// pick-ups of type staticweapon.
        /// </summary>
        public struct Props
        {
            public bool AttackType; // 'false' means melee attacks, 'true' means ranged attacks
            public string propName;
            public Texture2D propUITexture;
            public int QUICKParticleAHIndex;
            public int HEAVYParticleAHIndex;
            public int QUICKprojectileAHIndex;
            public int HEAVYprojectileAHIndex;
            public Vector3 offset;
            public float QuickHitPoints;
            public float HeavyHitPoints;
            public float delay;
        }

        /// <summary>
        /// Assigned only when the Props script folder exists; otherwise it keeps any earlier value,
        /// null on a first run.
        /// </summary>
        static public Props[] props;
        static public int NumProps;

        /// <summary>
        /// Trap definition read by loadTraps; its model and both textures are loaded by building
        /// paths from Name.
        /// </summary>
        public struct Trap
        {
            public string Name;
            /// <summary>
            /// Set to -1 when the script's type word is none of RAIN, EXPLODE, ATTACH or ROTATE.
            /// </summary>
            public int type;// 0-idle-periodic-damage, 1-idle-single-shot-damage,2-attached-single-use,3-rotating-trap
            public float collisionRadius;// radius which when character collides with this  trap he will be affected
            public float HitPoints;// 0 for one hit kill
            public float damageRadius;// optional
            public float removeDelayTime;// specific seconds will remove the trap after this much time
            /// <summary>
            /// idleParticle and collisionParticle index ParticleSettings, or hold -1 when the
            /// script's particle name is not found.
            /// </summary>
            public int idleParticle;
            public int collisionParticle;
            /// <summary>
            /// Every mesh part of this model is given the shared cartoonEffect instance at load
            /// time.
            /// </summary>
            public Model model;
            public Texture2D diffuseTex;
            public Texture2D UITexture;
            /// <summary>
            /// Read from the script line that follows the type-specific values and particle names.
            /// </summary>
            public string ActivateCueName;
        }

        static public Trap[] traps;

        static public int NumTraps;

        /// <summary>
        /// Pick-up textures and models are indexed by PickUpObject references in the same way that
        /// level assets are indexed by ModelObject references.
        /// </summary>
        static public int NumPUTextures;
        static public Texture2D[] PUTextures;
        static public Model[] PUModels;

        /// <summary>
        /// Parsed form of one pick-up script, pointing into PUModels and PUTextures, plus the
        /// weapon it grants when it grants one.
        /// </summary>
        public struct PickUpObject
        {
            public int ModelID;
            public int ModelArrayRef;
            public int TextureSetArrayRef_d;
            public int TextureSetArrayRef_s;
            public int weaponType; //health=0,Trap=1,staticweapon=2,skinweapon=3,score=4
            /// <summary>
            /// Index into traps, props or skinProps, chosen by weaponType; -1 for health and score,
            /// and 0 when a weapon name matches nothing.
            /// </summary>
            public int weaponAHIndex;
            /// <summary>
            /// Integer taken from the last line of the pick-up script.
            /// </summary>
            public int number2AddValue;
        }


        static public PickUpObject[] PUPackets;
        static public int NumPUPackets;

        /// <summary>
        /// Loaded by StaticInit. loadTraps assigns this same instance to every trap mesh part, so a
        /// parameter set on it applies to all traps at once.
        /// </summary>
        static public Effect cartoonEffect;
        /// <summary>
        /// Loaded in LoadAllAsset from the Defaults content folder.
        /// </summary>
        static public Texture2D glowMap;

        static public int numParticles;
        /// <summary>
        /// Built by loadParticles. Projectiles, traps and props find their particles here by Name,
        /// so this array has to be filled before those loaders run.
        /// </summary>
        static public ParticleSystemSettings[] ParticleSettings;

        /// <summary>
        /// Runtime template for one projectile kind, loaded by loadProjectiles; its Name is the
        /// script file name without folder or '.txt'.
        /// </summary>
        public struct projectile
        {
            public string Name;
            public bool textureEnabled;
            public Model projectileModel;
            public Texture2D projectileTexture;
            /// <summary>
            /// Union of the per-mesh boxes, computed from raw vertex positions at load time.
            /// </summary>
            public BoundingBox boundBox;
            public bool drawFlag;
            public float initVelocity;
            /// <summary>
            /// Stored in radians; the script gives the value in degrees.
            /// </summary>
            public float angle;
            public int numFrames;
            public float gravity;
            /// <summary>
            /// Index into ParticleSettings, or 0 when the name is not found, which differs from the
            /// -1 that props and traps use.
            /// </summary>
            public int idlePartileArrayIndex;
            public int collisionParticleAHIndex;
            public int MaxNumber; // will be used at run-time for the pool
            public int rateOfFire;// will be used at run-time, no. of projectiles that will be thrown per click per second
            public float removeTimer;// seconds it will be alive for
        }


        static public projectile[] projectiles;
        /// <summary>
        /// Script paths with '/' turned into '\'. LoadProps and LoadSkinProps derive projectile
        /// names from these paths, so the indexes they find line up with projectiles.
        /// </summary>
        static public string[] projectileFileNames;
        static public int numProjectiles;

        /// <summary>
        /// Robot entries come first, then character entries, in the order each folder listing
        /// returned them.
        /// </summary>
        static public EnemyInfoPacket[] enemyInfo;

        #endregion

        #region static functions

        /// <summary>
        /// Reset to the same value at the start of LoadAllAsset.
        /// </summary>
        public static string SkinnedModelsRootFolder = @".\Content\Skinned Models\";


        private static bool firstTimeRun = true;

        #region static init
        static GraphicsDevice DEVICE;
        /// <summary>
        /// Set by StaticInit; the loaders that load content read through CONTENT, so StaticInit
        /// must run before them.
        /// </summary>
        static ContentManager CONTENT;

        /// <summary>
        /// Stores the device and content manager, loads the cartoon effect, and optionally runs
        /// LoadGameAssets; LoadAllAsset is left for the caller to run separately.
        /// </summary>
        static public void StaticInit(GraphicsDevice dev, ContentManager Cont, bool loadGameAsset)
        {
            DEVICE = dev;
            CONTENT = Cont;

            // Loaded before the game assets because loadTraps assigns this effect to trap meshes.
            cartoonEffect = CONTENT.Load<Effect>(@".\Effects\CartoonEffect");

            if (loadGameAsset)
            {
                LoadGameAssets();
            }
        }
        #endregion

        /// <summary>
        /// Loads every texture and model in the two folders, then parses each model script into a
        /// ModelPackets entry that points at them by index. Both folders must begin with
        /// '.\Content', because content names are made by cutting fixed character counts from the
        /// file paths. All model scripts are resolved only against the textures and models loaded
        /// in this same call.
        /// </summary>
        public static void LoadAllAsset(string ModelDir, string TextureDir)
        {// this loads modelScripts, Models textures one time, note that these are not loaded in the loadGameAssets because here we dont know what levels will be played
            glowMap = CONTENT.Load<Texture2D>(@".\Defaults\glow_Black");

            // Enemy records are rebuilt here from fixed folders, independent of the folders passed
            // in.
            loadEnemyInfoPackets();

            SkinnedModelsRootFolder = @".\Content\Skinned Models\";

            string[] fileNames, texNames;

            /// ////////////////////////////////////////////////////////////////////////////////////
            /// //////////////////////////// TEXTURE LOADER CODE ///////////////////////////////////
            /// ////////////////////////////////////////////////////////////////////////////////////
            string[] texturetSetNames = Directory.GetFiles(TextureDir, "*.xnb").Select(p => p.Replace("/", "\\")).ToArray();
            //length of all filenames(all textures are set of two(diffuse, glow map)
            int texLength = texturetSetNames.Length;
            //currently three is no distingusishing between diffuse and glow map,
            //they are loaded like high precision textures. This may create issues in the future

            {   // Initialize Transforms
                // Textures and texNames share one order, so an index found by name in texNames is
                // also the LevelTextures index.
                NumLevelTextures = texLength;
                LevelTextures = new Texture2D[NumLevelTextures];
                texNames = new string[NumLevelTextures];

                #region loading stuff
                int i;
                for (i = 0; i < NumLevelTextures ; i++)
                {
                    // The path must start with '.\Content' so that getTextureFromFilePath cuts the
                    // right seven characters.
                    LevelTextures[i] = getTextureFromFilePath(texturetSetNames[i]);

                    //Removing file extenstion
                    texNames[i] = texturetSetNames[i].Remove(texturetSetNames[i].Length - 4, 4);
                    //Removing everything up to file name
                    int location = texNames[i].LastIndexOf(@"\");
                    // Only the bare file name is kept, for example 'rock_d', because that is what
                    // the suffix matching below compares against.
                    texNames[i] = texNames[i].Substring(location + 1);
                }
            }
            #endregion


            /// ////////////////////////////////////////////////////////////////////////////////////
            /// //////////////////////////// MODEL SCRIPT LOADER CODE //////////////////////////////
            /// ////////////////////////////////////////////////////////////////////////////////////
            string[] modelFilePaths = Directory.GetFiles(ModelDir, "*.XNB").Select(p => p.Replace("/", "\\")).ToArray();

            //length of all filenames(two scripts for funtion and one for level package)
            int modelLength = modelFilePaths.Length;

            #region loading stuff
            {   // Initialize Transforms
                // The models and fileNames arrays share one order, so a name match gives the
                // LevelModels index directly.
                LevelModels = new Model[modelLength];
                fileNames = new string[modelLength];

                int i;
                string fileName;
                int nameStart;
                for (i = 0; i < modelLength; i++)
                {
                    //Remove all path infomartion from the filename, including extension
                    fileName = modelFilePaths[i].Remove(modelFilePaths[i].Length - 4, 4);
                    // Drops the seven characters 'Content' that follow the leading '.\', turning
                    // the file path into an asset name relative to the content root.
                    fileName = fileName.Remove(2, 7);
                    LevelModels[i] = CONTENT.Load<Model>(fileName);

                    //Remove path info
                    nameStart = fileName.LastIndexOf(@"\");
                    // Incrementing nameStart skips the backslash itself, leaving the bare model
                    // name that the scripts refer to.
                    fileNames[i] = fileName.Substring(++nameStart);
                }
            }
            #endregion

            string stringscriptName;
            string[] animationFilePaths = null, animationNames = null;
            // For a ModelDir of '.\Content\Level1\Models' this yields '.\Content\Level1RBA': the
            // '\Models' part is removed and 'RBA' is appended directly.
            string aniFolder = ModelDir.Replace("\\Models", "");
            aniFolder += "RBA";
            if (Directory.Exists(aniFolder))
            {
                // Two separate GetFiles calls are made: animationFilePaths keeps the paths as
                // listed, while animationNames is cut down to bare names, and index j1 pairs the
                // two by relying on both listings coming back in the same order.
                animationFilePaths = Directory.GetFiles(aniFolder);
                animationNames = Directory.GetFiles(aniFolder).Select(p => p.Replace("/", "\\")).ToArray();
                for (int i = 0; i < animationNames.Length; i++)
                {
                    // For example '.\Content\Level1RBA\crate.txt' becomes 'crate' once the folder,
                    // the remaining backslash and '.txt' are removed.
                    animationNames[i] = animationNames[i].Replace(aniFolder, "");
                    animationNames[i] = animationNames[i].Replace("\\", "");
                    animationNames[i] = animationNames[i].Replace(".txt", "");
                }
            }
            // Only .txt files directly inside the Model Scripts subfolder count; this folder is
            // read unconditionally, so it must exist.
            string txtModelFolder = ModelDir + @"\Model Scripts";
            string[] txtModelNames = Directory.GetFiles(txtModelFolder, "*.txt");

            // One packet per script. The texture and model arrays above are already filled,
            // because each script is resolved against them.
            NumModelPackets = txtModelNames.Length;
            ModelPackets = new ModelObject[NumModelPackets];

            for (int i = 0; i < txtModelNames.Length; i++)
            {
                // Script lines in order: ID, model name, texture base name, collision flag, uv
                // flag, scroll speed.
                StreamReader reader = File.OpenText(txtModelNames[i]);
                ModelPackets[i].ModelID = Int32.Parse(reader.ReadLine());

                stringscriptName = reader.ReadLine();
                #region inits model array reference
                // Initialize model array string
                int j;
                // The first model with an equal name wins; with no match, ModelArrayRef keeps the
                // 0 it had at array creation.
                for (j = 0; j < modelLength; j++)
                {
                    if (fileNames[j] == stringscriptName)
                    {
                        ModelPackets[i].ModelArrayRef = j;
                        break;
                    }
                }
                #endregion
                bool noAnimationFile = true;

                // animationNames is null when the RBA folder does not exist, so every packet then
                // gets a null animation path.
                if (animationNames != null)
                {
                    for (int j1 = 0; j1 < animationNames.Length; j1++)
                    {
                        if (animationNames[j1] == stringscriptName)
                        {

                            ModelPackets[i].animationFilePath = animationFilePaths[j1];
                            noAnimationFile = false;
                            break;
                        }
                    }
                }
                if (noAnimationFile)
                {
                    ModelPackets[i].animationFilePath = null;
                }



                // The third line replaces the model name with the texture base name that the
                // suffix lookups below use.
                stringscriptName = reader.ReadLine();
                ModelPackets[i].CollisionFlag = Int32.Parse(reader.ReadLine());

                #region initial textures

                // For a base name 'crate' the searched names are 'crate_d', 'crate_g', 'crate_dt'
                // and 'crate_gt'.
                string stringTexDiffuse = stringscriptName + "_d";
                string stringTexGlow = stringscriptName + "_g";
                string stringTexDT = stringscriptName + "_dt";
                string stringTexGT = stringscriptName + "_gt";


                bool found_d, found_s, found_dt, found_st;
                found_d = found_s = found_dt = found_st = false;





                // All six lines are read before the reader closes, so the texture search below
                // needs no file access.
                ModelPackets[i].uvFlag = Int32.Parse(reader.ReadLine());
                ModelPackets[i].scrollSpeed = float.Parse(reader.ReadLine());
                reader.Close();
                // There is no break here: one pass checks all four suffixes, and with duplicate
                // names the last matching index wins.
                for (int k = 0; k < NumLevelTextures; k++)
                {
                    if (stringTexDiffuse == texNames[k])
                    {
                        ModelPackets[i].TextureSetArrayRef_d = k;
                        found_d = true;
                    }
                    if (stringTexGlow == texNames[k])
                    {
                        ModelPackets[i].TextureSetArrayRef_s = k;
                        found_s = true;
                    }
                    if (stringTexDT == texNames[k])
                    {
                        ModelPackets[i].TextureSetArrayRef_dt = k;
                        found_dt = true;
                    }
                    if (stringTexGT == texNames[k])
                    {
                        ModelPackets[i].TextureSetArrayRef_st = k;
                        found_st = true;
                    }
                }

                ///// Diffuse not loaded, load default
                if (!found_d)
                    ModelPackets[i].TextureSetArrayRef_d = 0;
                // A missing glow texture gets -1, while a missing diffuse texture falls back to
                // index 0, the first loaded texture.
                if (!found_s)
                    ModelPackets[i].TextureSetArrayRef_s = -1;
                if (!found_dt)
                    ModelPackets[i].TextureSetArrayRef_dt = 0;
                if (!found_st)
                    ModelPackets[i].TextureSetArrayRef_st = -1;

                #endregion
            }
        }

        /// <summary>
        /// The order matters: projectiles and traps look up particles by name, props look up
        /// projectiles and particles, and pick-ups look up traps, props and skinned props, so each
        /// loader runs after the arrays it reads.
        /// </summary>
        static public void LoadGameAssets()
        {
            loadParticles();
            loadProjectiles();
            loadTraps();
            LoadProps();
            LoadSkinProps();
            LoadPickUPItems();
        }

        /// <summary>
        /// Builds enemyInfo from two script folders: robot scripts from an optional folder first,
        /// then character scripts from the skinned-model folder. Each script's first line is an
        /// integer ID and its second line is the name.
        /// </summary>
        public static void loadEnemyInfoPackets()
        {
            string folder = @".\Content\Skinned Models\Model Scripts";

            // The character folder is read unconditionally, so it must exist, while the robot
            // folder is checked first and may be absent.
            string[] fileN = Directory.GetFiles(folder);

            string folder2 = @".\Content\Robots\Models\Scripts";
            string[] fileN2 = null;
            int length2 = 0;
            if (Directory.Exists(folder2))
            {
                fileN2 = Directory.GetFiles(folder2);
            }
            if (fileN2 != null)
            {
                length2 = fileN2.Length;
            }
            // The array is sized for both folders at once; when the robot folder is missing,
            // length2 is 0 and only characters are stored.
            int totalLength = fileN.Length + length2;


            enemyInfo = new EnemyInfoPacket[totalLength];


            // Robots fill indexes 0 to length2 - 1.
            for (int i = 0; i < length2; i++)
            {
                using StreamReader reader = File.OpenText(fileN2[i]);
                enemyInfo[i].ID = Int32.Parse(reader.ReadLine());
                enemyInfo[i].Type = EnemyType.ROBOT;
                enemyInfo[i].Name = reader.ReadLine();
            }
            // Characters follow at offset length2; for example, with 2 robot scripts and 3
            // character scripts, characters occupy indexes 2 to 4 while j runs from 0 to 2.
            for (int i = length2; i < length2 + fileN.Length; i++)
            {
                int j = i - length2;
                using StreamReader reader = File.OpenText(fileN[j]);
                enemyInfo[i].ID = Int32.Parse(reader.ReadLine());
                enemyInfo[i].Type = EnemyType.CHARACTER;
                enemyInfo[i].Name = reader.ReadLine();
            }
        }

        /// <summary>
        /// Linear search by ID over enemyInfo, which loadEnemyInfoPackets must have filled. The
        /// first record with that ID decides the result, and NONE is returned when no record
        /// matches.
        /// </summary>
        public static EnemyType getEnemyType(int enemyID)
        {
            for (int i = 0; i < enemyInfo.Length; i++)
            {
                if (enemyInfo[i].ID == enemyID)
                {
                    if (enemyInfo[i].Type == EnemyType.ROBOT)
                    {
                        return EnemyType.ROBOT;
                    }
                    else
                        return EnemyType.CHARACTER;
                }
            }
            return EnemyType.NONE;
        }

        /// <summary>
        /// Returns the name of the first record with that ID, or null when none matches.
        /// </summary>
        public static string getEnemyName(int enemyID)
        {
            for (int i = 0; i < enemyInfo.Length; i++)
            {
                if (enemyInfo[i].ID == enemyID)
                {
                    return enemyInfo[i].Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive name comparison; returns the first matching ID, or -1 when no
        /// record has that name.
        /// </summary>
        public static int getEnemyID(string Name)
        {
            for (int i = 0; i < enemyInfo.Length; i++)
            {
                if (enemyInfo[i].Name == Name)
                {
                    return enemyInfo[i].ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Turns a file path such as '.\Content\Foo\bar.xnb' into a content asset name by removing
        /// the last four characters and the seven after '.\'. The path must start with '.\Content'
        /// and end with a four-character extension, or other characters are cut.
        /// </summary>
        public static Texture2D getTextureFromFilePath(string Path)
        {
            //Remove extenstion
            string removeext = Path.Remove(Path.Length - 4, 4);
            //Remove everything up to \\Content
            string fixedString = removeext.Remove(2, 7);
            return CONTENT.Load<Texture2D>(fixedString);
        }

        /// <summary>
        /// Same path rule as getTextureFromFilePath, but loads a cube texture.
        /// </summary>
        public static TextureCube getCubeTextureFromFilePath(string Path)
        {
            //Remove extenstion
            string removeext = Path.Remove(Path.Length - 4, 4);
            //Remove everything up to \"Content"
            string fixedString = removeext.Remove(2, 7);
            return CONTENT.Load<TextureCube>(fixedString);
        }

        #region game assets load function
        /// <summary>
        /// Loads pick-up textures, models and scripts from fixed folders, which must all exist. It
        /// must run after loadTraps, LoadProps and LoadSkinProps, because weapon names in pick-up
        /// scripts are resolved to indexes in their arrays.
        /// </summary>
        public static void LoadPickUPItems()
        {
            string[] fileNames, texNames;

            /// ////////////////////////////////////////////////////////////////////////////////////
            /// //////////////////////////// TEXTURE LOADER CODE ///////////////////////////////////
            /// ////////////////////////////////////////////////////////////////////////////////////
            string[] texturetSetNames = Directory.GetFiles(@".\Content\Pick Up\textures", "*.xnb").Select(p => p.Replace("/", "\\")).ToArray();

            int texLength = texturetSetNames.Length;
            //currently three is no distingusishing between diffuse and glow map,
            //they are loaded like high precision textures. This may create issues in the future

            {   // Initialize Transforms
                NumPUTextures = texLength;
                PUTextures = new Texture2D[NumPUTextures];
                texNames = new string[NumPUTextures];
                #region loading stuff
                int i;
                // Same naming scheme as the level textures: PUTextures and texNames share one
                // order.
                for (i = 0; i < NumPUTextures; i++)
                {
                    PUTextures[i] = getTextureFromFilePath(texturetSetNames[i]);

                    //Removing file extenstion
                    texNames[i] = texturetSetNames[i].Remove(texturetSetNames[i].Length - 4, 4);
                    //Removing everything up to file name
                    int location = texNames[i].LastIndexOf(@"\");
                    texNames[i] = texNames[i].Substring(++location);
                }
            }
            #endregion


            /// ////////////////////////////////////////////////////////////////////////////////////
            /// //////////////////////////// MODEL SCRIPT LOADER CODE //////////////////////////////
            /// ////////////////////////////////////////////////////////////////////////////////////
            string[] modelFilePaths = Directory.GetFiles(@".\Content\Pick Up\models", "*.XNB").Select(p => p.Replace("/", "\\")).ToArray();

            //length of all filenames(two scripts for funtion and one for level package)
            int modelLength = modelFilePaths.Length;

            #region loading stuff
            {   // Initialize Transforms
                PUModels = new Model[modelLength];
                fileNames = new string[modelLength];

                int i;
                string fileName;
                int nameStart;
                for (i = 0; i < modelLength; i++)
                {
                    //Remove all path infomartion from the filename, including extension
                    fileName = modelFilePaths[i].Remove(modelFilePaths[i].Length - 4, 4);
                    // Cuts 'Content' from the path so the content manager receives a name relative
                    // to its root.
                    fileName = fileName.Remove(2, 7);
                    PUModels[i] = CONTENT.Load<Model>(fileName);

                    //Remove path info
                    nameStart = fileName.LastIndexOf(@"\");
                    // fileNames[i] is the bare model name that pick-up scripts compare against.
                    fileNames[i] = fileName.Substring(++nameStart);
                }
            }
            #endregion
            string stringscriptName;

            string txtModelFolder = @".\Content\Pick Up\scripts";
            string[] txtModelNames = Directory.GetFiles(txtModelFolder, "*.txt");

            NumPUPackets = txtModelNames.Length;
            PUPackets = new PickUpObject[NumPUPackets];

            // Script lines in order: ID, model name, texture base name, type word, a weapon name
            // only for weapon types, then an integer value.
            for (int i = 0; i < txtModelNames.Length; i++)
            {
                StreamReader reader = File.OpenText(txtModelNames[i]);
                PUPackets[i].ModelID = Int32.Parse(reader.ReadLine());

                stringscriptName = reader.ReadLine();
                #region inits model array reference
                // Initialize model array string
                int j;
                // With no matching model name, ModelArrayRef stays 0 from array creation.
                for (j = 0; j < modelLength; j++)
                {
                    if (fileNames[j] == stringscriptName)
                    {
                        PUPackets[i].ModelArrayRef = j;
                        break;
                    }
                }
                #endregion

                #region initial textures

                // The third line is the texture base name, searched with the '_d' and '_g'
                // suffixes.
                stringscriptName = reader.ReadLine();
                string stringTexDiffuse = stringscriptName + "_d";
                string stringTexGlow = stringscriptName + "_g";
                bool found_d, found_s;
                found_d = found_s = false;
                // No break, so with duplicate names the last match wins.
                for (int j1 = 0; j1 < NumPUTextures; j1++)
                {
                    if (stringTexDiffuse == texNames[j1])
                    {
                        PUPackets[i].TextureSetArrayRef_d = j1;
                        found_d = true;
                    }
                    if (stringTexGlow == texNames[j1])
                    {
                        PUPackets[i].TextureSetArrayRef_s = j1;
                        found_s = true;
                    }
                }

                ///// Diffuse not loaded, load default
                if (!found_d)
                    PUPackets[i].TextureSetArrayRef_d = 0;
                // Unlike level models, a missing glow texture here falls back to index 0 rather
                // than -1.
                if (!found_s)
                    PUPackets[i].TextureSetArrayRef_s = 0;

                #endregion
                //type

                string type = reader.ReadLine();
                // An unrecognised type word sets nothing, so weaponType keeps 0 from array
                // creation; the item then takes the health path and no weapon-name line is read.
                if (type == "health")
                {
                    PUPackets[i].weaponType = 0;
                }
                else if (type == "trap")
                {
                    PUPackets[i].weaponType = 1;
                }
                else if (type == "staticweapon")
                {
                    PUPackets[i].weaponType = 2;
                }
                else if(type=="skinweapon")
                {
                    PUPackets[i].weaponType = 3;
                }
                else if (type == "score")
                {
                    PUPackets[i].weaponType = 4;
                }


                // Only trap, static weapon and skinned weapon pick-ups carry a weapon-name line.
                // Health and score go straight to the value line, so the number of lines a script
                // needs depends on its type.
                if (PUPackets[i].weaponType != 0 && PUPackets[i].weaponType != 4)
                {
                    stringscriptName = reader.ReadLine();
                    if (PUPackets[i].weaponType == 1)
                    {
                        // An unmatched trap name leaves weaponAHIndex at 0 from array creation;
                        // the prop branches below behave the same way.
                        for (int j2 = 0; j2 < NumTraps; j2++)
                        {
                            if (stringscriptName == traps[j2].Name)
                            {
                                PUPackets[i].weaponAHIndex = j2;
                                break;
                            }
                        }
                    }
                    else if (PUPackets[i].weaponType == 2)
                    {
                        for (int j3 = 0; j3 < NumProps; j3++)
                        {
                            if (stringscriptName == props[j3].propName)
                            {
                                PUPackets[i].weaponAHIndex = j3;
                                break;
                            }
                        }
                    }
                    else if (PUPackets[i].weaponType == 3)
                    {
                        for (int j4 = 0; j4 < numSkinProps; j4++)
                        {
                            if (stringscriptName == skinProps[j4].propName)
                            {
                                PUPackets[i].weaponAHIndex = j4;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    PUPackets[i].weaponAHIndex = -1;
                }


                // The value line is read for every type; a missing line makes Int32.Parse receive
                // null and throw.
                PUPackets[i].number2AddValue = Int32.Parse(reader.ReadLine());
                reader.Close();
            }


        }

        /// <summary>
        /// Reads one script per static weapon prop and resolves its projectile and particle names
        /// to indexes. Nothing is assigned when the folder is missing, so the existing props array
        /// and NumProps remain.
        /// </summary>
        public static void LoadProps()
        {
            string propFolder = @".\Content\Weapons\Props\Model Scripts";
            if (Directory.Exists(propFolder))
            {
                string[] fileNames = Directory.GetFiles(propFolder);

                NumProps = fileNames.Length;

                props = new Props[NumProps];

                for (int i = 0; i < NumProps; i++)
                {
                    // Script lines in order: name, 'ranged' or any other word for melee, two
                    // projectile names only when ranged, two particle names, offset X, Y and Z,
                    // quick hit points, heavy hit points, and delay.
                    StreamReader reader = File.OpenText(fileNames[i]);
                    props[i].propName = reader.ReadLine();

                    // Looks for a compiled HUD icon named '<prop>_u.xnb'; without one, the icon
                    // stays null.
                    string UIPath = @".\Content\HUD\Weapons\Props\" + props[i].propName + "_u.xnb";
                    if (File.Exists(UIPath))
                    {
                        props[i].propUITexture = getTextureFromFilePath(UIPath);
                    }
                    else
                        props[i].propUITexture = null;

                    // Both are set to -1 before the type check, so melee props and unmatched names
                    // read as having no projectile.
                    props[i].QUICKprojectileAHIndex = -1;
                    props[i].HEAVYprojectileAHIndex = -1;

                    //check type of attack, melee(false) or ranged(true)
                    string type = reader.ReadLine();
                    if (type == "ranged")
                    {
                        props[i].AttackType = true;
                        string quickproj = reader.ReadLine();//quick atack projectile name
                        string heavyproj = reader.ReadLine();//Heavy attack projectile name


                        // Compares against the projectile script file name without folder or
                        // extension, the same form loadProjectiles stores in Name; there is no
                        // break, so with duplicate names the later index wins.
                        for (int index = 0; index < numProjectiles; index++)
                        {
                            string filename = projectileFileNames[index].Replace(@".\Content\Projectiles\Scripts\", "");
                            filename = filename.Replace(".txt", "");
                            if (quickproj == filename)
                            {
                                props[i].QUICKprojectileAHIndex = index;
                            }
                            if (heavyproj == filename)
                            {
                                props[i].HEAVYprojectileAHIndex = index;
                            }

                        }



                    }
                    else
                    {
                        props[i].AttackType = false;
                    }



                    // The particle lines are read for both melee and ranged props, after the
                    // projectile lines when those are present.
                    string quickparticle = reader.ReadLine();

                    string heavyparticle = reader.ReadLine();

                    props[i].QUICKParticleAHIndex = -1;
                    // The first particle whose Name equals the line wins; the index stays -1 when
                    // none does, including when no particles are loaded.
                    for (int index = 0; index < numParticles; index++)
                    {
                        if (quickparticle == ParticleSettings[index].Name)
                        {
                            props[i].QUICKParticleAHIndex = index;
                            break;
                        }
                    }

                    props[i].HEAVYParticleAHIndex = -1;
                    for (int index = 0; index < numParticles; index++)
                    {
                        if (heavyparticle == ParticleSettings[index].Name)
                        {
                            props[i].HEAVYParticleAHIndex = index;
                            break;
                        }
                    }


                    // Every remaining line must hold a number: a missing line makes float.Parse
                    // receive null and throw.
                    props[i].offset = new Vector3();
                    props[i].offset.X = float.Parse(reader.ReadLine());
                    props[i].offset.Y = float.Parse(reader.ReadLine());
                    props[i].offset.Z = float.Parse(reader.ReadLine());
                    props[i].QuickHitPoints = float.Parse(reader.ReadLine());
                    props[i].HeavyHitPoints = float.Parse(reader.ReadLine());
                    props[i].delay = float.Parse(reader.ReadLine());
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Same script layout, defaults and name resolution as LoadProps, applied to the skinned
        /// prop folder and its HUD icons, with results stored in skinProps and numSkinProps.
        /// </summary>
        static void LoadSkinProps()
        {
            string propFolder = @".\Content\Weapons\Skinned Props\Model Scripts";
            if (Directory.Exists(propFolder))
            {
                string[] fileNames = Directory.GetFiles(@".\Content\Weapons\Skinned Props\Model Scripts");

                numSkinProps = fileNames.Length;

                skinProps = new SkinnedProps[numSkinProps];

                for (int i = 0; i < numSkinProps; i++)
                {
                    StreamReader reader = File.OpenText(fileNames[i]);
                    skinProps[i].propName = reader.ReadLine();

                    string UIPath = @".\Content\HUD\Weapons\Skinned Props\" + skinProps[i].propName + "_u.xnb";
                    if (File.Exists(UIPath))
                    {
                        skinProps[i].propUITexture = getTextureFromFilePath(UIPath);
                    }
                    else
                        skinProps[i].propUITexture = null;

                    skinProps[i].QUICKprojectileAHIndex = -1;
                    skinProps[i].HEAVYprojectileAHIndex = -1;

                    //check type of attack, melee(false) or ranged(true)
                    string type = reader.ReadLine();
                    // Any word other than 'ranged' marks the prop as melee, and no projectile
                    // lines are read.
                    if (type == "ranged")
                    {
                        skinProps[i].AttackType = true;
                        string quickproj = reader.ReadLine();//quick atack projectile name
                        string heavyproj = reader.ReadLine();//Heavy attack projectile name


                        for (int index = 0; index < numProjectiles; index++)
                        {
                            string filename = projectileFileNames[index].Replace(@".\Content\Projectiles\Scripts\", "");
                            filename = filename.Replace(".txt", "");
                            if (quickproj == filename)
                            {
                                skinProps[i].QUICKprojectileAHIndex = index;
                            }
                            if (heavyproj == filename)
                            {
                                skinProps[i].HEAVYprojectileAHIndex = index;
                            }

                        }



                    }
                    else
                    {
                        skinProps[i].AttackType = false;
                    }

                    string quickparticle = reader.ReadLine();

                    string heavyparticle = reader.ReadLine();

                    skinProps[i].QUICKParticleAHIndex = -1;
                    for (int index = 0; index < numParticles; index++)
                    {
                        if (quickparticle == ParticleSettings[index].Name)
                        {
                            skinProps[i].QUICKParticleAHIndex = index;
                            break;
                        }
                    }

                    skinProps[i].HEAVYParticleAHIndex = -1;
                    for (int index = 0; index < numParticles; index++)
                    {
                        if (heavyparticle == ParticleSettings[index].Name)
                        {
                            skinProps[i].HEAVYParticleAHIndex = index;
                            break;
                        }
                    }


                    // Offset, hit points and delay are the last six lines, read in the same order
                    // as for static props.
                    skinProps[i].offset = new Vector3();
                    skinProps[i].offset.X = float.Parse(reader.ReadLine());
                    skinProps[i].offset.Y = float.Parse(reader.ReadLine());
                    skinProps[i].offset.Z = float.Parse(reader.ReadLine());
                    skinProps[i].QuickHitPoints = float.Parse(reader.ReadLine());
                    skinProps[i].HeavyHitPoints = float.Parse(reader.ReadLine());
                    skinProps[i].delay = float.Parse(reader.ReadLine());
                    reader.Close();

                }
            }
        }

        /// <summary>
        /// Reads one script per trap, resolves its particle names, and loads its model and
        /// textures. Nothing is assigned when the folder is missing, so traps and NumTraps keep any
        /// earlier values.
        /// </summary>
        public static void loadTraps()
        {
            if (Directory.Exists(@".\Content\Traps\Model Scripts"))
            {
                string[] TrapScriptpaths = Directory.GetFiles(@".\Content\Traps\Model Scripts", "*.txt");
                NumTraps = TrapScriptpaths.Length;

                traps = new Trap[NumTraps];
                for (int i = 0; i < NumTraps; i++)
                {
                    // Every script starts with name, collision radius and type word; the type
                    // decides which value lines follow before the two particle names and the cue
                    // name.
                    StreamReader reader = File.OpenText(TrapScriptpaths[i]);
                    traps[i].Name = (reader.ReadLine());
                    traps[i].collisionRadius = float.Parse(reader.ReadLine());

                    string type = reader.ReadLine();

                    // RAIN reads hit points and damage radius but no remove delay, so
                    // removeDelayTime stays 0 from array creation.
                    if (type == "RAIN")
                    {
                        traps[i].type = 0;
                        traps[i].HitPoints = float.Parse(reader.ReadLine());
                        traps[i].damageRadius = float.Parse(reader.ReadLine());

                        string particleName = reader.ReadLine();
                        bool found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].idleParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        // Particle names with no match are stored as -1; each branch below repeats
                        // this search for the idle particle and then the collision particle.
                        if (!found)
                        {
                            traps[i].idleParticle = -1;
                        }//#INDEXSTANDARDS PARTICLE

                        particleName = reader.ReadLine();
                        found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].collisionParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].collisionParticle = -1;
                        }//INDEX


                    }
                    else if (type == "EXPLODE")
                    {
                        // EXPLODE reads hit points, damage radius and remove delay, in that order.
                        traps[i].type = 1;
                        traps[i].HitPoints = float.Parse(reader.ReadLine());
                        traps[i].damageRadius = float.Parse(reader.ReadLine());
                        traps[i].removeDelayTime = float.Parse(reader.ReadLine());

                        string particleName = reader.ReadLine();
                        bool found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].idleParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].idleParticle = -1;
                        }//#INDEXSTANDARDS PARTICLE

                        particleName = reader.ReadLine();
                         found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].collisionParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].collisionParticle = -1;
                        }//INDEX
                    }
                    else if (type == "ATTACH")
                    {
                        // ATTACH has no damage radius line: the radius is forced to 0, and the
                        // next lines are hit points and remove delay.
                        traps[i].type = 2;
                        traps[i].damageRadius = 0;
                        traps[i].HitPoints = float.Parse(reader.ReadLine());
                        traps[i].removeDelayTime = float.Parse(reader.ReadLine());

                        string particleName = reader.ReadLine();
                        bool found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].idleParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].idleParticle = -1;
                        }//#INDEXSTANDARDS PARTICLE

                        particleName = reader.ReadLine();
                         found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].collisionParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].collisionParticle = -1;
                        }//INDEX
                    }
                    else if (type == "ROTATE")
                    {
                        // ROTATE reads the same three values in the same order as EXPLODE.
                        traps[i].type = 3;
                        traps[i].HitPoints = float.Parse(reader.ReadLine());
                        traps[i].damageRadius = float.Parse(reader.ReadLine());
                        traps[i].removeDelayTime = float.Parse(reader.ReadLine());

                        string particleName = reader.ReadLine();
                        bool found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].idleParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].idleParticle = -1;
                        }//#INDEXSTANDARDS PARTICLE

                        particleName = reader.ReadLine();
                         found = false;
                        for (int i1 = 0; i1 < numParticles; i1++)
                        {
                            if (ParticleSettings[i1].Name == particleName)
                            {
                                traps[i].collisionParticle = i1;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            traps[i].collisionParticle = -1;
                        }//INDEX
                    }
                    else
                    {
                        // An unknown type reads no further value or particle lines, so the line
                        // after the type word becomes ActivateCueName.
                        traps[i].type = -1;
                    }
                    // The model is loaded by trap name from the Traps content folder whatever the
                    // type.
                    traps[i].model = CONTENT.Load<Model>(@".\Traps\" + traps[i].Name);

                    // Every mesh part is switched to the one shared cartoon effect, which
                    // StaticInit must have loaded beforehand.
                    foreach (ModelMesh mesh in traps[i].model.Meshes)
                    {
                        foreach (ModelMeshPart meshpart in mesh.MeshParts)
                        {
                            meshpart.Effect = cartoonEffect;
                        }
                    }                  

                    // The cue name is read after the particle lines in every known type branch.
                    traps[i].ActivateCueName = reader.ReadLine();
                    reader.Close();
                    // getTextureFromFilePath removes the last four characters, here '.dds' and
                    // '.png', so these load the content names '<name>_d' under Traps\Textures and
                    // '<name>_u' under HUD\Traps.
                    traps[i].diffuseTex = getTextureFromFilePath(@".\Content\Traps\Textures\" + traps[i].Name+ "_d.dds");
                    traps[i].UITexture = getTextureFromFilePath(@".\Content\HUD\Traps\" + traps[i].Name+ "_u.png");
                }
            }
        }

        // Note:- for particles NO,Index is not included
        public static void loadParticles()
        {
            // When the folder is missing, ParticleSettings and numParticles keep any earlier
            // values. Each ParticleSystemSettings is built from its script path, and its Name is
            // what the other loaders match against.
            if (Directory.Exists(@".\Content\Particles\Scripts"))
            {
                string[] filePaths = Directory.GetFiles(@".\Content\Particles\Scripts", "*.txt");
                numParticles = filePaths.Length;

                ParticleSettings = new ParticleSystemSettings[numParticles];
                for (int i = 0; i < numParticles; i++)
                {
                    ParticleSettings[i] = new ParticleSystemSettings(filePaths[i].Replace("/", "\\"));
                }
            }
        }

        /// <summary>
        /// Reads one script per projectile kind, loads its model, computes a bounding box from the
        /// vertex data, optionally loads a texture, and parses its motion values and particle
        /// names. This must run after loadParticles, because the particle names are resolved
        /// against ParticleSettings.
        /// </summary>
        public static void loadProjectiles()
        {
            if (Directory.Exists(@".\Content\Projectiles\Scripts"))
            {
                projectileFileNames = Directory.GetFiles(@".\Content\Projectiles\Scripts", "*.txt").Select(p => p.Replace("/", "\\")).ToArray();

                numProjectiles = projectileFileNames.Length;

                projectiles = new projectile[numProjectiles];

                for (int i = 0; i < numProjectiles; i++)
                {
                    // Script lines in order: model name, draw flag, velocity, angle in degrees,
                    // frame count, gravity, idle particle name, collision particle name, and
                    // remove time.
                    StreamReader reader = new StreamReader(projectileFileNames[i]);
                    string modelName = reader.ReadLine();

                    // For example '.\Content\Projectiles\Scripts\arrow.txt' gives the name
                    // 'arrow'; this only works when the path begins with exactly that folder
                    // prefix.
                    projectiles[i].Name = projectileFileNames[i].Replace(@".\Content\Projectiles\Scripts\", "");
                    projectiles[i].Name = projectiles[i].Name.Replace(".txt", "");


                    // The model file is checked on disk first; when it is absent, the default
                    // projectile model is loaded instead.
                    string modelDir = @".\Content\Projectiles\Models\" + modelName + ".xnb";

                    if (File.Exists(modelDir))
                    {
                        // Content names leave out '\Content' and the extension, unlike the file
                        // path checked above.
                        modelDir = @".\Projectiles\Models\" + modelName;
                    }
                    else
                    {
                        modelDir = @".\Defaults\ProjectileModel";
                    }
                    projectiles[i].projectileModel = CONTENT.Load<Model>(modelDir);

                    int NumMesh = projectiles[i].projectileModel.Meshes.Count;

                    BoundingBox[] BBox = new BoundingBox[NumMesh];
                    Vector3[][] meshCorners = new Vector3[NumMesh][];

                    // Each mesh gets its own box from raw vertex positions, and its eight corners
                    // are kept for the union below.
                    for (int j = 0; j < NumMesh; j++)
                    {
                        ModelMesh myModelMesh = projectiles[i].projectileModel.Meshes[j];
                        BBox[j] = GetmeshBB(myModelMesh);

                        meshCorners[j] = BBox[j].GetCorners();
                    }


                    // we'll recreate the bounding boxin the loop
                    float yMin = float.MaxValue;
                    // Starting min at MaxValue and max at MinValue means the first corner sets
                    // both; a model with no meshes keeps this inverted box.
                    float xMin = yMin, zMin = yMin;
                    float yMax = float.MinValue;
                    float xMax = yMax, zMax = yMax;
                    for (int j = 0; j < BBox.Length; j++)
                    {
                        for (int k = 0; k < meshCorners[j].Length; k++)
                        {
                            if (xMin > meshCorners[j][k].X)
                            {
                                xMin = meshCorners[j][k].X;
                            }
                            if (yMin > meshCorners[j][k].Y)
                            {
                                yMin = meshCorners[j][k].Y;
                            }
                            if (zMin > meshCorners[j][k].Z)
                            {
                                zMin = meshCorners[j][k].Z;
                            }

                            if (xMax < meshCorners[j][k].X)
                            {
                                xMax = meshCorners[j][k].X;
                            }
                            if (yMax < meshCorners[j][k].Y)
                            {
                                yMax = meshCorners[j][k].Y;
                            }
                            if (zMax < meshCorners[j][k].Z)
                            {
                                zMax = meshCorners[j][k].Z;
                            }
                        }
                    }

                    Vector3 max = new Vector3(xMax, yMax, zMax);
                    Vector3 min = new Vector3(xMin, yMin, zMin);

                    projectiles[i].boundBox = new BoundingBox(min, max);


                    //Texture
                    string texDir = @".\Content\Projectiles\Textures\" + modelName + @"_d.xnb";
                    // The texture is optional, and textureEnabled records whether '<model>_d.xnb'
                    // exists.
                    projectiles[i].textureEnabled = File.Exists(texDir);
                    if (projectiles[i].textureEnabled)
                    {
                        // For example '.\Content\Projectiles\Textures\rock_d.xnb' becomes
                        // '.\Projectiles\Textures\rock_d'.
                        texDir = texDir.Replace(@"\Content", "");
                        texDir = texDir.Replace(".xnb", "");
                        projectiles[i].projectileTexture = CONTENT.Load<Texture2D>(texDir);

                    }

                    // These lines may start with a 'label:' prefix, which convertString and
                    // convertString2Bool strip off.
                    projectiles[i].drawFlag = convertString2Bool(reader);
                    projectiles[i].initVelocity = convertString(reader);
                    projectiles[i].angle = convertString(reader);

                    // For example, a script angle of 45 becomes about 0.785 radians.
                    projectiles[i].angle = MathHelper.ToRadians(projectiles[i].angle);

                    // Parsed as a float and then truncated, so '12.7' gives 12.
                    projectiles[i].numFrames = (int)convertString(reader);

                    projectiles[i].gravity = convertString(reader);

                    string particleName = reader.ReadLine();
                    int particleIndex = -1;
                    for (int j = 0; j < numParticles; j++)
                    {
                        if (ParticleSettings[j].Name == particleName)
                        {
                            particleIndex = j;
                            break;
                        }
                    }
                    // Unmatched particle names fall back to index 0, the first loaded particle.
                    if (particleIndex != -1)
                        projectiles[i].idlePartileArrayIndex = particleIndex;
                    else
                        projectiles[i].idlePartileArrayIndex = 0;


                    particleName = reader.ReadLine();
                    particleIndex = -1;
                    for (int j = 0; j < numParticles; j++)
                    {
                        if (ParticleSettings[j].Name == particleName)
                        {
                            particleIndex = j;
                            break;
                        }
                    }
                    if (particleIndex != -1)
                        projectiles[i].collisionParticleAHIndex = particleIndex;
                    else
                        projectiles[i].collisionParticleAHIndex = 0;

                    // The last line goes straight to float.Parse, so it must be a bare number
                    // without a 'label:' prefix.
                    projectiles[i].removeTimer = float.Parse(reader.ReadLine());
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Computes an axis-aligned box over every vertex of every part of the mesh by copying the
        /// raw vertex bytes and reading each vertex's first three floats as X, Y and Z.
        /// </summary>
        public static BoundingBox GetmeshBB(ModelMesh mesh)
        {
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

            foreach (ModelMeshPart meshPart in mesh.MeshParts)
            {
                #region Get Vertices
                // Vertex Declaration
                int stride = meshPart.VertexStride;
                // NumVertices times the stride gives the byte count for this part alone.
                int vertexBufferSize = meshPart.NumVertices;
                VertexDeclaration vertexDeclaration = meshPart.VertexDeclaration;


                // Get Vertices
                byte[] vertexData = new byte[stride * vertexBufferSize];
                // Reads this part's vertices, from its own first vertex in the mesh vertex buffer.
                mesh.VertexBuffer.GetData(meshPart.StreamOffset + meshPart.BaseVertex * stride, vertexData, 0, vertexData.Length, 1);
                #endregion

                #region Get Max Min Value of all points

                // Determine index of XYZ attributes
                for (int i = 0; i < vertexData.Length; i += stride)
                {
                    // Assumes the position is three 32-bit floats at the very start of each
                    // vertex. For example, with a stride of 32 and 3 vertices, 96 bytes are read
                    // and positions are taken at offsets 0, 32 and 64.
                    float x = BitConverter.ToSingle(vertexData, i + 0);
                    float y = BitConverter.ToSingle(vertexData, i + 4);
                    float z = BitConverter.ToSingle(vertexData, i + 8);

                    // updating min max
                    if (x < min.X)
                        min.X = x;
                    if (x > max.X)
                        max.X = x;

                    if (y < min.Y)
                        min.Y = y;
                    if (y > max.Y)
                        max.Y = y;

                    if (z < min.Z)
                        min.Z = z;
                    if (z > max.Z)
                        max.Z = z;
                }
                #endregion
            }
            // When the mesh has no parts, the box keeps min at MaxValue and max at MinValue.
            return new BoundingBox(min, max);
        }

        /// <summary>
        /// Reads one line and parses the text after its first colon, or the whole line when it has
        /// none; for example 'velocity:12.5' gives 12.5. A missing line makes IndexOf run on null
        /// and throw.
        /// </summary>
        static float convertString(StreamReader reader)
        {
            string line = reader.ReadLine();
            int i = line.IndexOf(":", 0);
            if (i != -1)
            {
                line = line.Remove(0, i + 1);
            }

            return Single.Parse(line);
        }

        /// <summary>
        /// Same colon rule as convertString, but Boolean.Parse accepts only 'true' or 'false' in
        /// any letter case, possibly with surrounding spaces.
        /// </summary>
        static bool convertString2Bool(StreamReader reader)
        {
            string line = reader.ReadLine();
            int i = line.IndexOf(":", 0);
            if (i != -1)
            {
                line = line.Remove(0, i + 1);
            }

            return Boolean.Parse(line);
        }

        /// <summary>
        /// Returns a new facing angle that turns from currentAngle toward the target by at most
        /// turnSpeed radians, taking the shorter way round. For example, at (0,0) facing 0 with
        /// turnSpeed 0.1, a target at (0,1) wants π/2 ≈ 1.571 and the result is 0.1.
        /// </summary>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            // consider this a 2d problem, find the angle needed to
            // face the current position to the target position
            float x = faceThis.X - position.X;
            float y = faceThis.Y - position.Y;
            float desiredAngle = (float)Math.Atan2(y, x);

            // so now we know where we WANT to be facing, 
            // and where we ARE facing...
            // if we're already close to the new angle, just return
            // otherwise we want to turn left or right.
            // How to know representing this as an angle - 
            // we subtract the two angles we have. 
            // The subrtraction tells us how far perpendicular we are
            // from the direction we want to travel right now.
            float difference = WrapAngle(desiredAngle - currentAngle);

            // clamp that between -turnSpeed and turnSpeed and add it to 
            // our current angle, which will tilt it in the direction of
            // the new angle.
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);
            // Wrapping the difference first makes the turn take the short way: with a desired
            // angle of -3.0 and a current angle of 3.0, the raw difference of -6.0 wraps to about
            // 0.283, so the turn goes positive across π instead of nearly a full circle back.
            return WrapAngle(currentAngle + difference);
        }

        /// <summary>
        /// Adds or subtracts 2π until the angle lies between -π and π, both included; for example
        /// 4.0 becomes about -2.283.
        /// </summary>
        public static float WrapAngle(float radians)
        {
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }
            return radians;
        }

        #endregion

        #endregion
    }
}
