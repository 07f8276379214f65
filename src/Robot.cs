using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PhantasmLib
{
    public class Robot
    {
        private float currentHealth;
        private StaticModelAnimator animator;
        private Vector3[] RotationValues;
        private Vector3[] TranslationValues;
        private SM_CustomBoundingBox BoundBox;
        private int RHIndex;

        private int worldID;

        private Matrix world;
                 
        private Vector3 Position;
        private float Root_RotationY;
        private float gaurdianBotRotY;
        private Vector3 Forward;
        private EnemyLookATType lookatType;
        private float lookatValue;

        private ContainmentType viewFrustumContainFlag;
        
        private Matrix[] bonesTrasforms;

        private cParticle[] particleSystem;
        private Projectiles[] projectiles;

        //For World static variables
        static GraphicsDevice DEVICE;
        static ContentManager CONTENT;
        static Effect eff;
        static TextureCube reflectionMap;

        private float AITimer;
        private float AIInterval;
        private bool DoAI;

        public static void staticInit(GraphicsDevice dev, ContentManager Content, bool makeEnvMap)
        {
            DEVICE = dev;
            CONTENT = Content;

            eff = CONTENT.Load<Effect>(@".\Effects\CartoonEffect");

            if (makeEnvMap)
            {
                reflectionMap = Asset_Handler.getCubeTextureFromFilePath(@".\Content\dtrefmap.dds");
            }
            else
            {
                reflectionMap = null;
            }
            
        }

        private string Name;
        public string AIStatus = "idle";
        private string switch2Status = "idle";

        private Vector3 lookAtPosition = Vector3.Zero;
        private float lookatVectorScale = 10.0f;

        private int CurrentAnimation;

        Random rand = new Random();

        private bool DoMeleeCollision = true;

        //Default robot constructor
        public Robot()
        {
            BoundBox = null;
        }

        //Robot constructor with the ID of the robot, the spawn point, the look type and a robot array index
        //The robot array index may not be used effectively
        public Robot(int robotID, Vector3 spwanPoint, string name, EnemyLookATType lookAt, int EnemyArrayIndex)
        {
            RHIndex = Robot_Handler.getIndexFromID(robotID);
            worldID = EnemyArrayIndex;

            int numBones = Robot_Handler.Robots[RHIndex].model.Bones.Count;
            
            animator = new StaticModelAnimator(numBones);

            //Set initial condition varaibles
            Position = spwanPoint;
            Root_RotationY = MathHelper.ToRadians(0.0f);
            Forward = Vector3.Backward;

            RotationValues = new Vector3[numBones];
            TranslationValues = new Vector3[numBones];

            for (int i = 0; i < numBones; i++)
            {
                RotationValues[i] = Vector3.Zero;
                TranslationValues[i] = Vector3.Zero;
            }

            currentHealth = Robot_Handler.Robots[RHIndex].health;

            int numMeshes = Robot_Handler.Robots[RHIndex].model.Meshes.Count;
            BoundingBox[] meshBBs = new BoundingBox[numMeshes];

            //Get bounding boxes of model
            for (int i = 0; i < numMeshes; i++)
            {
                ModelMesh mesh = Robot_Handler.Robots[RHIndex].model.Meshes[i];
                meshBBs[i] = GetmeshBB(mesh);
            }

            // The animation must start before the bones are copied so the robot begins in its idle
            // pose.
            startAnimation("idle", Player.translate);


            BoundBox = new SM_CustomBoundingBox(DEVICE, meshBBs);

            //Initialize bone transforms
            bonesTrasforms = new Matrix[Robot_Handler.Robots[RHIndex].model.Bones.Count];
            Matrix RY = Matrix.CreateRotationY(Root_RotationY);
            world = RY*Matrix.CreateTranslation(Position);

            Robot_Handler.Robots[RHIndex].model.CopyAbsoluteBoneTransformsTo(bonesTrasforms);


            loadParticles();        //Load the number and types of particle systems that are attached to
            loadProjectiles();      //Load the number and types of projectiles that are attached

            Name = name;
            lookatType = lookAt;

            if (lookatType == EnemyLookATType.FinishBoxMinZ)
            {
                // Robots facing a Z side of the end box keep their own X as the fixed coordinate,
                // and those facing an X side keep Z.
                lookatValue = Position.X;
            }
            else if(lookatType == EnemyLookATType.FinishBoxMinX)
            {
                lookatValue = Position.Z;
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxZ)
            {
                lookatValue = Position.X;
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxX )
            {
                lookatValue = Position.Z;
            }
        }

        //loads the bounding box from the mesh's vertices
        private static BoundingBox GetmeshBB(ModelMesh mesh)
        {
            // Starting max at MinValue and min at MaxValue lets the first vertex set both; a mesh
            // with no vertices returns a box whose min is above its max.
            Vector3 max = new Vector3(Single.MinValue, Single.MinValue, Single.MinValue);
            Vector3 min = new Vector3(Single.MaxValue, Single.MaxValue, Single.MaxValue);

            foreach (ModelMeshPart meshPart in mesh.MeshParts)
            {
                int vertexStride = meshPart.VertexStride;
                int numVertices = meshPart.NumVertices;
                VertexDeclaration vd = meshPart.VertexDeclaration;

                // The buffer is sized to this part only, and GetData fills it from this part's
                // first vertex in the mesh's vertex buffer.
                byte[] vertexData = new byte[vertexStride * numVertices];
                mesh.VertexBuffer.GetData(meshPart.StreamOffset + meshPart.BaseVertex * vertexStride, vertexData, 0, vertexData.Length, 1);

                // Steps one whole vertex at a time; with a stride of 32, positions are read at
                // offsets 0, 32, 64 and so on.
                for (int ndx = 0; ndx < vertexData.Length; ndx += vertexStride)
                {
                    // Each vertex is read as three floats at byte offsets 0, 4 and 8, so this only
                    // works when the position is the first element of the vertex declaration.
                    float sx = BitConverter.ToSingle(vertexData, ndx);
                    float sy = BitConverter.ToSingle(vertexData, ndx + 4);
                    float sz = BitConverter.ToSingle(vertexData, ndx + 8);

                    if (sx < min.X)
                    {
                        min.X = sx;
                    }

                    if (sx > max.X)
                    {
                        max.X = sx;
                    }
                    if (sy < min.Y)
                    {
                        min.Y = sy;
                    }

                    if (sy > max.Y)
                    {
                        max.Y = sy;
                    }
                    if (sz < min.Z)
                    {
                        min.Z = sz;
                    }

                    if (sz > max.Z)
                    {
                        max.Z = sz;
                    }
                }
            }

            return new BoundingBox(min, max);
        }

        //loads the projectile objects that are attached to the animation playing on the robot
        private void loadProjectiles()
        {

            int num = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberProjectiles(CurrentAnimation);

            if (num == 0)
            {
                // Animations without projectiles leave the array null, which also makes
                // CollisionDetectionPlayer use melee instead.
                projectiles = null;
            }
            else
            {
                projectiles = new Projectiles[num];
                //Check all the projectile names in the asset handler with the current particle name, if match found set the index
                for (int i = 0; i < num; i++)
                {
                    string projname = Robot_Handler.Robots[RHIndex].RB_Animations.getProjectileName(i, CurrentAnimation);

                    //Get the index of the particle from the assett handler
                    int indexval = -1;
                    for (int j = 0; j < Asset_Handler.numProjectiles; j++)
                    {   
                        //Extract just the particle name from the whole particle file path
                        string fullname = Asset_Handler.projectileFileNames[j];
                        // The folder and extension are stripped, so
                        // ".\Content\Projectiles\Scripts\laser.txt" matches the name "laser".
                        string partname = fullname.Replace(@".\Content\Projectiles\Scripts\", "");
                        partname = partname.Replace(@".txt", "");

                        //retrieve particles
                        if (partname == projname)
                        {
                            indexval = j;
                            break;
                        }
                    }


                    if (indexval != -1)
                    {
                        projectiles[i] = new Projectiles(indexval);
                    }
                    else
                    {
                        // An unknown projectile name falls back to projectile 0.
                        projectiles[i] = new Projectiles(0);    //something to prevent from crashing
                    }
                }
            }
            
        }

        //Loads particle systems that are attached to animation playing on robot
        private void loadParticles()
        {
            int num = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberParticles(CurrentAnimation);

            if (num == 0)
            {
                particleSystem = null;
            }
            else
            {
                particleSystem = new cParticle[num];
            //Check all the particle names in the asset handler with the current particle name, if match found set the index
                for (int i = 0; i < num; i++)
                {
                    string particlename = Robot_Handler.Robots[RHIndex].RB_Animations.getParticleName(i, CurrentAnimation);

                    //Get the index of the particle from the assett handler
                    int indexval = -1;
                    for (int j = 0; j < Asset_Handler.numParticles; j++)
                    {
                        if (Asset_Handler.ParticleSettings[j].Name == particlename)
                        {
                            indexval = j;
                            break;
                        }
                    }


                    if (indexval != -1)
                    {
                        particleSystem[i] = new cParticle(Asset_Handler.ParticleSettings[indexval]);
                    }
                    else
                    {
                        // An unknown particle name falls back to the first particle settings.
                        particleSystem[i] = new cParticle(Asset_Handler.ParticleSettings[0]);    //something to prevent from crashing
                    }
                }
            }
        }

        public void loadSounds()
        {
            int num = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberAttachedSounds(CurrentAnimation);

            for(int i=0; i<num; i++)
            {
                // Each attached sound is stopped and marked not playing, so Update can start it
                // again from the new animation's start marks.
                Sound_Handler.Stop(Robot_Handler.Robots[RHIndex].RB_Animations.getSoundName(i, CurrentAnimation), AudioStopOptions.Immediate, worldID, SoundEmitterType.Robot);
                Robot_Handler.Robots[RHIndex].RB_Animations.setSoundIsPlaying(i, CurrentAnimation, false);
            }
        }

        public void unloadSounds()
        {
            int num = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberAttachedSounds(CurrentAnimation);

            for (int i = 0; i < num; i++)
            {
                // Only sounds marked as playing are stopped.
                if (Robot_Handler.Robots[RHIndex].RB_Animations.getSoundIsPlaying(i, CurrentAnimation) == true)
                {
                    Sound_Handler.Stop(Robot_Handler.Robots[RHIndex].RB_Animations.getSoundName(i, CurrentAnimation), AudioStopOptions.Immediate, worldID, SoundEmitterType.Robot);
                    Robot_Handler.Robots[RHIndex].RB_Animations.setSoundIsPlaying(i, CurrentAnimation, false);
                }
            }
        }

        public int getWorldID()
        {
            return worldID;
        }

        //centre method for the controlling the animation states of the robot, called after every AI update
        public void stateManager()
        {
            // Nothing happens unless a new status was requested, so calling this every frame does
            // not restart the current animation.
            if (switch2Status != AIStatus)
            {
                // AIStatus takes the requested name before it is checked, so an unknown name is
                // still stored as the status.
                AIStatus = switch2Status;
                
                //Check whether the animation name exists
                int newAnimIndex = Robot_Handler.Robots[RHIndex].RB_Animations.checkIFNameExists(AIStatus.ToString());

                if (newAnimIndex != -1)
                {
                    // Sounds are stopped while CurrentAnimation still points at the old animation;
                    // once it changes, the old animation's sounds can no longer be found.
                    unloadSounds();

                    CurrentAnimation = newAnimIndex;
                    animator.startAnimation(Robot_Handler.Robots[RHIndex].RB_Animations.getAnimation(CurrentAnimation));
                    animator.resetAnimation();

                    // Sounds, particles and projectiles are looked up by CurrentAnimation, so they
                    // must be reloaded after it changes.
                    loadSounds();

                    //load particle systems and projectiles
                    loadParticles();
                    loadProjectiles();
                }
                else
                {
                    // An unknown name sends the request back to "idle", and the next call to this
                    // method then switches to the idle animation.
                    switch2Status = "idle"; //switch2Status defaults to "idle"
                }
            }
        }

        //Method for updating the frame by frame changes in the robots
        public bool Update(GameTime gameTime, bool update)
        {
            
            // Turning runs before the update flag is checked, so a robot keeps facing its target
            // even when its animation is not being advanced.
            getLookAtPosition();
            lookAT(lookAtPosition);

            //This flag is false when the robot is dead
            if (update)
            {
                animator.update();

                // Once death has been requested or started, health checks, collision and AI are
                // all skipped, so the death animation cannot be replaced.
                if (switch2Status!="death" && AIStatus != "death")
                {
                    if (currentHealth <= 0)    //Robot has died. Trigger death animation
                    {
                        switch2Status = "death";
                        // Calling stateManager here starts the death animation in the same frame
                        // instead of waiting for the next AI tick.
                        stateManager();    //Call stateManager to control animation parameters, recovery time etc
                    }
                    else
                    {
                        CollisionDetectionPlayer();
                        
                        // TotalMilliseconds is the whole elapsed time, so a frame of 1.2 s adds
                        // 1200.
                        AITimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;        //AI is updated by a random timer

                        // AIInterval starts at 0, so the first updated frame always runs the AI.
                        if (AITimer >= AIInterval)
                        {
                            DoAI = true;
                            AITimer = 0.0f;
                            // Melee damage is re-armed only on each AI tick, so a melee animation
                            // hits the player at most once per interval.
                            DoMeleeCollision = true;
                            AIInterval = GetRandomFloat(Robot_Handler.Robots[RHIndex].AIIntervalLower, Robot_Handler.Robots[RHIndex].AIIntervalUpper);
                        }
                        

                        // For robots that face the player, leaving the current animation's range
                        // forces an AI update at once instead of waiting for the timer.
                        if (lookatType == EnemyLookATType.PlayerPosition)
                        {
                            float dist = Vector3.Distance(Position, Player.translate);

                            //If player is outside the range of the animation playing on the robot, do AI update
                            if (dist > Robot_Handler.Robots[RHIndex].RB_Animations.getRange(CurrentAnimation) ||
                                dist < Robot_Handler.Robots[RHIndex].RB_Animations.getMinRange(CurrentAnimation))
                            {
                                DoAI = true;
                            }
                        }

                        //Do AI update
                        if (DoAI)
                        {
                            AI_Update();
                        }
                    }
                }
                else
                {
                    currentHealth = 0;
                }

                //Return true when the death animation has played out and remove the robot 
                if (animator.AnimEndFlag[0] == true)
                {
                    DoAI = true;
                    if (AIStatus == "death")
                    {
                        // True only when the finished animation is death, which tells the caller
                        // to remove this robot.
                        return true;
                    }
                }

                // The animator's values are read after it updates, and Draw turns them into bone
                // transforms.
                TranslationValues = animator.getTransValues();
                RotationValues = animator.getRotValues();

                //Update particle systems and projectiles
                int numParts = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberParticles(CurrentAnimation);
                
                if (particleSystem != null)
                {
                    // The count comes from the current animation and matches the array built by
                    // loadParticles for that same animation.
                    for (int i = 0; i < numParts; i++)
                    {
                        particleSystem[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds, getBoneTransform(Robot_Handler.Robots[RHIndex].RB_Animations.getParticleBoneattachID(i, CurrentAnimation)));
                    }
                }


                if (projectiles != null)
                {
                    for (int i = 0; i < projectiles.Length; i++)
                    {
                        int indexVal = Robot_Handler.Robots[RHIndex].RB_Animations.getProjectileBoneattachID(i, CurrentAnimation);

                        projectiles[i].Update(gameTime, getBoneTransform(indexVal), Player.translate, animator.getProjectileStartEmission(i));
                    }
                }

                int numSounds = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberAttachedSounds(CurrentAnimation);

                if (numSounds > 0)
                {
                    for (int i = 0; i < numSounds; i++)
                    {
                        string name = Robot_Handler.Robots[RHIndex].RB_Animations.getSoundName(i, CurrentAnimation);

                        // A sound plays once, when the animator marks its start; the playing flag
                        // stops it from restarting every frame until it is cleared.
                        if (name != null && Robot_Handler.Robots[RHIndex].RB_Animations.getSoundIsPlaying(i, CurrentAnimation) == false && animator.getSoundStart(i) == true)
                        {
                            Sound_Handler.Play(name, SoundEmitterType.Robot, worldID);
                            Robot_Handler.Robots[RHIndex].RB_Animations.setSoundIsPlaying(i, CurrentAnimation, true);
                        }
                    }
                }
            }
            // DoAI is cleared on every path that reaches here, so each frame must request AI again
            // by the timer, range or end-of-animation rules.
            DoAI = false;
            return false;
        }

        //Set the scale of the lookAt vector for boxes that the robots lookAt to (level attack boxes, start and end point boxes)
        public void setLookATVectorScale(float scale)
        {
            lookatVectorScale = scale;
        }

        //Method to get the point that the robots move to 
        private void getLookAtPosition()
        {
            if (lookatType == EnemyLookATType.PlayerPosition)
            {
                lookAtPosition = Player.translate;
            }
            else if (lookatType == EnemyLookATType.FinishBoxMinZ)
            {
                // The target sits a fraction of the way toward the end box: with Position.Z = 0,
                // Min.Z = 100 and a scale of 10, z = 10.
                float z = Position.Z + ((SceneBoundingBoxes.LevelEndBox.Min.Z - Position.Z) / lookatVectorScale);
                lookAtPosition = new Vector3(lookatValue, Position.Y, z);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMinX)
            {
                float x = Position.X + ((SceneBoundingBoxes.LevelEndBox.Min.X - Position.X) / lookatVectorScale);
                lookAtPosition = new Vector3(x, Position.Y, lookatValue);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxZ)
            {
                float z = Position.Z + ((SceneBoundingBoxes.LevelEndBox.Max.Z - Position.Z) / lookatVectorScale);
                lookAtPosition = new Vector3(lookatValue, Position.Y, z);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxX)
            {
                float x = Position.X + ((SceneBoundingBoxes.LevelEndBox.Max.X - Position.X) / lookatVectorScale);
                lookAtPosition = new Vector3(x, Position.Y, lookatValue);
            }
        }

        //Manager function for the robots AI. Check the name of the current animation index and check whether the player is in range 
        //and change animation accordingly using a state machine.
        public void AI_Update()
        {
            float dist = Vector3.Distance(Player.translate, Position);
            
            //get ranges
            float[] ranges = Robot_Handler.Robots[RHIndex].RB_Animations.getAllRange();
            float[] minranges = Robot_Handler.Robots[RHIndex].RB_Animations.getAllMinRange();
            int animNum = ranges.Length;
            int newAnimIndex = 0;

            IList<int> possibleAnims = new List<int>();


            //Get animations who's ranges the player is in
            for (int i = 0; i < animNum; i++)
            {
                // The bounds are strict, so a player exactly on a range limit does not count; idle
                // is never chosen here.
                if (dist < ranges[i] && dist > minranges[i] &&  getAnimationName(i) != "idle")
                {
                    possibleAnims.Add(i);
                }
            }

            if (possibleAnims.Count == 0)
            {
                // When no animation fits, idle is used, or animation 0 if this robot has no idle
                // animation.
                int def = getAnimationIndex("idle");
                
                if(def == -1)
                {
                    def = 0;
                }

                possibleAnims.Add(def);
            }

            //Get random value from index array to get the index of next animation
            newAnimIndex = possibleAnims[GetRandomInt(0, possibleAnims.Count)];

            // A new point on the end box is chosen on each AI tick, so robots heading to the exit
            // drift sideways over time.
            changeLookAtPosition();

            switch2Status = Robot_Handler.Robots[RHIndex].RB_Animations.getAnimationNames(newAnimIndex);
            stateManager();
        }
        

        //Method to get a new LookAt position on the perimeter of the level beyond the end point
        public void changeLookAtPosition()
        {
            if (lookatType == EnemyLookATType.FinishBoxMinZ)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.X,
                                                            SceneBoundingBoxes.LevelEndBox.Max.X);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMinX)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.Z,
                                                            SceneBoundingBoxes.LevelEndBox.Max.Z);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxZ)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.X,
                                                            SceneBoundingBoxes.LevelEndBox.Max.X);
            }
            else if (lookatType == EnemyLookATType.FinishBoxMaxX)
            {
                lookatValue = GetRandomFloat(SceneBoundingBoxes.LevelEndBox.Min.Z,
                                                            SceneBoundingBoxes.LevelEndBox.Max.Z);
            }
        }

        //Method to get the rotation to look at the current target
        public void lookAT(Vector3 target)
        {
            //gaurdian bot y rotation turns towards the target
            gaurdianBotRotY = Asset_Handler.TurnToFace(new Vector2(Position.X, Position.Z), new Vector2(target.X, target.Z), gaurdianBotRotY, 0.09f); //track bot rotation
            // The angle is kept between frames because TurnToFace turns at most 0.09 radians from
            // it each call.

            //Now the gaurdian bot rotation must be converted into the model coordinate
            //convert gaurdian bot's rotation value to model's
            setRootRotY(gaurdianBotRotY);

            //rotate gaurdian bot's forward vector towards the target
            Vector2 forwardDirection = new Vector2((float)Math.Cos(gaurdianBotRotY), (float)Math.Sin(gaurdianBotRotY));

            //set the front of the enemy
            setForward(new Vector3(forwardDirection.X, 0.0f, forwardDirection.Y));
        }

        //Set the rotation of the robot's model relative to its velocity vector
        public void setRootRotY(float modelYRot)
        {
            // Converts the facing angle to the model's yaw; with an angle of 0 the forward vector
            // is (1, 0, 0) and a yaw of Pi/2 turns the model's +Z front onto that same vector.
            Root_RotationY = MathHelper.PiOver2 - modelYRot;
        }

        //Set the forward direction of the robot
        public void setForward(Vector3 forwardVector)
        {
            Forward = forwardVector;
        }

        //Public method to start an animation from a given name, also checks whether the name exists
        //Player position passed in to allows calculations on where he was when the animation was last played
        public void startAnimation(string AnimName, Vector3 playerPos)
        {
            int newAnimIndex = Robot_Handler.Robots[RHIndex].RB_Animations.checkIFNameExists(AnimName);

            if (newAnimIndex != -1)
            {
                unloadSounds();

                //Reset animator with new triggered animation
                CurrentAnimation = newAnimIndex;
                animator.resetAnimation();
                animator.startAnimation(Robot_Handler.Robots[RHIndex].RB_Animations.getAnimation(CurrentAnimation));
                loadSounds();
                //load particle systems and projectiles
                loadParticles();
                loadProjectiles();
            }
        }

        //Public method which moves the robot position by a certain value
        public void setPosition(Vector3 increment)
        {
            Position += increment;
        }

        //Public method which moves the robot position by its velocity vector and associated speed
        public void move()
        {
            float speed = Robot_Handler.Robots[RHIndex].RB_Animations.getMovementSpeed(CurrentAnimation);

            if (speed > 0)
            {
                // Speed is applied once per call with no frame time, so movement depends on how
                // often move is called.
                Position += Forward * speed;
            }
        }

        //Bounding box collision handled by the robot's animations
        //Triggers every frame when the animation has hit points
        private void CollisionDetectionPlayer()
        {
            float hp = Robot_Handler.Robots[RHIndex].RB_Animations.getHitPoints(CurrentAnimation);

            if(hp > 0)
            {
                bool hit = false;
                if (projectiles != null)
                {
                    int numproj = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberProjectiles(CurrentAnimation);
                    for (int i = 0; i < numproj; i++)
                    {
                        // Projectile damage is applied on each frame a projectile touches the
                        // player, with no once-per-interval limit.
                        if (projectiles[i].collision(Player.getGlobalBoundingBox()) != -1)
                        {
                            hit = true;
                            break;
                        }
                    }
                }
                else
                {
                    if (DoMeleeCollision)
                    {
                        BoundingBox playerBB = Player.getGlobalBoundingBox();
                        // The player is hit when the boxes touch or the player is inside; it is
                        // not hit when the player merely contains the robot box.
                        ContainmentType contain = BoundBox.globalBB.Contains(playerBB);

                        if (contain == ContainmentType.Contains || contain == ContainmentType.Intersects)
                        {
                            DoMeleeCollision = false;
                            hit = true;
                        }
                    }
                    
                    
                }

                //Update player health
                if (hit)
                {
                    // Damage is passed as a negative amount, so a hit of 20 hit points lowers
                    // player health by 20.
                    Player.setHealth(-hp);
                }
            }
        }

        //Draw method for the robot, sets shader parameters dependant on shader technique, checks viewfrustum containment 
        public void Draw(GameTime gameTime, Matrix View, Matrix Projection, string TechFlag, Vector3 CamPos)
        {
            //Get the bone transforms
            bonesTrasforms = new Matrix[Robot_Handler.Robots[RHIndex].model.Bones.Count];
            Matrix RY = Matrix.CreateRotationY(Root_RotationY);
            world = RY * Matrix.CreateTranslation(Position);

            //Transform bones relative to animations playing
            for (int i = 0; i < Robot_Handler.Robots[RHIndex].model.Bones.Count; i++)
            {
                Vector3 rotate = RotationValues[i];
                // Animation rotations are stored in degrees and converted here.
                rotate.X = MathHelper.ToRadians(rotate.X);
                rotate.Y = MathHelper.ToRadians(rotate.Y);
                rotate.Z = MathHelper.ToRadians(rotate.Z);

                // With XNA's row vectors, the X rotation is applied first, then Y, then Z.
                Matrix rot = Matrix.CreateRotationX(rotate.X) * Matrix.CreateRotationY(rotate.Y) * Matrix.CreateRotationZ(rotate.Z);
                // These transforms are written into the model shared by every robot of this type,
                // so the absolute transforms must be copied out before another robot poses it.
                Robot_Handler.Robots[RHIndex].model.Bones[i].Transform = rot * Matrix.CreateTranslation(TranslationValues[i]) * Robot_Handler.Robots[RHIndex].RB_Animations.getInitialBoneTransform(i);

            }

            Robot_Handler.Robots[RHIndex].model.CopyAbsoluteBoneTransformsTo(bonesTrasforms);

            // The box is moved with the new pose before the frustum test, so the test uses this
            // frame's position.
            BoundBox.Update(bonesTrasforms, Robot_Handler.Robots[RHIndex].meshParentBoneIndex, world);
            //Set the viewFrustum containment flag
            BoundingFrustum frus = new BoundingFrustum(View*Projection);
            viewFrustumContainFlag = frus.Contains(BoundBox.globalBB);


            //Draw method only done when in viewFrustum
            if (viewFrustumContainFlag == ContainmentType.Contains || viewFrustumContainFlag == ContainmentType.Intersects)
            {
                //Set Rendering state of device
                RenderState rs = DEVICE.RenderState;
                rs.AlphaBlendEnable = false;
                rs.AlphaTestEnable = false;
                rs.DepthBufferEnable = true;
                rs.CullMode = CullMode.CullCounterClockwiseFace;
                
                //Set shader pass parameters
                if (TechFlag == "Toon")
                {
                    setToonPassParams();
                }
                else if (TechFlag == "NormalDepth")
                {
                    setDepthPassParams();
                }
                else if (TechFlag == "DirectionalLightSpecular")
                {
                    setSingleDirectionalLightParams();
                }

                eff.Parameters["view_proj_matrix"].SetValue(View * Projection);
                eff.Parameters["EyeLoc"].SetValue(CamPos);

                //texture scrolling
                bool enablescrollflag = false;
                foreach (ModelMesh mesh in Robot_Handler.Robots[RHIndex].model.Meshes)
                {
                    //Only do animations in colour or specular pass
                    if (TechFlag != "NormalDepth")
                    {
                        // A mesh drawn after a scrolling mesh first restores the normal pass
                        // parameters, so the scroll texture does not carry over.
                        if (enablescrollflag)
                        {
                            if (TechFlag == "Toon")
                            {
                                setToonPassParams();
                            }
                            else if (TechFlag == "DirectionalLightSpecular")
                            {
                                setSingleDirectionalLightParams();
                            }
                            enablescrollflag = false;
                        }
                        
                        // Scrolling meshes are picked by the text "scroll" in the mesh name.
                        if (mesh.Name.Contains("scroll"))
                        {
                            setTextureAnimationParams(gameTime);
                            enablescrollflag = true;
                        }
                    }
                    

                    eff.Parameters["World"].SetValue(bonesTrasforms[mesh.ParentBone.Index] * world);
                    mesh.Draw();
                }
            }
        }

        //Draw method for the shadow (Shadows only done in colour and specular passes)
        public void DrawShadow(Matrix View, Matrix Projection)
        {
            //Check whether robot is in the viewFrustum and only do draw in that case
            BoundingFrustum frus = new BoundingFrustum(View*Projection);
            viewFrustumContainFlag = frus.Contains(BoundBox.globalBB);

            // DrawShadow uses the bone transforms and world matrix from the last Draw call, so
            // Draw must run first in each frame.
            Vector3 lightdir = Vector3.Zero;

            if (viewFrustumContainFlag == ContainmentType.Contains || viewFrustumContainFlag == ContainmentType.Intersects)
            {
                //Set lightdir parameter as the direction of the single directional with the highest diffuse
                //If cartoon, do same with point light positions
                if (Graphics_Settings.ShaderTechnique == "Toon")
                {
                    // The shadow in toon mode is cast away from the nearest point light.
                    int nearestLight = Point_Light.getNearestLightID(Position);
                    // With no point light found there is no light to cast the shadow from.
                    if (nearestLight == -1)
                        return;
                    Vector4 ptlightpos = Point_Light.getPosition(nearestLight);
                    lightdir = new Vector3(ptlightpos.X, ptlightpos.Y, ptlightpos.Z) - Position;
                    lightdir = Vector3.Normalize(lightdir);
                }
                else
                {
                    lightdir = Graphics_Settings.LightDir;
                }

                //Create a shadow projection matrix to project the world onto the ground
                Matrix shadowMatrix = Matrix.CreateShadow(lightdir, new Plane(Vector3.Up, -0.05f));

                Matrix shadowWorld = world * shadowMatrix;

                eff.CurrentTechnique = eff.Techniques["Shadow"];
                eff.Parameters["view_proj_matrix"].SetValue(View * Projection);
                eff.Parameters["enableTextureScroll"].SetValue(false);
                eff.Parameters["shadowColor"].SetValue(Graphics_Settings.shadowColor);

                foreach (ModelMesh mesh in Robot_Handler.Robots[RHIndex].model.Meshes)
                {
                    eff.Parameters["World"].SetValue(bonesTrasforms[mesh.ParentBone.Index] * shadowWorld);
                    mesh.Draw();
                }
            }
        }

        //Set shader params for toon pass
        public void setToonPassParams()
        {
            eff.CurrentTechnique = eff.Techniques["Toon"];

            eff.Parameters["lightEnable"].SetValue(true);
            eff.Parameters["amb"].SetValue(Point_Light.getAmbient());
            eff.Parameters["Texture"].SetValue(Robot_Handler.Robots[RHIndex].diffuseTexture);
            // Robots without a glow texture use the shared glow map, so the shader parameter is
            // never left holding another robot's texture.
            if (Robot_Handler.Robots[RHIndex].glowTexture != null)
            {
                eff.Parameters["GlowTexture"].SetValue(Robot_Handler.Robots[RHIndex].glowTexture);
            }
            else
            {
                eff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
            }
            eff.Parameters["enableTextureScroll"].SetValue(false);


            //Toon shader only affected by the closest light position
            int nearptlightID = Point_Light.getNearestLightID(Position);

            // With no point light found, lighting is turned off instead of using a light index of
            // -1.
            if (nearptlightID != -1)
            {
                eff.Parameters["LightPosition"].SetValue(Point_Light.getPosition(nearptlightID));
                eff.Parameters["LightColor"].SetValue(Point_Light.getColor(nearptlightID));
                eff.Parameters["LightAttenuation"].SetValue(Point_Light.getAttenuation(nearptlightID));
            }
            else
            {
                eff.Parameters["lightEnable"].SetValue(false);
            }
        }

        //Set shader params for single directional light specular pass
        public void setSingleDirectionalLightParams()
        {
            eff.CurrentTechnique = eff.Techniques["DirectionalLightSpecular"];


            eff.Parameters["lightEnable"].SetValue(true);

            eff.Parameters["amb"].SetValue(Point_Light.getAmbient());
            eff.Parameters["enableTextureScroll"].SetValue(false);
            

            //Send reflection map to shader
            eff.Parameters["Env_Texture"].SetValue(reflectionMap);


            //Send all texture, light, and matrix information to the effect system
            eff.Parameters["Texture"].SetValue(Robot_Handler.Robots[RHIndex].diffuseTexture);
            eff.Parameters["lightDir1"].SetValue(Graphics_Settings.LightDir);
            eff.Parameters["lightColor1"].SetValue(new Vector4(Graphics_Settings.LightColor, 1.0f));
            
            if (Robot_Handler.Robots[RHIndex].glowTexture != null)
            {
                eff.Parameters["GlowTexture"].SetValue(Robot_Handler.Robots[RHIndex].glowTexture);
            }
            else
            {
                eff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
            }
        }

        //Set shader params for normal depth pass
        public void setDepthPassParams()
        {
            eff.CurrentTechnique = eff.Techniques["NormalDepth"];
        }

        //Set shader params for texture animation pass
        public void setTextureAnimationParams(GameTime gameTime)
        {
            eff.Parameters["Texture"].SetValue(Robot_Handler.Robots[RHIndex].diffScrollTexture);
            // Scrolling is enabled only when the current animation asks for it.
            eff.Parameters["enableTextureScroll"].SetValue(Robot_Handler.Robots[RHIndex].RB_Animations.getTextureAnimation(CurrentAnimation));
            eff.Parameters["uv_Flag"].SetValue(Robot_Handler.Robots[RHIndex].uv_flag);

            eff.Parameters["time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
            eff.Parameters["speed"].SetValue(Robot_Handler.Robots[RHIndex].uv_speed);
            eff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
        }

        //Public get methods
        public bool getViewFrustumContainment()
        {
            if (viewFrustumContainFlag == ContainmentType.Contains || viewFrustumContainFlag == ContainmentType.Intersects)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public Vector3 getPosition()
        {
            return Position;
        }

        public Vector3 getVelocity()
        {
            return Forward * Robot_Handler.Robots[RHIndex].RB_Animations.getMovementSpeed(CurrentAnimation);
        }

        //Get the set health of the robot's class in robot_handler, getCurrentHealth gives the current health of the Robot
        public float getHealth()
        {
            // This is the starting health of the robot type; getCurrentHealth gives what is left.
            return Robot_Handler.Robots[RHIndex].health;
        }
        public float getCurrentHealth()
        {
            return currentHealth;
        }
        public float getRootYRot()
        {
            return Root_RotationY;
        }

        //Method to update the robots health. This is only triggered by a Player Projectile collision with a bounding boax or mesh
        public void setHealth(float increment)
        {
            // Damage is passed as a negative increment.
            currentHealth += increment;
        }

        public float[] getAllAnimationRanges()
        {
            return Robot_Handler.Robots[RHIndex].RB_Animations.getAllRange();
        }
        
        //Get the name of an animation at given index
        public string getAnimationName(int index)
        {
            return Robot_Handler.Robots[RHIndex].RB_Animations.getAnimationNames(index);
        }

        //get index of animation from its name
        public int getAnimationIndex(string name)
        {
            int num = -1;

            for (int i = 0; i < Robot_Handler.Robots[RHIndex].RB_Animations.numAnimations; i++)
            {
                if (Robot_Handler.Robots[RHIndex].RB_Animations.getAnimationNames(i) == name)
                {
                    num = i;
                    break;
                }
            }

            return num;
        }

        //Method to get the global transform of any bone as required, in this implementation its used to attach particles, projectiles and bounding spheres
        public Matrix getBoneTransform(int boneID)
        {
            // A bone ID of -1 means the attachment follows the robot's root.
            if (boneID != -1)
            {
                Vector3 attachTrans = Robot_Handler.Robots[RHIndex].RB_Animations.getAttachTranslation(boneID);
                Vector3 attachRot = Robot_Handler.Robots[RHIndex].RB_Animations.getAttachRotation(boneID);

                Matrix attachmentMatrix = Matrix.CreateRotationX(attachRot.X) * Matrix.CreateRotationY(attachRot.Y) * Matrix.CreateRotationZ(attachRot.Z) *
                                            Matrix.CreateTranslation(attachTrans);

                if (bonesTrasforms != null)
                {
                    // The attachment offset is applied before the bone and then the world
                    // transform.
                    return attachmentMatrix * bonesTrasforms[boneID] * world;
                }
                else
                {
                    return world;
                }
            }
            else
            {
                return world;
            }
        }

        //Get the name of the robot
        public string getName()
        {
            return Name;
        }

        //Method to draw particles attached to the robot
        public void drawParticles(Vector3 camPos)
        {
            if (viewFrustumContainFlag == ContainmentType.Contains || viewFrustumContainFlag == ContainmentType.Intersects)
            {
                float distance = Vector3.Distance(camPos, Position);
                int numPartSystem = Robot_Handler.Robots[RHIndex].RB_Animations.getNumberParticles(CurrentAnimation);

                if (particleSystem != null)
                {
                    for (int i = 0; i < numPartSystem; i++)
                    {
                        particleSystem[i].Draw(distance);
                    }
                }
            }
        }

        //Method to draw projectiles attached to the robot
        public void drawProjectiles(Matrix View, Matrix Projection, Vector3 camPos, float elapsedTime)
        {
            if (viewFrustumContainFlag == ContainmentType.Contains || viewFrustumContainFlag == ContainmentType.Intersects)
            {
                float distance = Vector3.Distance(camPos, Position);

                if (projectiles != null)
                {
                    for (int i = 0; i < projectiles.Length; i++)
                    {
                        projectiles[i].draw(View, Projection, distance);
                    }
                }
            }
        }

        //Get the bounding box of the robot on its current position
        public BoundingBox getGlobalBoundingBox()
        {
            return BoundBox.globalBB;
        }

        //Empty Robot objects from array
        public void unLoadBot()
        {
            // Clears the per-robot arrays; a later Update or Draw on this robot would have nothing
            // to read.
            RotationValues = null;
            TranslationValues = null;
            particleSystem = null;
            projectiles = null;
        }

        //Randmon int generator, and floatr generator between a min and max
        private int GetRandomInt(int min, int max)
        {
            return rand.Next(min, max);
        }
        private float GetRandomFloat(float min, float max)
        {
            // Maps [0, 1) onto [min, max): with min 2, max 5 and 0.5 drawn, the result is 3.5.
            return (float)rand.NextDouble() * (max - min) + min;
        }
    }
}
