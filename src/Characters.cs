/*
 * Drives one skinned-model character, either the player or an enemy: it plays animation clips,
 * attaches per-animation particles, projectiles and sounds to bones, runs a timer-driven enemy AI
 * that picks clips by distance to the player, tests hits against the player, and draws the model
 * with several shader techniques plus a flattened shadow. StaticInt has to run before any
 * character is built, because LoadBoxes and DrawBoundingBox use the static device it stores. Each
 * frame the caller runs one update overload (PlayerUpdate for the player, update for enemies) and
 * then the draw methods, which also refresh the bounding box that hit tests read. Per-animation
 * settings live in the Character_Handler.Characters entry at CHIndex and are chosen by
 * currentAnimationIndex, so every instance made from the same character ID reads and edits the
 * same data. The update methods return true once elapsed time reaches the clip's duration; the
 * enemy overload does so only for a finished death clip.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace PhantasmLib
{ 

    public class Characters
    {
        /// <summary>
        /// Requested state name. StateManager compares it with AIStatus and, when they differ,
        /// starts the lowercased name as an animation; AI_Update and the death check write it, and
        /// setHealth writes "hurt".
        /// </summary>
        private string Switch2Status = "idle";
        /// <summary>
        /// Name of the state whose animation is running. update treats "death" here or in
        /// Switch2Status as final: it skips AI and collision and holds currentHealth at zero.
        /// </summary>
        public string AIStatus = "idle";
        /// <summary>
        /// World matrix handed to AnimPlayer each update. Its Forward vector also carries the
        /// heading between frames for the enemy overloads, and draw, drawShadow and the particle
        /// and projectile draws read its Translation.
        /// </summary>
        private Matrix playerWorld = Matrix.Identity;
        
        /// <summary>
        /// Index passed in at construction and handed to Sound_Handler as the emitter id; a value
        /// of -1 makes loadSounds and unloadSounds stop sounds as the Player emitter type.
        /// </summary>
        private int worldID;

        /// <summary>
        /// Built from the character type's skinning data; it supplies the bone world transforms for
        /// attachments and boxes and the skin transforms for drawing.
        /// </summary>
        private AnimationPlayer AnimPlayer;
        /// <summary>
        /// Index into Character_Handler.Characters, resolved from the character ID; every per-type
        /// lookup in this class goes through it.
        /// </summary>
        private int CHIndex; //leave current animation clip for easy control

        /// <summary>
        /// Clip most recently passed to AnimPlayer.StartClip.
        /// </summary>
        AnimationClip currentClip;
        /// <summary>
        /// Gates the box refresh in drawSimple and the box drawing in DrawBoundingBox; nothing in
        /// this class assigns it after initialization.
        /// </summary>
        private bool makeBoxesFlag = true;
        
        /// <summary>
        /// Index into the type's AnimationName and attachedItems arrays; it selects which particle,
        /// projectile, sound, range, speed and hit-point settings apply right now.
        /// </summary>
        public int currentAnimationIndex;

        /// <summary>
        /// Static, so all instances share it: every draw call uses the view matrix passed to
        /// whichever update ran last.
        /// </summary>
        private static Matrix view;

        /// <summary>
        /// Per-instance generator behind GetRandomInt and GetRandomFloat, used for the AI interval,
        /// the clip choice and the look-at offset.
        /// </summary>
        private Random rand = new Random();
        
        /// <summary>
        /// Built by LoadBoxes from the box script. Its globalBB is refreshed only in draw and
        /// drawSimple, so frustum tests and melee hit tests see the box from the most recent draw.
        /// </summary>
        private CustomBoundingBox BoundBox;
        
        /// <summary>
        /// Number of boxes read from the script; it bounds the box refresh loops in draw and
        /// drawSimple.
        /// </summary>
        private int numBoxes;
        /// <summary>
        /// For each box, the bone whose world transform moves that box when it is refreshed.
        /// </summary>
        private int[] boxBoneID;
        /// <summary>
        /// Local minimum corner of each box as read from the script, before any bone transform.
        /// </summary>
        private Vector3[] BoxMin;
        /// <summary>
        /// Local maximum corner of each box as read from the script.
        /// </summary>
        private Vector3[] BoxMax;

        /// <summary>
        /// Starts at the type's full health and changes only through setHealth, except that update
        /// pins it to zero once the character is dying.
        /// </summary>
        private float currentHealth;
        
        /// <summary>
        /// Heading in radians. lookAT turns it toward the target and turns it into the Forward
        /// vector as (cos, 0, sin).
        /// </summary>
        private float YRot;

        /// <summary>
        /// Time into the current clip. Start frames are multiplied by 1000 and compared with its
        /// milliseconds, and it is reset to zero when a clip starts or reaches its duration.
        /// </summary>
        private TimeSpan elapsedTime;

        /// <summary>
        /// One system per particle entry of the current animation, in the same order, or null when
        /// the animation has none; loadParticles rebuilds it whenever startAnimation runs.
        /// </summary>
        private cParticle[] particleSystem;
        /// <summary>
        /// One projectile per projectile entry of the current animation, in the same order, or null
        /// when there are none; rebuilt by loadProjectiles on each startAnimation.
        /// </summary>
        private Projectiles[] projectiles;

        /// <summary>
        /// Static device set by StaticInt and used for building and drawing the bounding boxes.
        /// </summary>
        private static GraphicsDevice DEVICE;
        /// <summary>
        /// Static content manager stored by StaticInt.
        /// </summary>
        private static ContentManager CONTENT;

        /// <summary>
        /// Character position. The constructor adds the type's Y offset to the spawn point, and
        /// move, setTranslate and the world matrices all read it.
        /// </summary>
        private Vector3 translate;

        /// <summary>
        /// Result of the last frustum test from draw or drawShadow; drawSimple sets it to Contains.
        /// drawParticles and drawProjectiles draw only when it is Contains or Intersects.
        /// </summary>
        private ContainmentType CT;

        /// <summary>
        /// Limits melee to one hit. CollisionDetectionPlayer clears it after a hit, and update sets
        /// it again when the AI timer fires or the player leaves the current clip's range.
        /// </summary>
        private bool DoMeleeCollision = true;

        /// <summary>
        /// Milliseconds gathered since the AI last fired from the timer.
        /// </summary>
        private float AITimer;
        /// <summary>
        /// Random threshold in milliseconds, drawn between the type's lower and upper AI bounds,
        /// that AITimer must reach before AI runs.
        /// </summary>
        private float AIInterval;
        /// <summary>
        /// Request to run AI_Update within the current update call; update clears it before it
        /// returns.
        /// </summary>
        private bool DoAI;

        /// <summary>
        /// Chooses the target: either the player or a point toward one edge of the level's end box.
        /// </summary>
        private EnemyLookATType lookatType;
        private Vector3 lookAtPosition = Vector3.Zero;
        /// <summary>
        /// Divisor applied to the distance to the end-box edge; larger values put the look-at point
        /// closer to the character.
        /// </summary>
        private float lookatVectorScale = 10.0f;
        /// <summary>
        /// Random coordinate across the end box, picked by changeLookAtPosition and used as the
        /// fixed axis of the look-at point.
        /// </summary>
        private float lookatValue;

        private string Name;

        /// <summary>
        /// Angle in degrees that draw turns into the colorMatrix rotation.
        /// </summary>
        private float HUE;

        /// <summary>
        /// Cube map passed as Env_Texture by draw; it is null when StaticInt is called with
        /// makeEnvMap false.
        /// </summary>
        private static TextureCube reflectionMap;

        /// <summary>
        /// replaces the default constructor
        /// here's where all the default statics get initialized.
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="Cont"></param>
        public static void StaticInt(GraphicsDevice dev, ContentManager Cont, bool makeEnvMap) 
        {
            // Set before any constructor runs, because LoadBoxes builds the CustomBoundingBox with
            // DEVICE.
            DEVICE = dev;
            CONTENT = Cont;

            // Loads the cube map through Asset_Handler once for all instances; otherwise the
            // shared map is cleared to null.
            if (makeEnvMap) { reflectionMap = Asset_Handler.getCubeTextureFromFilePath(".\\Content\\dtrefmap.dds"); }
            else { reflectionMap = null; }
        }

        /// <summary>
        /// Leaves every field at its default, with no animation player and no boxes, so update and
        /// draw need an instance built by the other constructor.
        /// </summary>
        public Characters() { }

        /// <summary>
        /// Creates a character from its ID at the given spawn point.
        /// </summary>
        public Characters(int CharID, Vector3 SpwanPoint, String name, float TextureHue, EnemyLookATType lookAt, int enemyArrayIndex)
        {
            
            // Resolved first because every line below indexes the type's data through CHIndex.
            CHIndex = Character_Handler.getIndexFromID(CharID);
            // Stored before startAnimation runs, since the sound stop calls made there pass
            // worldID.
            worldID = enemyArrayIndex;

            // The player needs the type's skinning data so that StartClip can resolve clips from
            // the same set of names.
            AnimPlayer = new AnimationPlayer(Character_Handler.Characters[CHIndex].skinningData);
            // Health begins at the type's maximum; getHealth keeps returning that maximum while
            // this copy goes down.
            currentHealth = Character_Handler.Characters[CHIndex].health;

            //load the box entity which contains the bounding box information
            String fileName = Character_Handler.getScriptNameFromID(CharID);
            // Builds the script path under the skinned-models root; LoadBoxes appends ".txt" to
            // it.
            fileName = Asset_Handler.SkinnedModelsRootFolder + "\\Box Scripts\\" + fileName;
            LoadBoxes(fileName);

            // Example: bounds of 500 and 1500 with NextDouble 0.25 give a first interval of 750
            // ms.
            AIInterval = GetRandomFloat(Character_Handler.Characters[CHIndex].AIIntervalLower, Character_Handler.Characters[CHIndex].AIIntervalUpper);

            // Both states are set to "idle" so that StateManager does not start idle a second time
            // on its first comparison.
            Switch2Status = "idle";
            AIStatus = "idle";
            // Runs while currentAnimationIndex is still 0, so unloadSounds first looks at entry 0;
            // it also reads Player.translate for the projectile target, so the player must already
            // exist.
            startAnimation("idle");
            
            translate = SpwanPoint;
            // Example: a spawn height of 0 with a type Y_offset of 1.2 places the character at Y
            // 1.2.
            translate.Y = translate.Y + Character_Handler.Characters[CHIndex].Y_offset;

            YRot = 0f;

            Name = name;
            HUE = TextureHue;

            // Must be set before changeLookAtPosition, which picks lookatValue according to this
            // type.
            lookatType = lookAt;

            //init the lookAT position
            changeLookAtPosition(); 
        }

        /// <summary>
        /// Reads the box script: the first line is the box count, then ten lines per box give the
        /// bone ID, the min X Y Z, the max X Y Z and a color X Y Z. For example, two boxes take 1 +
        /// 2 × 10 = 21 lines.
        /// </summary>
        public void LoadBoxes(String fileName)
        {
            // Opens the path with ".txt" appended; a missing file or a non-numeric line throws out
            // of the constructor.
            StreamReader Reader = new StreamReader(fileName + ".txt");

            //find out how much boxes there are in the file
            numBoxes = int.Parse(Reader.ReadLine()); 
            //create the arrays for the bounding information;
            boxBoneID = new int[numBoxes];
            // Colors are passed only to the CustomBoundingBox and are not kept in a field.
            Vector3[] boundBoxColors = new Vector3[numBoxes];
            BoxMin = new Vector3[numBoxes];
            BoxMax = new Vector3[numBoxes];
            // Local boxes are handed to CustomBoundingBox; BoxMin and BoxMax keep the same corners
            // as fields.
            BoundingBox[] BoxArray = new BoundingBox[numBoxes];

            // Each pass reads exactly ten lines in a fixed order, so a missing line shifts every
            // value after it.
            for (int index = 0; index < numBoxes; index++)
            {
                boxBoneID[index] = int.Parse(Reader.ReadLine());

                float X = float.Parse(Reader.ReadLine());
                float Y = float.Parse(Reader.ReadLine());
                float Z = float.Parse(Reader.ReadLine());
                BoxMin[index] = new Vector3(X, Y, Z);

                X = float.Parse(Reader.ReadLine());
                Y = float.Parse(Reader.ReadLine());
                Z = float.Parse(Reader.ReadLine());
                BoxMax[index] = new Vector3(X, Y, Z);

                // The box is built from the same corners just stored in BoxMin and BoxMax.
                BoxArray[index] = new BoundingBox(BoxMin[index], BoxMax[index]);


                // The last three lines of each box are its color.
                X = float.Parse(Reader.ReadLine());
                Y = float.Parse(Reader.ReadLine());
                Z = float.Parse(Reader.ReadLine());
                boundBoxColors[index] = new Vector3(X, Y, Z);
            }

            // The reader is closed only on success; if parsing throws, this line is skipped.
            Reader.Close();

            // Requires StaticInt to have set DEVICE.
            BoundBox = new CustomBoundingBox(DEVICE, BoxArray, boundBoxColors);
        }

        /// <summary>
        /// Switches clips. If the name is not found it falls back to "idle", and if that is missing
        /// too, to the type's first animation (index 0). It then rebuilds the particles, aims the
        /// projectiles at the player and resets the sound and projectile flags for the new clip.
        /// </summary>
        public void startAnimation(string AnimationName)
        {
            // Restarting the clip clock makes every start frame of the new clip count from zero.
            elapsedTime = TimeSpan.Zero;
            // Runs before currentAnimationIndex changes, so it stops the sounds of the outgoing
            // clip, not the incoming one.
            unloadSounds();

            // Example: if "attack" is at index 2 of AnimationName, AnimExsists is 2 and becomes
            // currentAnimationIndex.
            int AnimExsists = checkIFAnimationExsists(AnimationName);
            if (AnimExsists != -1)
            {
                currentClip = Character_Handler.Characters[CHIndex].skinningData.AnimationClips[AnimationName];
                AnimPlayer.StartClip(currentClip);
                currentAnimationIndex = AnimExsists;
            }
            else
            {
                // A missing name is replaced by "idle" rather than failing.
                AnimationName = "idle";
                AnimExsists = checkIFAnimationExsists(AnimationName);

                if (AnimExsists != -1)
                {
                    currentClip = Character_Handler.Characters[CHIndex].skinningData.AnimationClips[AnimationName];
                   currentAnimationIndex = AnimExsists;
                }
                else
                {
                    // Last resort: takes the clip named by the first entry in AnimationName.
                    currentClip = Character_Handler.Characters[CHIndex].skinningData.AnimationClips[Character_Handler.Characters[CHIndex].AnimationName[0]];
                    currentAnimationIndex = 0;
                }

                AnimPlayer.StartClip(currentClip);
            }

            // These three run after currentAnimationIndex is set, so they build particles,
            // projectiles and sound state for the new clip.
            loadParticles();
            // This overload always targets the player's current position.
            loadProjectiles(Player.translate);
            loadSounds();

            //clear paticle attached flags
            for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
            {
                // Clears each projectile's fired flag so it can fire once in the new clip.
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = false;
            }
        }

        /// <summary>
        /// Same as the other startAnimation, except that the projectile target is supplied and a
        /// missing name falls back straight to "idle", whose index becomes currentAnimationIndex.
        /// </summary>
        public void startAnimation(string AnimationName, Vector3 projectileTarget)
        {
            // Stops the outgoing clip's sounds while currentAnimationIndex still points at it.
            unloadSounds();
            elapsedTime = TimeSpan.Zero;

            int AnimExsists = checkIFAnimationExsists(AnimationName);
            if (AnimExsists != -1)
            {
                currentClip = Character_Handler.Characters[CHIndex].skinningData.AnimationClips[AnimationName];
                AnimPlayer.StartClip(currentClip);
            }
            else
            {
                AnimationName = "idle";
                AnimExsists = checkIFAnimationExsists(AnimationName);
                currentClip = Character_Handler.Characters[CHIndex].skinningData.AnimationClips[AnimationName];
                AnimPlayer.StartClip(currentClip);

            }
            // Set after either branch, so the index is the found one or idle's.
            currentAnimationIndex = AnimExsists;

            loadParticles();
            // Projectiles are aimed at the supplied point instead of the player.
            loadProjectiles(projectileTarget);
            loadSounds();

            //clear paticle attached flags
            for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
            {
                // Resets fired flags so every projectile of the new clip can fire once.
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = false;
            }
        }

        /// <summary>
        /// goes through the chosen skinned model, reletive by the index, and returns if the animation name given 
        /// exsinds in the chosen skinned model.
        /// </summary>
        /// <param name="AnimName">given animation name</param>
        private int checkIFAnimationExsists(string AnimName)
        {
            // Linear search over the type's animation names; it returns the first matching index,
            // or -1 when no name matches exactly (the match is case-sensitive).
            int AnimationEXISTS = -1;
            for (int index = 0; index < Character_Handler.Characters[CHIndex].numAnimations; index++)
            {
                if (Character_Handler.Characters[CHIndex].AnimationName[index] == AnimName)
                {
                    AnimationEXISTS = index;
                    break;
                }
            }
            return AnimationEXISTS;
        }

        /// <summary>
        /// Getbone for attachments
        /// </summary>
        /// <returns></returns>
        public int getBone2AttachProp()
        {
            // Bone that props are attached to, taken from the character type and not from this
            // instance.
            return Character_Handler.Characters[CHIndex].boneID; 
        }

        public Vector3 getAttachTranslation(int BoneIndex)
        {
            // Offsets are stored per type, so every instance with the same CHIndex shares them.
            return Character_Handler.Characters[CHIndex].boneAttachTranslation[BoneIndex];
        }

        public void setAttachTranslation(int BoneIndex, int axisSelector, float value) 
        {
            // An axisSelector of 0, 1 or 2 writes X, Y or Z; any other value changes nothing.
            // Writing through the array element changes the stored vector in place.
            if (axisSelector == 0) Character_Handler.Characters[CHIndex].boneAttachTranslation[BoneIndex].X = value;
            else if (axisSelector == 1) Character_Handler.Characters[CHIndex].boneAttachTranslation[BoneIndex].Y = value;
            else if (axisSelector == 2) Character_Handler.Characters[CHIndex].boneAttachTranslation[BoneIndex].Z = value;
        }

        public void setAttachRotation(int BoneIndex, int axisSelector, float value)
        {
            // Same axis selection as setAttachTranslation, applied to the rotation offsets that
            // getBoneTransforms turns into rotations about X, Y and Z.
            if (axisSelector == 0) Character_Handler.Characters[CHIndex].boneAttachRotation[BoneIndex].X = value;
            else if (axisSelector == 1) Character_Handler.Characters[CHIndex].boneAttachRotation[BoneIndex].Y = value;
            else if (axisSelector == 2) Character_Handler.Characters[CHIndex].boneAttachRotation[BoneIndex].Z = value;
        }

        public Vector3 getAttachRotation(int BoneIndex)
        {
            // Rotation offsets are in radians, since getBoneTransforms passes them to
            // Matrix.CreateRotation*.
            return Character_Handler.Characters[CHIndex].boneAttachRotation[BoneIndex];
        }

        /// <summary>
        /// Per-frame update for the player. The world matrix is rebuilt from the forward vector fv,
        /// particles and projectiles follow their bones, the clip advances and sounds fire at their
        /// start frames. It returns true on the frame elapsed time reaches the clip duration, after
        /// rearming the projectile flags.
        /// </summary>
        public bool PlayerUpdate(GameTime gameTime, Vector3 fv, Matrix v)
        {
            
            //particles
            if (particleSystem != null)
            {
                // Particle systems update only once the clip clock passes their start frame, and
                // each follows its bone's transform.
                for (int index = 0; index < particleSystem.Length; index++)
                {
                    // Start frames are in seconds: a value of 0.25 starts the system once 250 ms
                    // of the clip have passed.
                    if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index] * 1000f <=
                        elapsedTime.TotalMilliseconds)
                    {
                        particleSystem[index].Update((float)gameTime.ElapsedGameTime.TotalSeconds,
                            getBoneTransforms(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[index]));
                    }
                }
            }

            //Projectiles
            if (projectiles != null)
            {
                for (int index = 0; index < projectiles.Length; index++)
                {
                    // Reads the bone from the per-animation list at the same index as the
                    // projectile.
                    int boneIndex = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[index];
                    Matrix transformMatrix = this.getBoneTransforms(boneIndex);
                    Vector3 targetVector = Player.translate;
                    // Aims half a unit above the player's position.
                    targetVector.Y = targetVector.Y + 0.5f;

                    bool startProjectile = false;

                    //does the bone have to be animated
                    if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[index] * 1000f < elapsedTime.TotalMilliseconds && !Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index])
                    {
                        // Fires at most once per play of the clip; the flag is cleared at clip end
                        // and in startAnimation.
                        startProjectile = true;
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = true;
                    }

                    // Called every frame, even when not starting, so projectiles already in flight
                    // keep moving.
                    projectiles[index].Update(gameTime, transformMatrix, targetVector, startProjectile);


                }
            }
                        
            // Starting from the identity each call means no rotation carries over from earlier
            // frames.
            playerWorld = Matrix.Identity;
            playerWorld.Forward = fv;
            // Right comes from Forward × Up and Up from Right × Forward, so the three axes are at
            // right angles to each other.
            playerWorld.Right = Vector3.Cross(playerWorld.Forward, Vector3.Up);
            playerWorld.Right = Vector3.Normalize(playerWorld.Right);
            playerWorld.Up = Vector3.Cross(playerWorld.Right, playerWorld.Forward);
            playerWorld.Up = Vector3.Normalize(playerWorld.Up);
            // Turns the whole matrix half a turn about Y; for a level forward vector this reverses
            // Forward, Right and the translation in X and Z.
            playerWorld *= Matrix.CreateRotationY(MathHelper.Pi);
            // Translation is zero after the identity start and the turn, so this sets it to
            // translate.
            playerWorld.Translation += translate;

            //update elapsed time
            elapsedTime += gameTime.ElapsedGameTime;
            // The clock moves before the animation; sounds and the end test below use the advanced
            // value.
            AnimPlayer.Update(gameTime.ElapsedGameTime, true, playerWorld);
            // Stored in the shared static view used by every instance's draws.
            view = v;

            //details
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds > 0)
            {
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds; index++)
                {
                    // A sound fires once per play: isPlaying stays set until loadSounds or
                    // unloadSounds clears it.
                    if (!Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index])
                        if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index] * 1000f < elapsedTime.TotalMilliseconds)
                        {
                            // The player's sounds use the Player emitter type with this instance's
                            // worldID.
                            Sound_Handler.Play(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index], SoundEmitterType.Player, worldID);
                            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = true;
                        }
                }
            }

            // Wraps the clip clock to zero and rearms the projectiles; particles and sounds are
            // not reset here.
            if (elapsedTime >= AnimPlayer.CurrentClip.Duration)
            {
                elapsedTime = TimeSpan.Zero;
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
                {
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// this overload is the main update for the enemy character
        /// </summary>
        public bool update(GameTime gameTime, Matrix v, bool update)
        {  
            // Stored in the shared static view before any drawing uses it.
            view = v;
            // Computes the target and then turns toward it, so Forward is set again each frame
            // before the axes below are rebuilt.
            getLookAtPosition();
            lookAT(lookAtPosition);
            
            //calculate world new direction matrices
            playerWorld.Right = Vector3.Cross(playerWorld.Forward, Vector3.Up);
            // Right and Up are built from the Forward just set by lookAT, keeping the axes at
            // right angles.
            playerWorld.Right = Vector3.Normalize(playerWorld.Right);
            playerWorld.Up = Vector3.Cross(playerWorld.Right, playerWorld.Forward);
            playerWorld.Up = Vector3.Normalize(playerWorld.Up);
            playerWorld *= Matrix.CreateRotationY(MathHelper.Pi); //model fix
            // Assigned after the half-turn, so the half-turn does not change where the character
            // stands.
            playerWorld.Translation = translate; 

            #region Update Animation
            
            if (update) //has the animation finished/stuck
            {
                //particles
                if (particleSystem != null)
                {
                    // Same start-frame gate as in PlayerUpdate; it runs only while the animation
                    // advances.
                    for (int index = 0; index < particleSystem.Length; index++)
                    {
                        if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index] * 1000f <=
                            elapsedTime.TotalMilliseconds)
                        {
                            particleSystem[index].Update((float)gameTime.ElapsedGameTime.TotalSeconds,
                                getBoneTransforms(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[index]));
                        }
                    }
                }

                // Once either status is "death", no collision or AI runs again, and the else
                // branch holds health at zero.
                if (AIStatus != "death" && Switch2Status != "death")
                {
                    if (currentHealth <= 0) //then start dying
                    {
                        // Dying bypasses AI: StateManager starts the "death" clip at once.
                        Switch2Status = "death";
                        StateManager();
                    }
                    else
                    {
                        // Runs before the AI decision, so a hit uses the clip that is playing now.
                        CollisionDetectionPlayer();

                        // This uses the whole elapsed time, so a frame longer than a second adds all
                        // of it.
                        AITimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        // Example: with AIInterval 750, three frames of about 16.7 ms leave
                        // AITimer near 50, so AI waits until the total reaches 750.
                        if (AITimer >= AIInterval)
                        {
                            DoAI = true;
                            AITimer = 0;
                            DoMeleeCollision = true;
                            // Each firing draws a new interval, so enemies of the same type drift
                            // out of step.
                            AIInterval = GetRandomFloat(Character_Handler.Characters[CHIndex].AIIntervalLower, Character_Handler.Characters[CHIndex].AIIntervalUpper);
                        }

                        //this is here so if the player goes to far away, or do far inside the enemy, make the enemy AI Update
                        if(lookatType == EnemyLookATType.PlayerPosition)
                        {                            
                            // Only in player-tracking mode: leaving the current clip's range
                            // forces a new choice right away.
                            float distToPlayer = Vector3.Distance(this.translate, Player.translate);
                            // Example: with a clip Range of 8 and minRange of 2, distances of 9 or
                            // 1 force AI at once; a distance of 5 waits for the timer.
                            if ((distToPlayer > Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].Range)
                                || (distToPlayer < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].minRange))
                            {
                                // Rearms melee so the clip chosen next can hit again.
                                DoMeleeCollision = true;
                                this.DoAI = true;
                            }
                        }

                        if (DoAI)
                        {
                            // AI_Update may call startAnimation, which resets elapsedTime and
                            // rebuilds particles and projectiles in the middle of this update.
                            AI_Update();
                        }
                    }
                }

                else
                { currentHealth = 0; }

                //update elapsed time
                elapsedTime += gameTime.ElapsedGameTime;
            }

            //update animation with states;
            if (update)
            {
                // When update is true the pose advances by the frame time.
                AnimPlayer.Update(gameTime.ElapsedGameTime, true, playerWorld);
            }
            else
            {
                // When update is false, a zero step keeps the pose frozen but still applies the
                // new world matrix.
                AnimPlayer.Update(TimeSpan.Zero, true, playerWorld);
            }

            //update the projectiles
            if (projectiles != null)
            {
                // Projectiles update even when the animation is frozen, so shots in flight keep
                // moving.
                for (int index = 0; index < projectiles.Length; index++)
                {
                    int boneIndex = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[index];
                    Matrix transformMatrix = this.getBoneTransforms(boneIndex);
                    Vector3 targetVector = Player.translate;
                    // Targets a point half a unit above the player.
                    targetVector.Y = targetVector.Y + 0.5f;

                    bool startProjectile = false;

                    //does the bone have to be animated
                    if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[index] * 1000f < elapsedTime.TotalMilliseconds && !Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index])
                    {
                        // One launch per projectile per play of the clip, tracked in the type-wide
                        // flag array.
                        startProjectile = true;
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = true;
                    }

                    // The projectile receives its bone's world transform each frame.
                    projectiles[index].Update(gameTime, transformMatrix, targetVector, startProjectile);


                }

            }
            #endregion
                        
            //details
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds > 0)
            {
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds; index++)
                {
                    // A sound plays once after its start frame and is not played again until its
                    // isPlaying flag is cleared.
                    if (!Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index])
                        if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index] * 1000f < elapsedTime.TotalMilliseconds)
                        {
                            // Enemy sounds use the Character emitter type with this enemy's
                            // worldID.
                            Sound_Handler.Play(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index], SoundEmitterType.Character, worldID);
                            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = true;
                        }
                }
            }

            //ending animtion stuff            
            if (elapsedTime >= AnimPlayer.CurrentClip.Duration)
            {                
                // Resets the clip clock and rearms projectiles for the next loop.
                elapsedTime = TimeSpan.Zero;
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
                {
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = false;
                }

                this.DoAI = true;
                // The only true result: the death clip has reached its duration.
                if (AIStatus == "death") { return true; }
            }

            // Clears any AI request so it never carries into the next update call.
            DoAI = false;

            return false;

        }

        /// <summary>
        /// this one has rotation as well
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="v"></param>
        /// <param name="projectileTargetPos"></param>
        /// <param name="rotateSpeed"></param>
        /// <returns></returns>
        public bool update(GameTime gameTime, Matrix v, Vector3 projectileTargetPos, float rotateSpeed)
        {

            //particles
            if (particleSystem != null)
            {
                // Particles in this overload always advance, with no freeze option.
                for (int index = 0; index < particleSystem.Length; index++)
                {
                    if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index] * 1000f <=
                        elapsedTime.TotalMilliseconds)
                    {
                        particleSystem[index].Update((float)gameTime.ElapsedGameTime.TotalSeconds,
                            getBoneTransforms(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[index]));
                    }
                }
            }

            //calculate world new direction matrices
            playerWorld.Right = Vector3.Cross(playerWorld.Forward, Vector3.Up);
            // Forward is not reset in this overload, so the turn below builds up across calls.
            playerWorld.Right = Vector3.Normalize(playerWorld.Right);
            playerWorld.Up = Vector3.Cross(playerWorld.Right, playerWorld.Forward);
            playerWorld.Up = Vector3.Normalize(playerWorld.Up);
            // The world turns by rotateSpeed radians every call, not scaled by frame time: 0.01
            // per call at 60 calls a second is 0.6 radians a second.
            playerWorld *= Matrix.CreateRotationY(rotateSpeed); //model fix
            // Assigning the translation after the turn keeps the character in place while it
            // spins.
            playerWorld.Translation = translate;
            
            //update elapsed time
            elapsedTime += gameTime.ElapsedGameTime;
            // Advances the clip clock and the pose by the frame time.
            AnimPlayer.Update(gameTime.ElapsedGameTime, true, playerWorld);
            view = v;

            //update the projectiles
            if (projectiles != null)
            {
                for (int index = 0; index < projectiles.Length; index++)
                {
                    int boneIndex = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[index];
                    Matrix transformMatrix = this.getBoneTransforms(boneIndex);

                    bool startProjectile = false;

                    //does the bone have to be animated
                    if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[index] * 1000f < elapsedTime.TotalMilliseconds && !Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index])
                    {
                        startProjectile = true;
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = true;
                    }

                    // Projectiles are aimed at the target passed in by the caller rather than at
                    // the player.
                    projectiles[index].Update(gameTime, transformMatrix, projectileTargetPos, startProjectile);


                }
            }
            
            //details
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds > 0)
            {
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds; index++)
                {
                    if (!Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index])
                        if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index] * 1000f < elapsedTime.TotalMilliseconds)
                        {
                            // These sounds use the BackGround emitter type with a fixed id of 1
                            // instead of worldID.
                            Sound_Handler.Play(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index], SoundEmitterType.BackGround, 1);
                            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = true;
                        }
                }
            }

            //ending animtion stuff            
            if (elapsedTime >= AnimPlayer.CurrentClip.Duration)
            {
                // Wraps the clip and rearms the projectile flags, as the other overloads do.
                elapsedTime = TimeSpan.Zero;
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
                {
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = false;
                }
                return true;
            }

            return false;

        }

        /// <summary>
        /// used to determen if the character's attack is hitting the player
        /// </summary>
        private void CollisionDetectionPlayer()
        {
            // A clip with zero or negative HitPoints never damages, so walking or idle clips can
            // keep that at zero.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].HitPoints > 0)
            {
                // At most one hit per call: the loops stop at the first contact.
                bool HitFlag = false;
                if (projectiles != null)
                {
                    for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
                    {
                        // Any projectile returning something other than -1 counts as touching the
                        // player's box.
                        int collide = projectiles[index].collision(Player.getGlobalBoundingBox());
                        if (collide != -1)
                        {
                            HitFlag = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Melee applies only when the current clip has no projectiles, and only while
                    // rearmed.
                    if (DoMeleeCollision)
                    {
                        BoundingBox hitPlayer = Player.getGlobalBoundingBox();
                        // Uses globalBB from the most recent draw, so the box is one frame behind
                        // the pose.
                        ContainmentType collide = BoundBox.globalBB.Contains(hitPlayer);

                        if (collide != ContainmentType.Disjoint)
                        {
                            HitFlag = true;
                            // Disarms melee so one swing cannot hit every frame; update rearms it.
                            DoMeleeCollision = false;
                        }
                    }
                }

                if (HitFlag)
                {
                    // Example: a clip with HitPoints 10 calls Player.setHealth(-10).
                    Player.setHealth(-Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].HitPoints);
                }

            }
        }


        /// <summary>
        /// Affects only the end-box look-at modes; PlayerPosition ignores it.
        /// </summary>
        public void setLookATVectorScale(float scale)
        {
            lookatVectorScale = scale;
        }

        /// <summary>
        /// get look at positon
        /// </summary>
        /// <returns></returns>
        private void getLookAtPosition()
        {
            // PlayerPosition follows the player directly; the four end-box modes aim at a point a
            // fraction of the way toward one edge of the level-end box.
            if (lookatType == EnemyLookATType.PlayerPosition)
            {
                lookAtPosition = Player.translate; ;
            }
            else if (lookatType == EnemyLookATType.FinishBoxMinZ)
            {
                // Example: at Z 0 with the box's Min.Z at 100 and a scale of 10, distZ is 100 and
                // FV is 10, so the target is (lookatValue, Y, 10).
                float distZ = SceneBoundingBoxes.LevelEndBox.Min.Z - this.translate.Z;
                float FV = this.translate.Z + (distZ / lookatVectorScale);
                lookAtPosition = new Vector3(lookatValue, this.translate.Y, FV);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMinX)
            {
                // Same as the Z case along X: the fraction of the distance to Min.X gives X, and
                // the random lookatValue gives Z.
                float distX = SceneBoundingBoxes.LevelEndBox.Min.X - this.translate.X;
                float FV = this.translate.X + (distX / lookatVectorScale);
                lookAtPosition = new Vector3(FV, this.translate.Y, lookatValue);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxZ)
            {
                // Aims toward the box's Max.Z edge, using the random X picked in
                // changeLookAtPosition.
                float distZ = SceneBoundingBoxes.LevelEndBox.Max.Z - this.translate.Z;
                float FV = this.translate.Z + (distZ / lookatVectorScale);
                lookAtPosition = new Vector3(lookatValue, this.translate.Y, FV);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxX)
            {
                // Aims toward the box's Max.X edge, using the random Z picked in
                // changeLookAtPosition.
                float distX = SceneBoundingBoxes.LevelEndBox.Max.X - this.translate.X;
                float FV = this.translate.X + (distX / lookatVectorScale);
                lookAtPosition = new Vector3(FV, this.translate.Y, lookatValue);
            }
            
        }

        /// <summary>
        /// AI Controller
        /// </summary>
        private void AI_Update()
        {
            
            // Distance is measured in full 3D, including height.
            float distToPlayer = Vector3.Distance(Player.translate, this.translate);
            int AnimIndex = 0;

            //Find All animations within range
            List<int> CanPerformList = 
                new List<int>();

            // Loops over attachedItems, assuming its indices match AnimationName, since both are
            // read at the same index.
            for (int index = 0; index < Character_Handler.Characters[this.CHIndex].attachedItems.Length; index++)
            {
                // Both bounds are strict. Example: at distance 5, a clip with minRange 2 and Range
                // 8 qualifies, while one with minRange 6 does not; "idle" is always excluded.
                if (distToPlayer < Character_Handler.Characters[this.CHIndex].attachedItems[index].Range
                    && distToPlayer > Character_Handler.Characters[this.CHIndex].attachedItems[index].minRange
                    && Character_Handler.Characters[this.CHIndex].AnimationName[index] != "idle")
                {
                    CanPerformList.Add(index);
                }
            }

            //randomly select attack from list
            if (CanPerformList.Count == 0)
            {
                // With no clip in range, the character falls back to the idle index, or to index 0
                // if no clip is named "idle".
                int indexOfIidle = -1;
                for(int index = 0; index < Character_Handler.Characters[this.CHIndex].numAnimations; index++)
                {
                    if (Character_Handler.Characters[this.CHIndex].AnimationName[index] == "idle")
                    {indexOfIidle = index;break;}
                }

                if(indexOfIidle == -1)
                {indexOfIidle = 0;}

                CanPerformList.Add(indexOfIidle);
            }

            // Random.Next excludes the upper bound, so the result is a valid list index from 0 to
            // Count - 1.
            int randAnimIndex = GetRandomInt(0, CanPerformList.Count);
            AnimIndex = CanPerformList[randAnimIndex];

            // Each new decision also picks a new random point along the end-box edge.
            changeLookAtPosition(); //change lookat target

            //start animation
            Switch2Status = Character_Handler.Characters[this.CHIndex].AnimationName[AnimIndex];
            // StateManager starts the clip only if its name differs from AIStatus, so the same
            // clip picked again keeps playing without a restart.
            StateManager();
            
        }

        /// <summary>
        /// changes the look at position
        /// </summary>
        public void changeLookAtPosition()
        {

            // For the Z-edge modes the random value is an X inside the box; for the X-edge modes
            // it is a Z. PlayerPosition changes nothing.
            if (lookatType == EnemyLookATType.FinishBoxMinZ)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.X, SceneBoundingBoxes.LevelEndBox.Max.X);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMinX)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.Z, SceneBoundingBoxes.LevelEndBox.Max.Z);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxZ)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.X, SceneBoundingBoxes.LevelEndBox.Max.X);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxX)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.Z, SceneBoundingBoxes.LevelEndBox.Max.Z);
            }
            
        }

        /// <summary>
        /// Turns the charactor to face the target.
        /// </summary>
        public void lookAT(Vector3 target)
        {
            //calculate the new yRot to turn the enemy to face the player
            this.YRot = Asset_Handler.TurnToFace(
                new Vector2(this.translate.X, this.translate.Z),
                new Vector2(target.X, target.Z),
                this.YRot, 0.9f);

            // Example: a YRot of 0 gives the direction (1, 0); a YRot of π/2 gives (0, 1).
            Vector2 directionVector = new Vector2(
                (float)Math.Cos(this.YRot),
                (float)Math.Sin(this.YRot));

            // Forward stays level (Y 0), which keeps the cross products in update from collapsing.
            this.playerWorld.Forward = new Vector3(directionVector.X, 0, directionVector.Y);
        }

        /// <summary>
        /// manages the Status of the enemy using the predefined switch cases, and target switch case
        /// </summary>
        private void StateManager()
        {
            //check if new status
            if (Switch2Status != AIStatus)
            {
                // Lowercases the name because the clip lookup is case-sensitive.
                string status = Switch2Status.ToString();
                status = status.ToLower();

                // startAnimation falls back to idle when the name is not a clip.
                startAnimation(status);

                // Records the state even when startAnimation had to fall back to another clip.
                this.AIStatus = this.Switch2Status;
            }
        }

        /// <summary>
        /// Moves the player by moving the translation vector by the forward vector multiplied by a movespped float
        /// </summary>
        public Vector3 move(Vector3 forwardVector)
        {
            // Uses the current clip's speed; a speed of zero or less leaves the position
            // unchanged.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed > 0)
            {
                // Example: a forward vector of (0, 0, 1) with speed 0.2 moves the character 0.2
                // along Z per call.
                translate += forwardVector * Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed;
            }

            return translate;
        }

        public void move()
        {
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed > 0)
            {
                // After the half-turn in update, a level Forward points opposite the lookAT
                // heading, so subtracting it moves along that heading.
                translate -= playerWorld.Forward * Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed;
            }
        }


        public void setHealth(float increment)
        {
            // Any negative change records "hurt" as the requested state.
            if (increment < 0)
            {
                Switch2Status = "hurt";
            }

            // No clamping: health can drop below zero, and update's death check catches that.
            currentHealth += increment;
        }

        public Matrix getWorld()
        {
            return playerWorld;
        }

        public float getYOffset()
        {
            return Character_Handler.Characters[CHIndex].Y_offset;
        }

        public string getHealthHUDFG()
        {
            return Character_Handler.Characters[CHIndex].HealthhudFG;
        }

        public string getHealthHUDBG()
        {
            return Character_Handler.Characters[CHIndex].HealthhudBG;
        }

        ///<summary>
        ///send the bounding box information to the file for later use
        /// </summary>
        public void save(string FilePath)
        {
            // CreateText overwrites any existing file at the path.
            FileInfo file = new System.IO.FileInfo(FilePath);
            StreamWriter Writer1 = file.CreateText();

            //write the bone information
            for (int index = 0; index < Character_Handler.Characters[CHIndex].NumBones; index++)
            {
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].boneAttachTranslation[index].X);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].boneAttachTranslation[index].Y);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].boneAttachTranslation[index].Z);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].boneAttachRotation[index].X);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].boneAttachRotation[index].Y);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].boneAttachRotation[index].Z);
            }

            // Then, for each animation: the particle count and three lines per particle, the
            // projectile count and three lines per projectile, the sound count and two lines per
            // sound, and finally HitPoints, minRange, Range and MovementSpeed.
            for (int index = 0; index < Character_Handler.Characters[CHIndex].numAnimations; index++)
            {
                int tempNumItems = Character_Handler.Characters[CHIndex].attachedItems[index].numParticles;
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].numParticles);
                for (int count = 0; count < tempNumItems; count++)
                {
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].particleName[count]);
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].ParticleBoneIndex[count]);
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].ParticleStartEmissionFrame[count]);
                }

                tempNumItems = Character_Handler.Characters[CHIndex].attachedItems[index].numProjectiles;
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].numProjectiles);
                for (int count = 0; count < tempNumItems; count++)
                {
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].ProjectileName[count]);
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].ProjectileBoneIndex[count]);
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].ProjectileStartEmissionFrame[count]);
                }

                tempNumItems = Character_Handler.Characters[CHIndex].attachedItems[index].numSounds;
                Writer1.WriteLine(tempNumItems);
                for (int count = 0; count < tempNumItems; count++)
                {
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].soundNames[count]);
                    Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].soundStartFrame[count]);
                }

                // These four lines close each animation's block in a fixed order.
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].HitPoints);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].minRange);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].Range);
                Writer1.WriteLine(Character_Handler.Characters[CHIndex].attachedItems[index].MovementSpeed);
            }

            // Closing flushes the buffered lines to disk.
            Writer1.Close();
            Writer1.Dispose();
        }

        public void saveAnimationDurations(string FilePath)
        {
            FileInfo file = new System.IO.FileInfo(FilePath);
            StreamWriter Writer1 = file.CreateText();

            for (int index = 0; index < Character_Handler.Characters[CHIndex].numAnimations; index++)
            {
                string TempAniName = Character_Handler.Characters[CHIndex].AnimationName[index];
                // Writes one line per clip, as the name, " : ", then the clip's TimeSpan duration.
                Writer1.WriteLine(TempAniName + " : " + Character_Handler.Characters[CHIndex].skinningData.AnimationClips[TempAniName].Duration);
            }

            Writer1.Close();
            Writer1.Dispose();
        }

        /// <summary>
        /// Returns the animation player's current bone world transforms, which already include the
        /// world matrix last passed to Update.
        /// </summary>
        public Matrix[] getWorldTransformations()
        {
            //returns the world transformations each bone currently has with each other
            return AnimPlayer.GetWorldTransforms();

        }

        public CustomBoundingBox getBoundBox()
        {
            //this function exists to access the bounding box and additive transformations the charactor has already
            //stored, for other classes to use in bounding detection, etc...
            return BoundBox;
        }

        public BoundingBox getGlobalBox()
        {
            return BoundBox.globalBB;
        }

        public string[] getBoneNames()
        {
            // The array size comes from the type's NumBones and the names from the skinned model's
            // bone list in index order.
            String[] BoneNames = new String[Character_Handler.Characters[CHIndex].NumBones];

            for (int index = 0; index < Character_Handler.Characters[CHIndex].NumBones; index++)
            {
                BoneNames[index] = Character_Handler.Characters[CHIndex].SkinnedModel.Bones[index].Name;
            }

            return BoneNames;
        }

        /// <summary>
        /// gets the attached objects transforms each other
        /// </summary>
        public Matrix getBoneTransforms(int boneNumber)
        {
            // Transforms come from the last AnimPlayer.Update, so call this after updating for the
            // current frame.
            Matrix[] boneTransforms = AnimPlayer.GetWorldTransforms();

            //additive bone transformations to the models bone that will be used for attachments
            Vector3 boneAttachTranslation = this.getAttachTranslation(boneNumber + 2);
            // The offsets are read at boneNumber + 2 while the world transform is read at
            // boneNumber, so the two arrays are used two entries apart.
            Vector3 boneAttachRotation = this.getAttachRotation(boneNumber + 2);

            //make a transformation matrix with the additive transformations
            Matrix AddMatrix =
                Matrix.CreateRotationX(boneAttachRotation.X)
                * Matrix.CreateRotationY(boneAttachRotation.Y)
                * Matrix.CreateRotationZ(boneAttachRotation.Z)
                * Matrix.CreateTranslation(boneAttachTranslation);

            //take into account the given bone with additive transformations
            return AddMatrix * boneTransforms[boneNumber];
        }

        public void drawSimple(Matrix ProjectionMatrix, String TechName)
        {
            // Skin transforms go to the shader's Bones parameter so the GPU can deform the mesh.
            Matrix[] skinTransforms = AnimPlayer.GetSkinTransforms();
            // Marks the character visible without a frustum test, so particles and projectiles
            // will draw after this call.
            CT = ContainmentType.Contains;

            if (makeBoxesFlag)
            {
                Matrix[] worldTransforms = AnimPlayer.GetWorldTransforms();

                #region BoxUpdate

                for (int boundIndex = 0; boundIndex < numBoxes; boundIndex++)
                {
                    // Moves each box with its bone's world transform; this keeps globalBB current
                    // for hit tests.
                    BoundBox.Update(boundIndex, worldTransforms[boxBoneID[boundIndex]]);
                }

                #endregion

            }

            foreach (ModelMesh mesh in Character_Handler.Characters[CHIndex].SkinnedModel.Meshes)
            {

                foreach (Effect effect in mesh.Effects)
                {
                    // Only the technique named by the caller is set here; no lights or hue are
                    // set.
                    effect.CurrentTechnique = effect.Techniques[TechName];
                    effect.Parameters["Texture"].SetValue(Character_Handler.Characters[CHIndex].TextureSet);
                    effect.Parameters["Bones"].SetValue(skinTransforms);
                    effect.Parameters["Projection"].SetValue(ProjectionMatrix);
                    effect.Parameters["View"].SetValue(view);
                }
                mesh.Draw();
            }
        }

        public int getNumBones()
        {
            return Character_Handler.Characters[CHIndex].NumBones;
        }

        public bool getViewFrustumContainment()
        {
            if (CT != ContainmentType.Disjoint)
            { return true; }
            else { return false; }
        }

        /// <summary>
        /// Draws the skinned model.
        /// </summary>
        public void draw(Matrix ProjectionMatrix, string TechName, Vector3 CamPos)
        {

            // Reads both sets once per draw, so boxes and mesh come from the same pose.
            Matrix[] skinTransforms = AnimPlayer.GetSkinTransforms();
            Matrix[] worldTransforms = AnimPlayer.GetWorldTransforms();
            int boundIndex;

            //first update box
            for (boundIndex = 0; boundIndex < numBoxes; boundIndex++)
            {
                // Boxes refresh before the frustum test so culling uses the current pose.
                BoundBox.Update(boundIndex, worldTransforms[boxBoneID[boundIndex]]);
            }
            
            // Uses the shared view set by the last update.
            BoundingFrustum bf = new BoundingFrustum(view * ProjectionMatrix);
            // Stores the result for getViewFrustumContainment and the particle and projectile
            // draws; the mesh itself is drawn either way.
            this.CT = bf.Contains(BoundBox.globalBB);

            foreach (ModelMesh mesh in Character_Handler.Characters[CHIndex].SkinnedModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    //always true
                    effect.Parameters["View"].SetValue(view);
                    // Camera position for the shader's eye-dependent lighting.
                    effect.Parameters["EyeLoc"].SetValue(CamPos);

                    effect.Parameters["Projection"].SetValue(ProjectionMatrix);

                    effect.Parameters["Texture"].SetValue(Character_Handler.Characters[CHIndex].TextureSet);
                    
                    effect.Parameters["Bones"].SetValue(skinTransforms);
                    // Passes the shared cube map, which is null when StaticInt turned the
                    // environment map off.
                    effect.Parameters["Env_Texture"].SetValue(reflectionMap);

                    // TechName picks one of three setups: "Toon" lights from the two nearest point
                    // lights, "DirectionalLightSpecular" uses the global light and hue, and
                    // anything else uses SkinnedModelTechnique with hue only.
                    if (TechName == "Toon")
                    {   
                        //toon e
                        effect.CurrentTechnique = effect.Techniques[TechName];
                        
                        effect.Parameters["lightEnabled"].SetValue(true);
                        Vector3 playerPos = playerWorld.Translation;
                        // Lights are looked up from the character's world position.
                        int LightID = Point_Light.getNearestLightID(playerPos);
                        Vector3 LightPos = new Vector3(Point_Light.getPosition(LightID).X, Point_Light.getPosition(LightID).Y, Point_Light.getPosition(LightID).Z);
                        Vector3 lightDir = LightPos - playerPos;
                        // Direction points from the character toward the light; normalizing leaves
                        // only the direction.
                        lightDir.Normalize();
                        effect.Parameters["lightDir1"].SetValue(lightDir);
                        Vector4 color = Point_Light.getColor(LightID);
                        effect.Parameters["lightColor1"].SetValue(color);

                        // The second light repeats the same steps with the second-nearest point
                        // light.
                        LightID = Point_Light.getSecondNearestLightID(playerPos);
                        LightPos = new Vector3(Point_Light.getPosition(LightID).X, Point_Light.getPosition(LightID).Y, Point_Light.getPosition(LightID).Z);
                        lightDir = LightPos - playerPos;
                        lightDir.Normalize();
                        effect.Parameters["lightDir2"].SetValue(lightDir);
                        color = Point_Light.getColor(LightID);
                        effect.Parameters["lightColor2"].SetValue(color);
                    }
                    else if (TechName == "DirectionalLightSpecular")
                    {
                        //quack shader
                        effect.CurrentTechnique = effect.Techniques[TechName];
                        // The axis is the normalized (1, 1, 1) vector.
                        Vector3 one = new Vector3(1, 1, 1);
                        one.Normalize();
                        // Example: a HUE of 120 gives a rotation of about 2.094 radians about that
                        // axis.
                        Matrix matrix = Matrix.CreateFromAxisAngle(one, MathHelper.ToRadians(HUE));
                        effect.Parameters["colorMatrix"].SetValue(matrix);

                        // Uses the global light settings instead of point lights.
                        effect.Parameters["lightDir1"].SetValue(Graphics_Settings.LightDir);
                        effect.Parameters["lightColor1"].SetValue(new Vector4(Graphics_Settings.LightColor, 1f));

                        // Falls back to the shared glow map when the type has no specular texture.
                        if (Character_Handler.Characters[CHIndex].SpecularTexture != null)
                        {
                            effect.Parameters["sTexture"].SetValue(Character_Handler.Characters[CHIndex].SpecularTexture);
                        }
                        else
                        {
                            effect.Parameters["sTexture"].SetValue(Asset_Handler.glowMap);
                        }
                    }
                    else
                    {
                        //basic phong technique
                        effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];

                        // Same hue rotation as the specular branch, without setting any light.
                        Vector3 one = new Vector3(1, 1, 1);
                        one.Normalize();
                        Matrix matrix = Matrix.CreateFromAxisAngle(one, MathHelper.ToRadians(HUE));
                        effect.Parameters["colorMatrix"].SetValue(matrix);

                        if (Character_Handler.Characters[CHIndex].SpecularTexture != null)
                        {
                            effect.Parameters["sTexture"].SetValue(Character_Handler.Characters[CHIndex].SpecularTexture);
                        }
                        else
                        {
                            effect.Parameters["sTexture"].SetValue(Asset_Handler.glowMap);
                        }
                    }
                }
                // Every mesh is drawn whatever the frustum result.
                mesh.Draw();
            }
        }


        public void drawShadow(Matrix ProjectionMatrix)
        {

            // Tests the box from the last draw or drawSimple; the box is not refreshed here.
            BoundingFrustum bf = new BoundingFrustum(view * ProjectionMatrix);
            this.CT = bf.Contains(BoundBox.globalBB);

            //is the object visable, the containment check being visable
            //alone will not cause CPU killing, becasue it is passed to static
            //model functions
            if (CT == ContainmentType.Contains || CT == ContainmentType.Intersects)
            {
                // Used to find the nearest point light in Toon mode.
                Vector3 playerPos = playerWorld.Translation;
                Vector3 lightDir = Vector3.Zero;
                float shadowColor = Graphics_Settings.shadowColor;
                // Toon mode casts from the nearest point light; every other mode uses the global
                // light direction.
                if (Graphics_Settings.ShaderTechnique == "Toon")
                { 
                    int LightID = Point_Light.getNearestLightID(playerPos);
                    // With no point light found there is no light to cast the shadow from.
                    if (LightID == -1)
                        return;
                    Vector3 LightPos = new Vector3(Point_Light.getPosition(LightID).X, Point_Light.getPosition(LightID).Y, Point_Light.getPosition(LightID).Z);
                    lightDir = LightPos - playerPos;
                    lightDir.Normalize();
                }
                else
                { lightDir = Graphics_Settings.LightDir; }
                // Plane(Vector3.Up, -0.05) is the plane y = 0.05, so the shadow sits slightly
                // above the ground at y = 0.
                Matrix tempShadowMat = Matrix.CreateShadow(lightDir, new Plane(Vector3.Up, -.05f));

                foreach (ModelMesh mesh in Character_Handler.Characters[CHIndex].SkinnedModel.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        //always true
                        effect.Parameters["View"].SetValue(view);
                        effect.Parameters["Projection"].SetValue(ProjectionMatrix);

                        effect.Parameters["shadowColor"].SetValue(shadowColor);
                        effect.CurrentTechnique = effect.Techniques["Shadow"];
                        // Fetched per effect, so each effect receives its own flattened copy.
                        Matrix[] thenewTransforms = AnimPlayer.GetSkinTransforms();
                        for (int i = 0; i < thenewTransforms.Length; i++)
                        {
                           // Applying the shadow matrix after each skin transform flattens every
                           // vertex onto the plane along the light direction.
                           thenewTransforms[i] = thenewTransforms[i] * tempShadowMat;
                        }

                        effect.Parameters["Bones"].SetValue(thenewTransforms);
                    }
                    mesh.Draw();
                }
            }
        }

        public void drawParticles(Vector3 camPos)
        {
            // Draws only when the last frustum test found the character at least partly in view.
            if (CT == ContainmentType.Contains || CT == ContainmentType.Intersects)
            {
                // The camera distance is passed to each system's Draw.
                float ddist = Vector3.Distance(camPos, playerWorld.Translation);

                // Loops over the per-animation count rather than particleSystem.Length.
                int numParticles = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles;
                if (particleSystem != null)
                {
                    for (int index = 0; index < numParticles; index++)
                    {
                        // A system stays hidden until the clip clock reaches its start frame.
                        if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index] * 1000f <=
                            elapsedTime.TotalMilliseconds)
                        {
                            particleSystem[index].Draw(ddist);
                        }
                    }
                }

            }
        }

        public void drawProjectiles(Vector3 camPos, Matrix Projection)
        {
            if (CT == ContainmentType.Contains || CT == ContainmentType.Intersects)
            {
                // Projectiles draw only when the last frustum test found the character in view,
                // and receive the camera distance.
                float ddist = Vector3.Distance(camPos, playerWorld.Translation);
                if (projectiles != null)
                {
                    for (int index = 0; index < projectiles.Length; index++)
                    {
                        projectiles[index].draw(view, Projection, ddist);
                    }
                }

            }

        }

        public void DrawBoundingBox(Matrix view, Matrix projection, bool GMFLag)
        {
            // Draws with the caller's view and projection, not the shared static view.
            if (makeBoxesFlag)
            {
                BoundBox.draw(DEVICE, view, projection, GMFLag);
            }
        }

        /// <summary>
        /// add and remove particle attachments
        /// </summary>
        public void loadParticles()
        {
            // Builds one system per particle entry of the current animation.
            int numParticles = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles;
            if (numParticles == 0)
            {
                // Null tells the update and draw loops to skip particles.
                particleSystem = null;
            }
            else
            {
                particleSystem = new cParticle[numParticles];
                for (int index = 0; index < numParticles; index++)
                {
                    String tempNAme = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[index];
                    int respectiveParticleIndex = -1;
                    // Finds the settings by exact name among Asset_Handler's particle settings.
                    for (int CD = 0; CD < Asset_Handler.numParticles; CD++)
                    {
                        if (Asset_Handler.ParticleSettings[CD].Name == tempNAme)
                        {
                            respectiveParticleIndex = CD;
                            break;
                        }
                    }

                    if (respectiveParticleIndex != -1)
                    {
                        particleSystem[index] = new cParticle(Asset_Handler.ParticleSettings[respectiveParticleIndex]);
                    }
                    else
                    {
                        // An unknown name falls back to the first particle settings instead of
                        // failing.
                        particleSystem[index] = new cParticle(Asset_Handler.ParticleSettings[0]);
                    }
                }
            }
        }

        public void attachParticle(String particleName, int boneID)
        {
            // Copies the current entries, grows each array by one and appends the new entry;
            // particleSystem keeps its old length until loadParticles runs again.
            String[] tempParName = new string[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];
            int[] tempBoneIndex = new int[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];
            float[] Paritcle_StartFrame = new float[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];

            for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles; index++)
            {
                tempParName[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[index];
                tempBoneIndex[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[index];
                Paritcle_StartFrame[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index];
            }

            // Example: two particles become three, the old ones go back into slots 0 and 1, and
            // the new one goes into slot 2.
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles++;

            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName = new string[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex = new int[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame = new float[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];

            for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles - 1; index++)
            {
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[index] = tempParName[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[index] = tempBoneIndex[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index] = Paritcle_StartFrame[index];
            }

            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles - 1] = boneID;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles - 1] = particleName;
            // New particles start emitting at the clip's start.
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles - 1] = 0;

        }

        public void DetachAllParticles()
        {
            // A count of zero keeps every loop from touching the nulled arrays.
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles = 0;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName = null;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex = null;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame = null;

        }

        public void DetachParticle(int ArrayIndex)
        {
            // Removes one entry and shifts the later ones down. Example: with three particles,
            // removing index 1 keeps old entries 0 and 2 in slots 0 and 1.
            int tempnumParticles = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles;

            if (tempnumParticles > 0)
            {

                String[] tempParName = new string[tempnumParticles];
                int[] tempBoneIndex = new int[tempnumParticles];
                float[] Paritcle_StartFrame = new float[tempnumParticles];

                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles; index++)
                {
                    tempParName[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[index];
                    tempBoneIndex[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[index];
                    Paritcle_StartFrame[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[index];
                }

                // The count drops before the arrays are rebuilt, so the new arrays are one
                // shorter.
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles--;

                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName = new String[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex = new int[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame = new float[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles];

                int Counting = 0;
                // Loops over the old count, skipping ArrayIndex.
                for (int index = 0; index < tempnumParticles; index++)
                {
                    if (index != ArrayIndex)
                    {
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[Counting] = tempParName[index];
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[Counting] = tempBoneIndex[index];
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[Counting] = Paritcle_StartFrame[index];
                        Counting++;
                    }
                }

            }

        }

        public int getNumberParticles()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles;
        }

        public String getParticleName(int arrayIndex)
        {
            // Returns "NULL" when the current clip has no particles.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles != 0)
            {
                return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].particleName[arrayIndex];
            }

            return "NULL";
        }

        public int getParticleBoneattachID(int arrayIndex)
        {

            // Returns -1 when the current clip has no particles.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numParticles != 0)
            {
                return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleBoneIndex[arrayIndex];
            }

            return -1;
        }

        public void setParticleStartEmissionFrame(int ArrayIndex, float startFrame)
        {
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[ArrayIndex] = startFrame;
        }

        public float getParticleStartEmissionFrame(int ArrayIndex)
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ParticleStartEmissionFrame[ArrayIndex];
        }

        /// <summary>
        /// add and remove projectiles
        /// </summary>
        public void loadProjectiles(Vector3 playerPos)
        {
            // Names are matched against the projectile script file names.
            string[] tempStringArray = Asset_Handler.projectileFileNames;

            int numProjectiles = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles;
            if (numProjectiles == 0)
            {
                // Null makes update, collision and draw skip projectiles.
                projectiles = null;
            }
            else
            {
                projectiles = new Projectiles[numProjectiles];
                for (int index = 0; index < numProjectiles; index++)
                {
                    String tempNAme = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[index];
                    int respectiveProjectileIndex = -1;
                    for (int CD = 0; CD < Asset_Handler.numProjectiles; CD++)
                    {
                        // Strips the scripts-folder prefix and the ".txt" extension, so a file at
                        // that prefix plus "X.txt" matches the projectile name "X".
                        String tempString = tempStringArray[CD].Replace(".\\Content\\Projectiles\\Scripts\\", "");
                        tempString = tempString.Replace(".txt", "");
                        if (tempString == tempNAme)
                        {
                            respectiveProjectileIndex = CD;
                            break;
                        }
                    }

                    if (respectiveProjectileIndex != -1)
                    {
                        // Projectiles are built from the matching script index.
                        projectiles[index] = new Projectiles(respectiveProjectileIndex);
                    }
                    else
                    {
                        // An unknown name falls back to script index 0.
                        projectiles[index] = new Projectiles(0);
                    }
                }
            }

        }

        public void attachProjectile(String projectileName, int boneID)
        {
            // Grows the four projectile arrays by one, keeping the existing name, bone, start
            // frame and fired flag of each entry; the live projectiles array changes only when
            // loadProjectiles runs again.
            int numProjectilres = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles;
            string[] The_Names = new string[numProjectilres];
            int[] boneIndexes = new int[numProjectilres];
            float[] emssionFrame = new float[numProjectilres];
            bool[] addedFlags = new bool[numProjectilres];

            for (int index = 0; index < numProjectilres; index++)
            {
                The_Names[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[index];
                boneIndexes[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[index];
                emssionFrame[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[index];
                addedFlags[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index];
            }

            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles++;

            numProjectilres = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName = new string[numProjectilres];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex = new int[numProjectilres];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame = new float[numProjectilres];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag = new bool[numProjectilres];

            for (int index = 0; index < numProjectilres - 1; index++)
            {
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[index] = The_Names[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[index] = boneIndexes[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[index] = emssionFrame[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index] = addedFlags[index];
            }

            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[numProjectilres - 1] = boneID;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[numProjectilres - 1] = projectileName;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[numProjectilres - 1] = 0;
            // A new projectile starts at frame 0 and has not fired yet.
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[numProjectilres - 1] = false;

        }

        public void DetachProjectile(int ArrayIndex)
        {
            // Removes one entry and keeps the order of the rest. Example: with three projectiles,
            // removing index 0 leaves old entries 1 and 2 in slots 0 and 1.
            int tempnumProjectilres = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles;

            if (tempnumProjectilres > 0)
            {

                String[] The_Names = new String[tempnumProjectilres];
                int[] boneIndexes = new int[tempnumProjectilres];
                float[] emssionFrame = new float[tempnumProjectilres];
                bool[] addedFlags = new bool[tempnumProjectilres];


                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles; index++)
                {
                    The_Names[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[index];
                    boneIndexes[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[index];
                    emssionFrame[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[index];
                    addedFlags[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[index];
                }

                // Decrements before rebuilding, so the loop bound below adds one back to cover
                // every old entry.
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles--;

                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName = new String[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex = new int[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame = new float[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag = new bool[Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles];

                int Counting = 0;
                for (int index = 0; index < Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles + 1; index++)
                {
                    if (index != ArrayIndex)
                    {
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[Counting] = The_Names[index];
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[Counting] = boneIndexes[index];
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[Counting] = emssionFrame[index];
                        Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].projectileAddedFlag[Counting] = addedFlags[index];
                        Counting++;
                    }
                }
            }
        }

        public String getProjectileName(int arrayIndex)
        {
            // Returns "NULL" when the current clip has no projectiles.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles != 0)
            {
                return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileName[arrayIndex];
            }

            return "NULL";

        }

        public int getNumberProjectiles()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles;
        }

        public int getProjectileBoneattachID(int arrayIndex)
        {

            // Returns -1 when the current clip has no projectiles.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numProjectiles != 0)
            {
                return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileBoneIndex[arrayIndex];
            }

            return -1;
        }

        public float getProjectileStartEmissionFrame(int arrayIndex)
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[arrayIndex];
        }

        public void setProjectileStartEmissionFrame(int ArrayIndex, float startFrame)
        {
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].ProjectileStartEmissionFrame[ArrayIndex] = startFrame;
        }

        /// <summary>
        /// adding and removing sound attachments
        /// </summary>
        public void loadSounds()
        {

            // Stops every attached sound of the current clip at once and clears its flag, so each
            // can fire again from its start frame.
            int numberAttachedSounds = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;

            for (int index = 0; index < numberAttachedSounds; index++)
            {
                SoundEmitterType sType = SoundEmitterType.Character;
                // A worldID of -1 means the player's sounds, so they are stopped as the Player
                // emitter type.
                if (worldID == -1) { sType = SoundEmitterType.Player; }

                Sound_Handler.Stop(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index],
                    AudioStopOptions.Immediate, worldID, sType);
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = false;
            }

        }

        public void unloadSounds()
        {
            // Stops only sounds marked as playing, so sounds that never started cause no Stop
            // call.
            int numberAttachedSounds = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;

            for (int index = 0; index < numberAttachedSounds; index++)
            {
                if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index])
                {
                    SoundEmitterType sType = SoundEmitterType.Character;
                    if (worldID == -1) { sType = SoundEmitterType.Player; }

                    Sound_Handler.Stop(Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index],
                        AudioStopOptions.Immediate, worldID, sType);
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = false;
                }
            }
        }

        public int getWorldID()
        {
            return worldID;
        }

        public void attachSound(String soundName)
        {

            // Appends one sound starting at frame 0; the rebuild also clears every existing
            // isPlaying flag.
            int tempnumDetailsAddOns = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;
            String[] tempNames = new string[tempnumDetailsAddOns];
            float[] tempStartFrame = new float[tempnumDetailsAddOns];

            for (int index = 0; index < tempnumDetailsAddOns; index++)
            {
                tempNames[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index];
                tempStartFrame[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index];
            }

            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds++;

            tempnumDetailsAddOns = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames = new string[tempnumDetailsAddOns];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame = new float[tempnumDetailsAddOns];
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying = new bool[tempnumDetailsAddOns];

            for (int index = 0; index < tempnumDetailsAddOns - 1; index++)
            {
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index] = tempNames[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index] = tempStartFrame[index];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = false;
            }

            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[tempnumDetailsAddOns - 1] = soundName;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[tempnumDetailsAddOns - 1] = 0;
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[tempnumDetailsAddOns - 1] = false;
        }

        public void detachSound()
        {
            // Always removes the last sound. Example: with three sounds, entries 0 and 1 remain
            // along with their playing flags.
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds > 0)
            {
                int tempnumDetailsAddOns = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;
                String[] tempNames = new String[tempnumDetailsAddOns];
                float[] tempStartFrame = new float[tempnumDetailsAddOns];
                bool[] tempIsPlaying = new bool[tempnumDetailsAddOns];

                for (int index = 0; index < tempnumDetailsAddOns; index++)
                {
                    tempNames[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index];
                    tempStartFrame[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index];
                    tempIsPlaying[index] = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index];
                }

                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds--;

                tempnumDetailsAddOns = Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames = new String[tempnumDetailsAddOns];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame = new float[tempnumDetailsAddOns];
                Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying = new bool[tempnumDetailsAddOns];

                for (int index = 0; index < tempnumDetailsAddOns; index++)
                {
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[index] = tempNames[index];
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[index] = tempStartFrame[index];
                    Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].isPlaying[index] = tempIsPlaying[index];
                }
            }
        }

        public Vector3 setTranslate(Vector3 trans)
        {
            // Adds to the position rather than replacing it: (1, 0, 0) added to (5, 0, 2) gives
            // (6, 0, 2).
            translate += trans;
            return translate;
        }

        public Vector3 getPosition()
        {
            return translate;
        }

        public Vector3 getVelocity()
        {
            // Forward scaled by the current clip's movement speed; after the half-turn this
            // Forward points opposite the direction move() travels.
            return playerWorld.Forward * Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed;
        }

        public int getNumberAttachedSounds()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds;
        }

        public String getSoundName(int ArrayIndex)
        {
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds != 0)
            {
                return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundNames[ArrayIndex];
            }

            return "NULL";
        }

        public float getSoundStartFrame(int ArrayIndex)
        {
            if (Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].numSounds != 0)
            {
                return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[ArrayIndex];
            }

            // Returns -1 when the current clip has no sounds.
            return -1;
        }

        public void setSoundStartFrame(int ArrayIndex, float startFrame)
        {
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].soundStartFrame[ArrayIndex] = startFrame;
        }

        public float getRange()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].Range;
        }

        public float getRange(int AnimationIndex)
        {
            return Character_Handler.Characters[CHIndex].attachedItems[AnimationIndex].Range;
        }

        public float[] getAllRange()
        {
            // Builds one value per animation, in AnimationName order.
            float[] returnedArray = new float[Character_Handler.Characters[CHIndex].numAnimations];
            for (int index = 0; index < Character_Handler.Characters[CHIndex].numAnimations; index++)
            {
                returnedArray[index] = Character_Handler.Characters[CHIndex].attachedItems[index].Range;
            }

            return returnedArray;
        }

        public float getMinRange()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].minRange;
        }

        public float getMinRange(int AnimationIndex)
        {
            return Character_Handler.Characters[CHIndex].attachedItems[AnimationIndex].minRange;
        }

        public float[] getAllMinRange()
        {
            // Same shape as getAllRange, holding the lower bound of each clip.
            float[] returnedArray = new float[Character_Handler.Characters[CHIndex].numAnimations];
            for (int index = 0; index < Character_Handler.Characters[CHIndex].numAnimations; index++)
            {
                returnedArray[index] = Character_Handler.Characters[CHIndex].attachedItems[index].minRange;
            }

            return returnedArray;
        }

        public void setRange(float range)
        {
            // Changes the range for every instance of this type, since it is stored per type.
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].Range = range;
        }

        public void setMinRange(float range)
        {
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].minRange = range;
        }

        public float getMovementSpeed(int AnimationIdex)
        {
            return Character_Handler.Characters[CHIndex].attachedItems[AnimationIdex].MovementSpeed;
        }

        public float getMovementSpeed()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed;
        }

        public void setMovementSpeed(float moveSpeed)
        {
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].MovementSpeed = moveSpeed;
        }

        public void setHitPoints(float value)
        {
            Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].HitPoints = value;
        }

        public float getHitPoints(int AnimationIndex)
        {
            return Character_Handler.Characters[CHIndex].attachedItems[AnimationIndex].HitPoints;
        }

        public float getHitPoints()
        {
            return Character_Handler.Characters[CHIndex].attachedItems[currentAnimationIndex].HitPoints;
        }

        public string getName()
        {
            return Name;
        }

        public void setHUE(float hue)
        {
            HUE = hue;
        }

        public int getNumberAnimations()
        {
            return Character_Handler.Characters[CHIndex].numAnimations;
        }

        public String getAnimationName(int AnimIndex)
        {
            return Character_Handler.Characters[CHIndex].AnimationName[AnimIndex];
        }

        public float getHealth()
        {
            // Returns the type's full health; getCurrentHealth returns this instance's remaining
            // health.
            return Character_Handler.Characters[CHIndex].health;
        }

        public float getCurrentHealth()
        {
            return currentHealth;
        }

        private int GetRandomInt(int min, int max)
        {
            // Random.Next excludes max: GetRandomInt(0, 3) returns 0, 1 or 2.
            return rand.Next(min, max);
        }

        private float GetRandomFloat(float min, float max)
        {
            // Scales NextDouble from [0, 1) onto [min, max): min 2 and max 6 with 0.5 give 4.
            return (float)rand.NextDouble() * (max - min) + min;
        }
        

    }
}
