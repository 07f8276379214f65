using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace PhantasmLib
{
    public class level_model
    {
        //Model ID for final level engine use
        public int ModelID;

        //World ID for strict fast collision detection and pick detection
        public int WorldID;

        //Relief Effect
        private static Effect reliefEff;

        //Translation Matrix for model position
        public Vector3 Position;

        //Rotation matrix for model roll, pitch, and yaw
        private Vector3 RootRotationValues;

        //The projection Matrix
        private static Matrix projection;

        //A view matrix
        private static Matrix view;

        //Bounding frustum for frustum culling
        private static BoundingFrustum BF;

        //Bounding box around the whole mesh
        private BoundingBox boundBox;

        //Mesh data
        private int[] meshParentBoneIndex;

        //Indicates if the mesh view frustum contain state.
        private ContainmentType viewFrustumContainFlag;

        //Packet array ref
        private int AHModelPacketNumber;

        //Model array ref
        private int AHModelModelArrayRef;

        //SLAM flag
        public bool SLAMFlag = false;

        //Light flag
        public bool lightEnabled = true;

        //LightID
        public int lightID;

        //Doonce flag
        private bool doOnce = true;

        //AI Status chack
        private String AIStatus = "idle";

        //Switch to AI status
        private String switch2Status = "idle";

        //Current animation number
        private int CurrentAnimation;

        //Animations
        private RigidBodyAnimations RB_Animations;

        //Animator
        private StaticModelAnimator animator;

        //Rotation Values
        private Vector3[] RotationValues;

        //Translation Values
        private Vector3[] TranslationValues;

        //Particle Systems
        private cParticle[] particleSystem;

        //The projectile systems
        private Projectiles[] projectiles;

        //The number of bones
        private int NumBones;

        //Possible fixed bone transforms
        private Matrix[] transforms;

        //World Transform
        private Matrix world;

        /////////////////////////////////
        ///Class Default Constructor  ///
        /////////////////////////////////
        public level_model()
        {

        }


        /////////////////////////////////
        ///Class Constructor          ///
        /////////////////////////////////
        public level_model(GraphicsDevice dev, ContentManager cont, Matrix proj, int iModelID, int iWorldID, Vector3 Pos, Vector3 InitRot, int inLightID)
        {
            //Assign the projection and the eye position
            projection = proj;

            //Assign the relief effect to this class
            reliefEff = Asset_Handler.cartoonEffect;

            //Loop over asset handler model package array
            for (int w=0; w<Asset_Handler.NumModelPackets; w++)
            {
                //If you find the proper model ID assign internal data to packet number and array ref
                if (Asset_Handler.ModelPackets[w].ModelID == iModelID){
                // If no packet matches, these fields keep their defaults, and packet 0 and model 0
                // are used below.
                ModelID = iModelID;
                WorldID = iWorldID;
                AHModelPacketNumber = w;
                AHModelModelArrayRef = Asset_Handler.ModelPackets[w].ModelArrayRef;
                NumBones = Asset_Handler.LevelModels[AHModelModelArrayRef].Bones.Count;
                break;
                }
            }

            //Copy the bone trasforms
            transforms = new Matrix[Asset_Handler.LevelModels[AHModelModelArrayRef].Bones.Count];
            // These are the relative bone transforms. DrawModel overwrites the array with absolute
            // ones each frame.
            Asset_Handler.LevelModels[AHModelModelArrayRef].CopyBoneTransformsTo(transforms);

            //If there is an animation file load the animations
            if (Asset_Handler.ModelPackets[AHModelPacketNumber].animationFilePath != null)
            {
                // Animation, particles and projectiles exist only when the packet names an
                // animation file. Otherwise animator stays null, and update, collision and effect
                // drawing all skip this model.
                RB_Animations = new RigidBodyAnimations(NumBones, Asset_Handler.ModelPackets[AHModelPacketNumber].animationFilePath);

                //Set up readers for the frames
                RotationValues = new Vector3[NumBones];
                TranslationValues = new Vector3[NumBones];
                for (int x = 0; x < NumBones; x++)
                {
                    RotationValues[x] = Vector3.Zero;
                    TranslationValues[x] = Vector3.Zero;
                }

                //Create a new animator class
                animator = new StaticModelAnimator(NumBones);
                // Without an "idle" animation CurrentAnimation stays 0 until update picks one by
                // range. The particle and projectile lists are loaded for the animation started.
                startAnimation("idle");

                //Load the particle systems
                loadParticles();

                //Load the projectiles systems
                loadProjectiles(Player.translate);
                SLAMFlag = true;
            }
            else
            {
                RB_Animations = null;
                animator = null;
                RotationValues = null;
                TranslationValues = null;
                meshParentBoneIndex = null;
            }

            //Store the light ID
            lightID = inLightID;

            //Position in world
            Position = Pos;
            RootRotationValues = InitRot;

            //Make the bounding box
            makeBoundingBox(dev);
        }
        /// <summary>
        /// Loads the necessary projectiles
        /// </summary>
        /// <param name="playerPos"></param>
        private void loadProjectiles(Vector3 playerPos)
        {
            //How many projectiles does this model have
            int numProjectiles = RB_Animations.getNumberProjectiles(CurrentAnimation);

            //If zero return
            if (numProjectiles == 0)
            {
                // A null array means no projectiles for this animation. Update and draw both test
                // for it.
                projectiles = null;
                return;
            }
            //Allocate a projectile array
            projectiles = new Projectiles[numProjectiles];

            //Loop over the number of projectiles
            for (int q = 0; q < numProjectiles; q++)
            {
                //Get the projectile name
                String projectName = RB_Animations.getProjectileName(q, CurrentAnimation);

                //Find the projectile in the list of loaded scripts
                int projectID = -1;
                for (int r = 0; r < Asset_Handler.numProjectiles; r++)
                {
                    String referenceName = Asset_Handler.projectileFileNames[r];
                    // ".\Content\Projectiles\Scripts\fire.txt" becomes "fire", which is then
                    // compared with the name in the animation file.
                    String modfName = referenceName.Replace("/", "\\").Replace(".\\Content\\Projectiles\\Scripts\\", "");
                    modfName = modfName.Replace(".txt", "");
                    if (modfName == projectName)
                    {
                        projectID = r;
                        break;

                    }
                }

                //If we found a projectile system
                if (projectID != -1)
                {
                    projectiles[q] = new Projectiles(projectID);
                }
                else
                {
                    // An unknown name falls back to system 0, so every slot holds an object and
                    // later loops need no null checks.
                    projectiles[q] = new Projectiles(0);
                }
            }
        }
        /// <summary>
        /// Loads the lists of particle systems from the list read from the animation file
        /// </summary>
        private void loadParticles()
        {
            //Get the number of particle systems this model/animation is using
            int numParticles = RB_Animations.getNumberParticles(CurrentAnimation);

            //See if we need to allocate
            if (numParticles == 0)
            {
                particleSystem = null;
                return;
            }

            //Debug dummy
            ParticleSystemSettings tempSettings = new ParticleSystemSettings();

            //If so allocate the array of particle systems
            particleSystem = new cParticle[numParticles];

            //Loop over the number of particles
            for (int u = 0; u < numParticles; u++)
            {
                //Get the particle name
                String particleName = RB_Animations.getParticleName(u, CurrentAnimation);
                int particleID = -1;

                //Run over the list of particle system names and find a match
                for (int v = 0; v < Asset_Handler.numParticles; v++)
                {
                    if (Asset_Handler.ParticleSettings[v].Name == particleName)
                    {
                        particleID = v;
                        break;
                    }
                }

                //If we found the component, the particle ID will not equal -1
                if (particleID != -1)
                {
                    particleSystem[u] = new cParticle(particleID);
                }
                else
                {
                    // An unknown particle name falls back to settings entry 0 for the same reason.
                    particleSystem[u] = new cParticle(0);
                }
            }
        }

        /// <summary>
        /// Creates a bounding box around the model using the bounding boxes around the meshs
        /// </summary>
        /// <param name="dev"></param>
        private void makeBoundingBox(GraphicsDevice dev)
        {
            //The total number of meshes
            int totalMeshes = Asset_Handler.LevelModels[AHModelModelArrayRef].Meshes.Count;
            BoundingBox[] meshBB = new BoundingBox[totalMeshes];
            Vector3[][] meshBBcorners = new Vector3[totalMeshes][];

            //***One bounding box per mesh**
            for (int m = 0; m < totalMeshes; m++)
            {

                //Make the mesh bounding box that will collide with attack/player and env
                meshBB[m] = GetmeshBB(Asset_Handler.LevelModels[AHModelModelArrayRef].Meshes[m]);
                meshBBcorners[m] = meshBB[m].GetCorners();

                //***Update shaders so mesh draw correctly***

                ModelMesh mesh = Asset_Handler.LevelModels[AHModelModelArrayRef].Meshes[m];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Every part of the shared model is given the single static relief effect, so
                    // all instances of that model draw through one effect whose parameters are set
                    // per draw.
                    part.Effect = reliefEff;
                }
            }


            // Create initial variables to hold min and max xyz values for the mesh parts

            {
                //Perform Bounding box transform
                {
                    //Loop over the meshs
                    for (int m = 0; m < meshBB.Length; m++)
                    {
                        //Loop over the corners
                        for (int c = 0; c < meshBBcorners[m].Length; c++)
                        {
                            //Do transform
                            meshBBcorners[m][c] = Vector3.Transform(meshBBcorners[m][c], Matrix.CreateRotationX(RootRotationValues.X) * Matrix.CreateRotationY(RootRotationValues.Y) * Matrix.CreateRotationZ(RootRotationValues.Z) * Matrix.CreateTranslation(Position));
                        }
                    }

                    //Now run over these and make the global bounding box


                    {
                        {
                            {
                                float minX = Single.MaxValue, minY = Single.MaxValue, minZ = Single.MaxValue, maxX = Single.MinValue, maxY = Single.MinValue, maxZ = Single.MinValue;
                                {
                                    //For all mesh corners, find the max and min
                                    for (int m = 0; m < meshBB.Length; m++)
                                    {
                                        for (int c = 0; c < meshBBcorners[m].Length; c++)
                                        {
                                            if (minX > meshBBcorners[m][c].X)
                                                minX = meshBBcorners[m][c].X;

                                            if (minY > meshBBcorners[m][c].Y)
                                                minY = meshBBcorners[m][c].Y;

                                            if (minZ > meshBBcorners[m][c].Z)
                                                minZ = meshBBcorners[m][c].Z;

                                            if (maxX < meshBBcorners[m][c].X)
                                                maxX = meshBBcorners[m][c].X;

                                            if (maxY < meshBBcorners[m][c].Y)
                                                maxY = meshBBcorners[m][c].Y;

                                            if (maxZ < meshBBcorners[m][c].Z)
                                                maxZ = meshBBcorners[m][c].Z;

                                        }
                                    }

                                    Vector3 max = new Vector3(maxX, maxY, maxZ);

                                    Vector3 min = new Vector3(minX, minY, minZ);

                                    boundBox = new BoundingBox(min, max);

                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        ///     Starts the current animation
        /// </summary>
        public void startCurrentAnimation()
        {
            animator.startAnimation(RB_Animations.getAnimation(CurrentAnimation));
            animator.resetAnimation();
        }

        /// <summary>
        ///     Starts an animation
        /// </summary>
        /// <param name="AnimName">Animation name</param>
        /// <returns></returns>
        public int startAnimation(string AnimName)
        {
            int AnimNum = RB_Animations.checkIFNameExists(AnimName);
            if (AnimNum != -1)
            {
                CurrentAnimation = AnimNum;
                animator.startAnimation(RB_Animations.getAnimation(CurrentAnimation));
                animator.resetAnimation();
            }
            return AnimNum;
        }

        /// <summary>
        /// Gets the bouding box around a mesh within a model
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        static BoundingBox GetmeshBB(ModelMesh mesh)
        {
            //Init max and min
            Vector3 max = new Vector3(Single.MinValue, Single.MinValue, Single.MinValue);
            // The box starts inverted, so the first vertex sets both extremes. A part with no
            // vertices would leave min above max.
            Vector3 min = new Vector3(Single.MaxValue, Single.MaxValue, Single.MaxValue);
            int stride, size, arrayLength;
            Byte[] buffer;
            int i;
            float x, y, z;

                //loop over mesh parts
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // The vertex stride is used as the step, and x, y and z are read as three
                    // floats at the start of each vertex. This assumes the position element sits
                    // at offset 0.
                    stride = meshPart.VertexStride;
                    size = meshPart.NumVertices;
                    VertexDeclaration declaration = meshPart.VertexDeclaration;

                    //Get the vertex buffer
                    buffer = new Byte[stride * size];
                    // The read starts at this part's first vertex in the mesh's vertex buffer and
                    // takes stride × NumVertices bytes.
                    mesh.VertexBuffer.GetData(meshPart.StreamOffset + meshPart.BaseVertex * stride, buffer, 0, buffer.Length, 1);

                    //Length of the vertex data
                    arrayLength = buffer.Length;

                    //Run over the vertices
                    for (i = 0; i < arrayLength;)
                    {
                        //find x, y, and z in vertex buffer
                        x = BitConverter.ToSingle(buffer, i);
                        // With a stride of 32, vertex 2 starts at byte 64, y is read at 68 and z
                        // at 72.
                        y = BitConverter.ToSingle(buffer, i + 4);
                        z = BitConverter.ToSingle(buffer, i + 8);

                        //Compare max and min to each other, update as needed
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

                        //Update by incremeting i by stride
                        i += stride;

                    }
                }

                //Make the bounding box and return!
                return new BoundingBox(min, max);
        }


        /// <summary>
        ///     Seprates the player from the bounding box
        /// </summary>
        /// <param name="PlayerBoudingBox">Player bounding box reference</param>
        public void seperatePlayer(BoundingBox PlayerBoudingBox)
        {
            // Only one axis is corrected per call, with Z tested before X and Y never adjusted.
            // The push is the overlap depth, taken toward the box face nearest the overlapping
            // player edge.
            Vector3 translate = Vector3.Zero;
            //Performs tests to see if collision in a direction
            //If true, move player

            if (PlayerBoudingBox.Min.Z > boundBox.Min.Z && PlayerBoudingBox.Min.Z < boundBox.Max.Z)
                translate.Z = boundBox.Max.Z - PlayerBoudingBox.Min.Z;
            else if (PlayerBoudingBox.Max.Z > boundBox.Min.Z && PlayerBoudingBox.Max.Z < boundBox.Max.Z)
                translate.Z = boundBox.Min.Z - PlayerBoudingBox.Max.Z;
            else if (PlayerBoudingBox.Min.X > boundBox.Min.X && PlayerBoudingBox.Min.X < boundBox.Max.X)
                translate.X = boundBox.Max.X - PlayerBoudingBox.Min.X;
            else if (PlayerBoudingBox.Max.X > boundBox.Min.X && PlayerBoudingBox.Max.X < boundBox.Max.X)
                translate.X = boundBox.Min.X - PlayerBoudingBox.Max.X;


            // A zero translate is still passed when no test matches.
            Player.SetTraslate(translate);
        }

        /// <summary>
        ///     Update the frustum and view matrix, this lets the model know the camera has changed
        /// </summary>
        /// <param name="viewInput">New view matrix</param>
        public static void update(Matrix viewInput)
        {
            view = viewInput;
            // The frustum is rebuilt from the shared static view and projection. This must run
            // before any DrawModel call, because BF is used there and is shared by every instance.
            BF = new BoundingFrustum(view * projection);
        }

        /// <summary>
        ///     This method checks if there needs to be a swith of animaitons
        /// </summary>
        public void stateManager()
        {
            //Change of status flag
            if (switch2Status != AIStatus)
            {
                // AIStatus is committed before the lookup. If no animation carries that name,
                // switch2Status falls back to "idle", so the next call switches to idle when idle
                // exists.
                AIStatus = switch2Status;

                // The particle and projectile lists are rebuilt only when the animation actually
                // changes, because their counts and names are per animation.
                int NextAnimation = RB_Animations.checkIFNameExists(AIStatus.ToString());
                if (NextAnimation != -1)
                {
                    //New animation found

                    //Change the current animation
                    CurrentAnimation = NextAnimation;

                    //Change the animator
                    animator.startAnimation(RB_Animations.getAnimation(NextAnimation));
                    animator.resetAnimation();

                    //Load new particles
                    loadParticles();

                    //Load the projectiles
                    loadProjectiles(Player.translate);
                }
                else
                {
                    //No new animation found
                    switch2Status = "idle";
                }
            }
        }
        /// <summary>
        /// Updates the internal AI state of the model
        /// 
        /// </summary>
        /// <param name="gameTime">Current game time</param>
        /// <returns></returns>
        public Boolean update(GameTime gameTime)
        {
            //Perform animation updates if the bounding box is in the view frustum
            if ((viewFrustumContainFlag == ContainmentType.Contains) || (viewFrustumContainFlag == ContainmentType.Intersects))
            {
                //If the model has a animation director...
                if (animator != null)
                {
                    animator.update();

                    
                    // Once "death" is requested or active, distance no longer picks the animation,
                    // so the death animation is never replaced.
                    if (AIStatus != "death" && switch2Status != "death")
                    {
                        //Update the distance to the player
                        float DistanceToPlayer = Vector3.Distance(Player.translate, Position);

                        //Get the radii from the ai animation file
                        float[] AllRanges = RB_Animations.getAllRange();
                        // This picks the smallest range that is still larger than the player's
                        // distance, and the animation at that index. With ranges {50, 20, 10} and
                        // a distance of 15, range 20 at index 1 wins. With a distance of 60 no
                        // range qualifies, so index 0 is kept.
                        float minimumDistance = Single.MaxValue;
                        int animationNum = 0;
                        //Find the closest
                        for (int m = 0; m < AllRanges.Length; m++)
                        {
                            //Keep track of the closest
                            if (DistanceToPlayer < AllRanges[m] && minimumDistance > AllRanges[m])
                            {
                                minimumDistance = AllRanges[m];
                                animationNum = m;
                            }
                        }
                        // This only requests the switch. stateManager below performs it, so the
                        // animation, particles and projectiles change in the same frame.
                        switch2Status = RB_Animations.getAnimationNames(animationNum);
                    }

                    stateManager();

                    // These are read after stateManager, so a switch made this frame is already
                    // reflected in the bone values that DrawModel will use.
                    TranslationValues = animator.getTransValues();
                    RotationValues = animator.getRotValues();

                    //stop the animation if it is a death animation and complete
                    if (AIStatus == "death" && animator.AnimEndFlag[0] == true)
                    {
                        // A true return tells the caller the death animation has finished.
                        // Particles and projectiles are not updated on that frame.
                        return true;
                    }

                    //Get updated particles and update
                    if (particleSystem != null)
                    {
                        for (int m = 0; m < particleSystem.Length; m++)
                        {
                            particleSystem[m].Update((float)gameTime.ElapsedGameTime.TotalSeconds, getBoneTransform(RB_Animations.getParticleBoneattachID(m, CurrentAnimation)));
                        }
                    }

                    //Run over projectiles and update the projectiles
                    if (projectiles != null)
                    {
                        //Run over each projectile system
                        for (int q = 0; q < projectiles.Length; q++)
                        {
                            //Get the bone ID to attach the projectile to
                            int boneID = RB_Animations.getProjectileBoneattachID(q, CurrentAnimation);

                            //Run an update on that particular system
                            projectiles[q].Update(gameTime, getBoneTransform(boneID), Player.translate, animator.getProjectileStartEmission(q));
                        }
                    }
                }
            }
            return false;
        }

        public Boolean CollisionDetectionPlayer()
        {
            Boolean reload = false;

            //Perform animation updates if the bounding box is in the view frustum
            if ((viewFrustumContainFlag == ContainmentType.Contains) || (viewFrustumContainFlag == ContainmentType.Intersects))
            {
                //If the model has a animation director...
                if (animator != null)
                {
                    //Check if this model damages the player
                    float hitPoint = RB_Animations.getHitPoints(CurrentAnimation);

                    //Get the player bounding box
                    BoundingBox PlayerBoudingBox = Player.getGlobalBoundingBox();

                    //Perform the collision detection between the model bounding box and the player
                    ContainmentType Player_EnemyBB_CollisionFlag = boundBox.Contains(PlayerBoudingBox);

                    //If there was hit detection....
                    if (Player_EnemyBB_CollisionFlag != ContainmentType.Disjoint)
                    {
                        //A tackle kills the model
                        if (Player.playerStatus == PlayerAnimStatus.Tackle)
                        {
                            // A tackle only requests death. The transition happens in the next
                            // stateManager call.
                            switch2Status = "death";
                        }

                        // A model that is dying, or about to, no longer pushes the player.
                        if (AIStatus != "death" && switch2Status != "death")
                        {

                            seperatePlayer(PlayerBoudingBox);
                        }
                        //Some flag to indicate collision
                        reload = true;
                    }

                    //Check damaging collision
                    //As this requires deeper collision detection start it here
                    if (hitPoint > 0.0f)
                    {
                        //Perform collision check
                        Boolean Hit = false;

                        //Run over projectiles and check them against the player
                        if (projectiles != null)
                        {
                            // The loop bound comes from the current animation. It matches
                            // projectiles.Length only while the array was built for that same
                            // animation.
                            int numProj = RB_Animations.getNumberProjectiles(CurrentAnimation);
                            //Run over each projectile system
                            for (int q = 0; q < numProj; q++)
                            {
                                //Check collision (-1 will mean no collision)
                                if (projectiles[q].collision(Player.getGlobalBoundingBox()) != -1)
                                {
                                    //Flag a hit
                                    Hit = true;
                                    break;
                                }
                            }
                        }
                        else if ((Player_EnemyBB_CollisionFlag != ContainmentType.Disjoint))
                        {
                            Hit = true;
                            reload = true;
                        }

                        //If the player was hit state it
                        if (Hit)
                        {
                            //Do damage!
                            Player.setHealth(-hitPoint);
                        }

                    }

                    //cancel reload while the model is dying
                    if (reload && AIStatus == "death")
                    {
                        // A dying model never reports a collision.
                        reload = false;
                    }
                }
            }
            return reload;
        }

        /// <summary>
        /// This method gets a bone transform by specifying the bone ID
        /// </summary>
        /// <param name="boneID"></param>
        /// <returns></returns>
        public Matrix getBoneTransform(int boneID)
        {
            //If the given bone ID is actually a bone....
            if (boneID != -1)
            {
                //Get the bone transform from the animation
                Vector3 attTranslate = RB_Animations.getAttachTranslation(boneID);
                Vector3 attRot = RB_Animations.getAttachRotation(boneID);
                Matrix attTransform = Matrix.CreateRotationX(attRot.X) * Matrix.CreateRotationY(attRot.Y) * Matrix.CreateRotationZ(attRot.Z) * Matrix.CreateTranslation(attTranslate);

                //Attack this bone transform onto the child bone
                if (transforms != null)
                {
                    // This is the attachment offset, then the bone's absolute transform from the
                    // last draw, then the model world.
                    return attTransform * transforms[boneID] * world;
                }
                else
                {
                    return world;
                }
            }
            // A bone ID of -1 means the effect is attached to the model root.
            return world;
        }
        /// <summary>
        /// This method draws the model based upon user selected technique
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="EffectName"></param>
        /// <param name="CamPos"></param>
        /// <param name="dev"></param>
        /// <returns></returns>
        public bool DrawModel(GameTime gameTime, String EffectName, Vector3 CamPos, GraphicsDevice dev)
        {
            //World Matrix is static model root transform
            world = Matrix.CreateRotationX(RootRotationValues.X) * Matrix.CreateRotationY(RootRotationValues.Y) * Matrix.CreateRotationZ(RootRotationValues.Z) * Matrix.CreateTranslation(Position);

            //If the model has a animation director...
            if (animator != null)
            {
                //loop n bones for animation
                for (int x = 0; x < Asset_Handler.LevelModels[AHModelModelArrayRef].Bones.Count; x++)
                {
                    //Create roll pitch yaw
                    Vector3 uRotationvalues;

                    // The animator supplies degrees, so the values are converted to radians before
                    // the matrices are built.
                    uRotationvalues = RotationValues[x];
                    uRotationvalues.X = MathHelper.ToRadians(uRotationvalues.X);
                    uRotationvalues.Y = MathHelper.ToRadians(uRotationvalues.Y);
                    uRotationvalues.Z = MathHelper.ToRadians(uRotationvalues.Z);
                    Matrix rotation = Matrix.CreateRotationX(uRotationvalues.X) * Matrix.CreateRotationY(uRotationvalues.Y) * Matrix.CreateRotationZ(uRotationvalues.Z); //A rotation matrix is never constant    

                    //produce final transform
                    Asset_Handler.LevelModels[AHModelModelArrayRef].Bones[x].Transform = rotation * (Matrix.CreateTranslation(TranslationValues[x])) * RB_Animations.getInitialBoneTransform(x);
                }
            }

            //get the transforms after you override them with animation values
            Asset_Handler.LevelModels[AHModelModelArrayRef].CopyAbsoluteBoneTransformsTo(transforms);

            //Perform the frustum bouding box test used by the model update function
            viewFrustumContainFlag = BF.Contains(boundBox);

            //Perform animation and mesh updates if the bounding box is in the view frustum
            if ((viewFrustumContainFlag == ContainmentType.Contains) || (viewFrustumContainFlag == ContainmentType.Intersects))
            {
                //Set up the technique properties to for all meshes
                reliefEff.Parameters["view_proj_matrix"].SetValue(view * projection);
                reliefEff.Parameters["EyeLoc"].SetValue(CamPos);
                // The "Selected" technique gets no extra parameters here. An unrecognised name
                // keeps whatever technique was last set on the shared effect.
                if (EffectName == "Toon")
                {
                    setToonPassParams();
                }
                else if (EffectName == "Textured")
                {
                    setTexturedPassParams();
                }
                else if (EffectName == "NormalDepth")
                {
                    setDepthPassParams();
                }
                else if (EffectName == "DirectionalLightSpecular")
                {
                    setSingleDirectionalLightParams();
                }
                else if (EffectName == "Selected")
                {
                    reliefEff.CurrentTechnique = reliefEff.Techniques["Selected"];
                }

                //Loop over the meshes
                bool ConfigReset = false;
                for (int m = 0; m < Asset_Handler.LevelModels[AHModelModelArrayRef].Meshes.Count; m++)
                {
                    //Get the current mesh
                    ModelMesh mesh = Asset_Handler.LevelModels[AHModelModelArrayRef].Meshes[m];
                    ///////////////////////
                    ///Mesh Animations  ///
                    ///////////////////////

                    //Only Perform Scroll for this effect
                    if (EffectName != "NormalDepth")
                    {
                        //Reset the states changed by the previous mesh
                        if (ConfigReset)
                        {
                            // The state changed by a previous "scroll" or "alp" mesh is undone
                            // before the next mesh, and the base parameters are set again.
                            RenderState configure = dev.RenderState;
                            configure.AlphaBlendEnable = false;
                            configure.AlphaTestEnable = false;
                            if (EffectName == "Toon")
                            {
                                setToonPassParams();
                            }
                            else if (EffectName == "DirectionalLightSpecular")
                            {
                                setSingleDirectionalLightParams();
                            }
                            else if (EffectName == "Textured")
                            {
                                setTexturedPassParams();
                            }
                            ConfigReset = false;
                        }

                        ////////////////////////////
                        ////MESH PROPERTY SWITCH////
                        ////////////////////////////
                        //Mesh Name dictates static texture scroll
                        if (mesh.Name.Contains("scroll"))
                        {
                            setTextureAnimationParams(gameTime);
                            ConfigReset = true;

                        }

                        //Mesh name dictates alpha blending
                        if (mesh.Name.Contains("alp"))
                        {
                            setAlphaBlendParams(dev);
                            ConfigReset = true;
                        }
                    }


                    ///////////////////////
                    ///Draw all meshes  ///
                    ///////////////////////
                    //Compute world transform
                    reliefEff.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index]*world);

                    //Only draw non alpha blend meshes in normal detpth
                    bool drawMesh = true;
                    if (EffectName == "NormalDepth")
                    {
                        // Alpha-blended meshes are left out of the depth pass.
                        if (mesh.Name.Contains("alp"))
                        {
                            drawMesh = false;
                           
                        }
                    }

                    if (drawMesh)
                    {
                        mesh.Draw();
                    }
                    // Blending is turned off after every mesh, so it never carries over to other
                    // models.
                    dev.RenderState.AlphaBlendEnable = false;
                    dev.RenderState.AlphaTestEnable = false;
                    
                }

                // The return value is true only when the model was inside the frustum and drawn.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the bounding box for the model
        /// </summary>
        /// <param name="dev"></param>
        public void drawBoundingBOx(GraphicsDevice dev)
        {
            //Perform animation updates if the bounding box is in the view frustum
            if ((viewFrustumContainFlag == ContainmentType.Contains) || (viewFrustumContainFlag == ContainmentType.Intersects))
            {
                if (animator != null)
                {
                    DrawCube(dev, view, projection, boundBox.GetCorners());
                }
            }
        }

        public void drawParticles(Vector3 camPos, GameTime gameTime)
        {
            //If the model has a animation director...
            if (animator != null)
            {
                //Find the distance from the camera
                float distanceFromCamera = Vector3.Distance(camPos, Position);
                // The count comes from the current animation, and the loop assumes particleSystem
                // was built for it.
                int numParticles = RB_Animations.getNumberParticles(CurrentAnimation);

                //Draw the list of particle systems
                if (particleSystem != null)
                {
                    for (int m = 0; m < numParticles; m++)
                    {
                        particleSystem[m].Draw(distanceFromCamera);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the list of projectile systems attached to this model
        /// </summary>
        /// <param name="View"></param>
        /// <param name="Projection"></param>
        /// <param name="dev"></param>
        /// <param name="camPos"></param>
        public void drawProjectiles(Matrix View, Matrix Projection, GraphicsDevice dev, Vector3 camPos, float elapsedTime)
        {
            //If the model has a animation director...
            if (animator != null)
            {
                //Grab this one for sorting
                float distanceFromCamera = Vector3.Distance(camPos, Position);

                //Run over projectiles and draw the projectiles
                if (projectiles != null)
                {
                    for (int q = 0; q < projectiles.Length; q++)
                    {
                        projectiles[q].draw(View, Projection, distanceFromCamera);
                    }
                }
            }
        }
        //Effect properties for mesh Animations
        void setTextureAnimationParams(GameTime gameTime)
        {

            // Scrolling meshes use the _dt texture set rather than the _d set used by the other
            // passes.
            reliefEff.Parameters["Texture"].SetValue(Asset_Handler.LevelTextures[Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_dt]);
            reliefEff.Parameters["enableTextureScroll"].SetValue(true);

            //How slides the texture
            reliefEff.Parameters["uv_Flag"].SetValue(Asset_Handler.ModelPackets[AHModelPacketNumber].uvFlag);

            //Amount of time allows for acceleration
            reliefEff.Parameters["time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);

            //Scroll speed
            reliefEff.Parameters["speed"].SetValue(Asset_Handler.ModelPackets[AHModelPacketNumber].scrollSpeed);

            //Glowamap checker
            int specID = Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_st;
            // -1 means the packet has no glow texture, and the shared default glow map is used
            // instead.
            if (specID != -1)
            {
                reliefEff.Parameters["GlowTexture"].SetValue(Asset_Handler.LevelTextures[specID]);

            }
            else
            {
                reliefEff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
            }
        }
        //AlphaBlend mesh properties
        public void setAlphaBlendParams(GraphicsDevice dev)
        {
            //Set the state variables for the device
            RenderState configure = dev.RenderState;
            configure.AlphaBlendEnable = true;
            configure.AlphaTestEnable = true;

            //rAlpha Blend meshes are alway pure color
            reliefEff.Parameters["lightEnable"].SetValue(false);
        }

        //Sets technique params for single direction light with texture
        void setTexturedPassParams()
        {
            reliefEff.CurrentTechnique = reliefEff.Techniques["Textured"];
            reliefEff.Parameters["view_proj_matrix"].SetValue(view * projection);
            reliefEff.Parameters["Texture"].SetValue(Asset_Handler.LevelTextures[Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_d]);
            reliefEff.Parameters["enableTextureScroll"].SetValue(false);
            reliefEff.Parameters["lightEnable"].SetValue(false);
        }

        //Sets pass paramaners for toon
        void setToonPassParams()
        {
            reliefEff.CurrentTechnique = reliefEff.Techniques["Toon"];
            reliefEff.Parameters["lightEnable"].SetValue(lightEnabled);
            reliefEff.Parameters["view_proj_matrix"].SetValue(view * projection);
            reliefEff.Parameters["amb"].SetValue(Point_Light.getAmbient());
            reliefEff.Parameters["Texture"].SetValue(Asset_Handler.LevelTextures[Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_d]);

            //Set the specular power
            int specID = Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_s;
            if (specID != -1)
            {
                reliefEff.Parameters["GlowTexture"].SetValue(Asset_Handler.LevelTextures[specID]);
            }
            else
            {
                reliefEff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
            }

            reliefEff.Parameters["enableTextureScroll"].SetValue(false);

            //Set the lighting effects
            if (lightID != -1)
            {
                reliefEff.Parameters["LightPosition"].SetValue(Point_Light.getPosition(lightID));
                reliefEff.Parameters["LightColor"].SetValue(Point_Light.getColor(lightID));
                reliefEff.Parameters["LightAttenuation"].SetValue(Point_Light.getAttenuation(lightID));
            }
            else
            {
                reliefEff.Parameters["lightEnable"].SetValue(false);
            }
        }



        public void setSingleDirectionalLightParams()
        {
            reliefEff.CurrentTechnique = reliefEff.Techniques["DirectionalLight"];
            reliefEff.Parameters["lightEnable"].SetValue(true);
            reliefEff.Parameters["amb"].SetValue(Point_Light.getAmbient());
            reliefEff.Parameters["enableTextureScroll"].SetValue(false);
            reliefEff.Parameters["lightDir1"].SetValue(Graphics_Settings.LightDir);
            reliefEff.Parameters["lightColor1"].SetValue(new Vector4(Graphics_Settings.LightColor, 1.0f));
            reliefEff.Parameters["Texture"].SetValue(Asset_Handler.LevelTextures[Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_d]);
            int specID = Asset_Handler.ModelPackets[AHModelPacketNumber].TextureSetArrayRef_s;

        }

        //Sets the params for the depth pass
        public void setDepthPassParams()
        {
            reliefEff.CurrentTechnique = reliefEff.Techniques["NormalDepth"];
        }
        /// <summary>
        /// This function copies all objects to this level_model class from some other level model
        /// </summary>
        /// <param name="toCopy">The model to copy</param>
        public void copyObject(level_model toCopy)
        {
            //Copy these directly
            ModelID = toCopy.ModelID;
            WorldID = toCopy.WorldID;
            Position = toCopy.Position;
            RootRotationValues = toCopy.RootRotationValues;
            viewFrustumContainFlag = toCopy.viewFrustumContainFlag;
            AHModelPacketNumber = toCopy.AHModelPacketNumber;
            AHModelModelArrayRef = toCopy.AHModelModelArrayRef;
            // Each copy gets its own transforms array. RB_Animations, animator, particleSystem and
            // projectiles are the same objects as the source's, so updating one instance advances
            // the other.
            transforms = new Matrix[Asset_Handler.LevelModels[AHModelModelArrayRef].Bones.Count];
            Asset_Handler.LevelModels[AHModelModelArrayRef].CopyBoneTransformsTo(transforms);
            meshParentBoneIndex = toCopy.meshParentBoneIndex;
            lightEnabled = toCopy.lightEnabled;
            lightID = toCopy.lightID;
            doOnce = toCopy.doOnce;
            NumBones = toCopy.NumBones;
            AIStatus = toCopy.AIStatus;
            switch2Status = toCopy.switch2Status;
            CurrentAnimation = toCopy.CurrentAnimation;

            //Copy the animtion list
            RB_Animations = toCopy.RB_Animations;

            //Copy the animator stuff
            animator = toCopy.animator;
            if (toCopy.animator != null)
            {
                // Per-bone values are copied element by element, so each copy owns its arrays.
                RotationValues = new Vector3[NumBones];
                TranslationValues = new Vector3[NumBones];
                for (int i = 0; i < NumBones; i++)
                {
                    RotationValues[i] = toCopy.RotationValues[i];
                    TranslationValues[i] = toCopy.TranslationValues[i];
                }

                //Load the particle system list
                particleSystem = toCopy.particleSystem;
                projectiles = toCopy.projectiles;
            }

            //Copy the bounding box
            boundBox = toCopy.boundBox;
        }

        #region Debug code for pc controllable model
        static private void DrawCube(GraphicsDevice dev, Matrix view, Matrix projection, Vector3[] corners)
        {
            // Create basic effect
            BasicEffect Basiceffect = new BasicEffect(dev, null);

            // Draw the edges of the box
            DrawLine(dev, corners[0], corners[1], Color.Red, view, projection, Basiceffect);
            DrawLine(dev, corners[0], corners[3], Color.Red, view, projection, Basiceffect);
            DrawLine(dev, corners[2], corners[1], Color.Red, view, projection, Basiceffect);
            DrawLine(dev, corners[2], corners[3], Color.Red, view, projection, Basiceffect);

            DrawLine(dev, corners[4], corners[5], Color.Blue, view, projection, Basiceffect);
            DrawLine(dev, corners[4], corners[7], Color.Blue, view, projection, Basiceffect);
            DrawLine(dev, corners[6], corners[5], Color.Blue, view, projection, Basiceffect);
            DrawLine(dev, corners[6], corners[7], Color.Blue, view, projection, Basiceffect);

            DrawLine(dev, corners[4], corners[0], Color.Green, view, projection, Basiceffect);
            DrawLine(dev, corners[5], corners[1], Color.Green, view, projection, Basiceffect);
            DrawLine(dev, corners[3], corners[7], Color.Green, view, projection, Basiceffect);
            DrawLine(dev, corners[2], corners[6], Color.Green, view, projection, Basiceffect);
        }
        static private void DrawLine(GraphicsDevice dev, Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection, BasicEffect effect)
        {
            // Initialize an array of vertices.
            VertexPositionColor[] PrimitiveList = new VertexPositionColor[]
            {
                new VertexPositionColor(point1, color),
                new VertexPositionColor(point2, color),
            };

            // Set the line drawing effects
            effect.VertexColorEnabled = true;
            // No world matrix is set, so the corners must already be in world space, as boundBox
            // is.
            effect.View = view;
            effect.Projection = projection;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            // Set the vertex declaration
            dev.VertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);
            // Draw the line
            dev.DrawUserPrimitives(PrimitiveType.LineList, PrimitiveList, 0, 1);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }
        #endregion  
    }
}
