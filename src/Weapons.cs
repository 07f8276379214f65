/*
 * Manages the player's equipped weapon. An inventory of ammo counts lists static props first and
 * skinned props after them. Picking a slot loads that prop's model, texture and hit boxes. Each
 * frame the weapon is attached to the player's bone, its particle and projectile effects are
 * advanced, and damage is applied to enemies. statusUpdate turns player animation changes into
 * attack effects and clips, update moves the weapon and tests hits, and draw renders it and
 * refreshes the boxes that update later tests against. StaticInit must run before any prop is
 * loaded or drawn, because loading and drawing use the static device, content manager and effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System.IO;
using SkinnedModel;

namespace PhantasmLib
{
    /// <summary>
    /// Holds one weapon state. The static fields are shared by every instance: StaticInit sets
    /// them, and update overwrites VIEW.
    /// </summary>
    public class Weapons
    {
        static ContentManager CONTENT;
        static GraphicsDevice DEVICE;
        /// <summary>
        /// Overwritten on every update call and read by all draw paths, so update must run before
        /// draw in a frame for the current camera to be used. PROJECTION is set only once, in
        /// StaticInit.
        /// </summary>
        static Matrix VIEW;
        static Matrix PROJECTION;

        /// <summary>
        /// One shared effect instance. loadStaticProp assigns it to every static mesh part, so
        /// whatever parameters the draw methods set on it apply to those meshes.
        /// </summary>
        static Effect eff;
        static Texture2D highlightUITexture, selectionUITexture;
        /// <summary>
        /// Indices 0..NumProps-1 belong to static props and NumProps onward to skinned props. A
        /// zero count means the weapon is not owned, and changeWeapon and drawInventoryUI skip it.
        /// </summary>
        public int[] inventoryAmmo;
        private int[] highlightUI;    
        /// <summary>
        /// -1 means nothing is equipped. IDs below NumProps index props; higher IDs index skinProps
        /// at weaponID - NumProps. For example, with NumProps 5, weaponID 7 selects skinProps[2].
        /// </summary>
        public int weaponID = -1;

        //used for only static props!!!

        public Model propModel;
        public Texture2D propTexture;
        public SM_CustomBoundingBox boundBox;
        /// <summary>
        /// Parallel to propModel.Meshes: entry i is mesh i's parent bone, which boundBox.Update
        /// uses to place that mesh's box.
        /// </summary>
        public int[] meshParentBoneIndex;

        //used for only skinned props!!!

        public Model SkinnedPropModel;
        public SkinningData skinningData;
        public AnimationPlayer AnimPlayer;
        public CustomBoundingBox BoundBox;
        public int numBoxes;
        /// <summary>
        /// Parallel to BoxMin and BoxMax, all of length numBoxes. Each entry indexes the
        /// animation's world transforms in drawSkinnedProp.
        /// </summary>
        public int[] boxBoneID; //bone controlling the box.
        public Vector3[] BoxMin;

        public Vector3[] BoxMax;
        cParticle particles;
        Projectiles projectile;
        /// <summary>
        /// Both are in milliseconds: elapsedTime accumulates TotalMilliseconds, and the loaders
        /// convert delay from the prop data by multiplying it by 1000.
        /// </summary>
        float elapsedTime, delay;
        /// <summary>
        /// Time since the current attack began or the delay was last reset. Particles and
        /// projectiles only update and draw once this exceeds delay.
        /// </summary>
        float weaponElapsedTime;
        /// <summary>
        /// Only the first update past the delay passes true to projectile.Update. Later calls pass
        /// false until an attack, a reset or a weapon load sets it back to true.
        /// </summary>
        bool AddProjectile=true;
        /// <summary>
        /// The player's attach bone matrix with its scale removed. update computes it, and drawing,
        /// shadows and particle placement reuse it.
        /// </summary>
        Matrix world;

        /// <summary>
        /// Must be called once before any weapon is loaded or drawn. It stores the device, content
        /// manager and projection, and takes the shared cartoon effect from Asset_Handler.
        /// </summary>
        public static void StaticInit(GraphicsDevice device, ContentManager Content, Matrix projection)
        {
            DEVICE = device;
            PROJECTION = projection;
            CONTENT = Content;
            

            selectionUITexture = Asset_Handler.getTextureFromFilePath(".\\Content\\HUD\\selection.png");
            highlightUITexture = Asset_Handler.getTextureFromFilePath(".\\Content\\HUD\\highlight.png");

            eff = Asset_Handler.cartoonEffect;
        }

        /// <summary>
        /// The inventory is sized from Asset_Handler's prop counts at construction, so those counts
        /// must be final by then. Every slot starts at zero, meaning nothing is owned and weaponID
        /// stays -1.
        /// </summary>
        public Weapons()
        {
            int inventorySize = Asset_Handler.NumProps + Asset_Handler.numSkinProps;
            inventoryAmmo = new int[inventorySize];
            for (int i = 0; i < inventorySize; i++) inventoryAmmo[i] = 0; //empty
        }

        /// <summary>
        /// Loads the static prop selected by weaponID. The model comes by prop name and the diffuse
        /// texture by name plus "_d.dds". Every mesh part gets the shared effect, per-mesh boxes
        /// are combined into one SM_CustomBoundingBox, old effects are cleared and the fire timer
        /// restarts.
        /// </summary>
        private void loadStaticProp()
        {
            string fileName = ".\\Weapons\\Props\\" + Asset_Handler.props[weaponID].propName;
            propModel = CONTENT.Load<Model>(fileName);
            propTexture = Asset_Handler.getTextureFromFilePath(".\\Content\\Weapons\\Props\\Textures\\" + Asset_Handler.props[weaponID].propName + "_d.dds");

            BoundingBox[] bb;
            int meshCount = propModel.Meshes.Count;
            bb = new BoundingBox[meshCount];
            meshParentBoneIndex = new int[meshCount];

            for (int i = 0; i < meshCount; i++)
            {
                foreach (ModelMeshPart part in propModel.Meshes[i].MeshParts)
                {
                    // Replacing each part's effect lets the parameter setters called in
                    // drawStaticProp drive this model.
                    part.Effect = eff;
                }
                bb[i] = Asset_Handler.GetmeshBB(propModel.Meshes[i]);
                meshParentBoneIndex[i] = propModel.Meshes[i].ParentBone.Index;
            }

            boundBox = new SM_CustomBoundingBox(DEVICE, bb);

            // Clears effects so none started by the previous weapon continue on the new one.
            particles = null;
            projectile = null;

            // Converts the prop's delay to milliseconds. For example, 0.5 becomes 500, so effects
            // start after half a second of attack.
            delay = Asset_Handler.props[weaponID].delay * 1000;
            weaponElapsedTime = 0f;
            AddProjectile = true;
        }

        /// <summary>
        /// Loads the skinned prop at skinProps[weaponID - NumProps]. The model's Tag must carry
        /// SkinningData whose clips include "idle", plus "quick", "heavy", "move" and "death" used
        /// by statusUpdate. Its hit boxes come from a text script named after the prop.
        /// </summary>
        private void loadSkinnedProp()
        {
            int index = weaponID - Asset_Handler.NumProps;
            string fileName = ".\\Weapons\\Skinned Props\\" + Asset_Handler.skinProps[index].propName;
            SkinnedPropModel = CONTENT.Load<Model>(fileName);
            skinningData = SkinnedPropModel.Tag as SkinningData;

            AnimPlayer = new AnimationPlayer(skinningData);
            propTexture = Asset_Handler.getTextureFromFilePath(".\\Content\\Weapons\\Skinned Props\\Textures\\" + Asset_Handler.skinProps[index].propName + "_d.dds");
            // The path is passed without an extension; LoadskinPropBoxes appends ".txt".
            LoadskinPropBoxes(index, ".\\Content\\Weapons\\Skinned Props\\Box Script\\" + Asset_Handler.skinProps[index].propName, DEVICE);
            // Starting the idle clip gives the weapon a pose and bone transforms before the first
            // update or draw.
            AnimPlayer.StartClip(skinningData.AnimationClips["idle"]);
            particles = null;

            delay = Asset_Handler.skinProps[index].delay * 1000;
            weaponElapsedTime = 0f;
            AddProjectile = true;
        }

        /// <summary>
        /// Reads one value per line: the count, then ten lines per box. Two boxes therefore need 21
        /// lines. A missing or malformed line makes int.Parse or float.Parse throw, and float.Parse
        /// reads numbers using the current culture.
        /// </summary>
        private void LoadskinPropBoxes(int index, string fileName, GraphicsDevice device)
        {
            

            // Format: the box count, then for each box its bone ID, min x y z, max x y z and
            // normal x y z, one value per line.
            using TextReader reader = new StreamReader(fileName + ".txt");

            numBoxes = int.Parse(reader.ReadLine());
            boxBoneID = new int[numBoxes];
            BoxMin = new Vector3[numBoxes];
            BoxMax = new Vector3[numBoxes];
            Vector3[] norm = new Vector3[numBoxes];
            BoundingBox[] localBB = new BoundingBox[numBoxes];

            float x, y, z;

            for (int i = 0; i < numBoxes; i++)
            {
                //get bone id
                
                boxBoneID[i] = int.Parse(reader.ReadLine());

                //Box Min

                x = float.Parse(reader.ReadLine());
                y = float.Parse(reader.ReadLine());
                z = float.Parse(reader.ReadLine());

                BoxMin[i] = new Vector3(x, y, z);

                //Box Max

                x = float.Parse(reader.ReadLine());
                y = float.Parse(reader.ReadLine());
                z = float.Parse(reader.ReadLine());

                
                BoxMax[i] = new Vector3(x, y, z);

                // The box is in bone space. drawSkinnedProp moves it by the box's bone world
                // transform each frame.
                localBB[i] = new BoundingBox(BoxMin[i], BoxMax[i]);

                //normal

                x = float.Parse(reader.ReadLine());
                y = float.Parse(reader.ReadLine());
                z = float.Parse(reader.ReadLine());

                norm[i] = new Vector3(x, y, z);
            }

            // Box normals are read for every box and handed to CustomBoundingBox along with the
            // local boxes.
            BoundBox = new CustomBoundingBox(device, localBB, norm);
        }

        /// <summary>
        /// Runs once per frame. It stores the view matrix and advances the timers. For an equipped
        /// weapon it places the weapon on the player, steps the skinned animation, updates effects
        /// once the delay has passed, then applies damage. Projectile weapons return early after
        /// testing their projectiles.
        /// </summary>
        public void update(GameTime gameTime, Matrix view, Vector3 TargetPosition)
        {
            VIEW = view;
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (weaponID != -1)
            {
                world = Player.AttachBoneWorldMatrix();
                Vector3 trans, scale;
                Quaternion rot;
                // Decomposing and rebuilding from rotation and translation only drops any scale on
                // the player's bone, so the prop keeps its modelled size.
                world.Decompose(out scale, out rot, out trans);
                world = Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(trans);
                                
                if (weaponID >= Asset_Handler.NumProps)
                { 
                    // The weapon world matrix is passed as the animation root, so the player's
                    // world transforms already include the weapon's placement.
                    AnimPlayer.Update(gameTime.ElapsedGameTime, true, world);                         
                 }
                weaponElapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                               
                // The comparison is strict, so with a delay of 0 the effects start on the first
                // update with positive elapsed time.
                if (weaponElapsedTime > delay)
                {

                    if (particles != null)
                    {
                        // A static prop's offset is in props, a skinned prop's in skinProps.
                        particles.Update((float)gameTime.ElapsedGameTime.TotalSeconds, Matrix.CreateTranslation(weaponID < Asset_Handler.NumProps ? Asset_Handler.props[weaponID].offset : Asset_Handler.skinProps[weaponID - Asset_Handler.NumProps].offset) * world);
                       
                    }


                    if (projectile != null)
                    {
                        
                        // An exact zero vector stands for no target. The projectile is then aimed
                        // 10 units along the player's forward vector from the player's position.
                        if (TargetPosition == Vector3.Zero) TargetPosition = Player.translate + Player.getForwardVector() * 10;

                        if (weaponID < Asset_Handler.NumProps)
                        {
                            projectile.Update(gameTime, Matrix.CreateTranslation(Asset_Handler.props[weaponID].offset) * world, TargetPosition, AddProjectile);//Sets the beginning position of the projectiles for the weapon and calls projectiles live update
                        }
                        else
                        {
                            projectile.Update(gameTime, Matrix.CreateTranslation(Asset_Handler.skinProps[weaponID - Asset_Handler.NumProps].offset) * world, TargetPosition, AddProjectile);
                        }
                    }          
                    AddProjectile = false;
                }

                //weapon damage code


                float QuickHitPoints;
                bool QuickProjectileBool;
                BoundingBox bb;

                if (weaponID < Asset_Handler.NumProps)
                {
                    QuickHitPoints = Asset_Handler.props[weaponID].QuickHitPoints;
                    QuickProjectileBool = Asset_Handler.props[weaponID].AttackType;
                    bb = boundBox.globalBB;
                }
                else
                {
                    QuickHitPoints = Asset_Handler.skinProps[weaponID - Asset_Handler.NumProps].QuickHitPoints;
                    QuickProjectileBool = Asset_Handler.skinProps[weaponID - Asset_Handler.NumProps].AttackType;
                    bb = BoundBox.globalBB;
                }
                
                //projectile damage code

                if (QuickProjectileBool)
                {
                    if (projectile != null)
                    {
                        IList<BoundingBox> robotBBList = EnemyManager.getRobotBoundingBoxes();
                        for (int i = 0; i < robotBBList.Count; i++)
                        {
                            // collision returns -1 for no hit against the given box.
                            if (projectile.collision(robotBBList[i]) != -1)//checks if any of the robots got hit
                            {
                                EnemyManager.updateEnemyHealth(EnemyType.ROBOT, i, QuickHitPoints);
                            }
                        }

                        IList<BoundingBox> imposterBBList = EnemyManager.getCharacterBoundingBoxes();
                        for (int i = 0; i < imposterBBList.Count; i++)
                        {
                            if (projectile.collision(imposterBBList[i]) != -1)//checks if any of the characters got hit
                            {
                                // Enemy indices list robots first, then characters. With 3 robots,
                                // character 1 is reported as index 4.
                                EnemyManager.updateEnemyHealth(EnemyType.CHARACTER, i + robotBBList.Count, QuickHitPoints);
                            }
                        }
                        imposterBBList.Clear();
                        imposterBBList = null;
                        return;//return is used to avoid weapon damage code if projectile damage is active for the weapon

                    }
                }
                //weapon damage code for melee weapons
                else if (Player.playerStatus == PlayerAnimStatus.Quick_Attack || Player.playerStatus == PlayerAnimStatus.Move_Attack || Player.playerStatus == PlayerAnimStatus.Heavy_Attack)
                {
                    IList<BoundingBox> robotBBList = EnemyManager.getRobotBoundingBoxes();
                    for (int i = 0; i < robotBBList.Count; i++)
                    {
                        ContainmentType ct = robotBBList[i].Contains(bb);

                        if (ct != ContainmentType.Disjoint)//checks if any of the robots got hit
                        {
                            EnemyManager.updateEnemyHealth(EnemyType.ROBOT, i, QuickHitPoints);
                        }
                    }

                    IList<BoundingBox> imposterBBList = EnemyManager.getCharacterBoundingBoxes();
                    for (int i = 0; i < imposterBBList.Count; i++)
                    {
                        ContainmentType ct = imposterBBList[i].Contains(bb);

                        if (ct != ContainmentType.Disjoint)//checks if any of the characters got hit
                        {
                            EnemyManager.updateEnemyHealth(EnemyType.CHARACTER, i + robotBBList.Count, QuickHitPoints);
                        }
                    }
                    imposterBBList.Clear();
                    imposterBBList = null;
                    
                }

            }
        }

        /// <summary>
        /// Call with the status the player is switching to. A non-attack status clears the effects
        /// and, for skinned props, picks a move, death or idle clip from Player.playerStatus rather
        /// than from switch2Status. An attack status creates particle and projectile effects from
        /// the prop's indices, where -1 means none, starts the matching clip and restarts the fire
        /// timer.
        /// </summary>
        public void statusUpdate(PlayerAnimStatus switch2Status)
        {
            if (weaponID == -1) return;//this means weapon is not equipped, and doesn't need to be updated;

            if (switch2Status != PlayerAnimStatus.Quick_Attack && switch2Status != PlayerAnimStatus.Heavy_Attack && switch2Status != PlayerAnimStatus.Move_Attack)
            {
                if (weaponID < Asset_Handler.NumProps)
                {
                    particles = null;
                }
                else
                {
                    string clipName;

                    // The clip is chosen from Player.playerStatus, the status already held by
                    // Player, not from the switch2Status argument.
                    if (Player.playerStatus == PlayerAnimStatus.Walk || Player.playerStatus == PlayerAnimStatus.Move || Player.playerStatus == PlayerAnimStatus.Tackle)
                        clipName = "move";
                    else if (Player.playerStatus == PlayerAnimStatus.Death)
                        clipName = "death";
                    else
                        clipName = "idle";

                    AnimPlayer.StartClip(skinningData.AnimationClips[clipName]);

                    particles = null;
                }
                projectile = null;
            }
            if (switch2Status == PlayerAnimStatus.Quick_Attack)
            {
                if (weaponID < Asset_Handler.NumProps)
                {
                    if (Asset_Handler.props[weaponID].QUICKParticleAHIndex != -1)
                    {
                        particles = new cParticle(Asset_Handler.props[weaponID].QUICKParticleAHIndex);
                    }
                    else particles = null;
                    if (Asset_Handler.props[weaponID].QUICKprojectileAHIndex != -1)
                    {
                        projectile = new Projectiles(Asset_Handler.props[weaponID].QUICKprojectileAHIndex);
                    }
                    else projectile = null;

                    // Restarting the timer makes the new effects wait a full delay from the start
                    // of the attack, and AddProjectile lets the first update past the delay pass
                    // true.
                    weaponElapsedTime = 0;
                    AddProjectile = true;
                }
                else//skinned weapon
                {
                    int index = weaponID - Asset_Handler.NumProps;
                    string clipName = Asset_Handler.skinProps[index].propName;
                    clipName = clipName.Replace("sknwm_", "");
                    clipName = "quick_" + clipName;
                    clipName = clipName.ToLower();
                    AnimPlayer.StartClip(skinningData.AnimationClips["quick"]);
                    if (Asset_Handler.skinProps[index].QUICKParticleAHIndex != -1)
                    {
                        particles = new cParticle(Asset_Handler.skinProps[index].QUICKParticleAHIndex);
                    }
                    else particles = null;//when the skinned weapon index is -1, either there is no bone controlling the particles, or there are no particles attached to the skinned weapon and it is just animated.
                    if (Asset_Handler.skinProps[index].QUICKprojectileAHIndex != -1)
                    {
                        projectile = new Projectiles(Asset_Handler.skinProps[index].QUICKprojectileAHIndex);
                    }
                    else projectile = null;
                    weaponElapsedTime = 0;
                    AddProjectile = true;
                }
            }
            else if (switch2Status == PlayerAnimStatus.Heavy_Attack)
            {
                if (weaponID < Asset_Handler.NumProps)
                {
                    if (Asset_Handler.props[weaponID].HEAVYParticleAHIndex != -1)
                        particles = new cParticle(Asset_Handler.props[weaponID].HEAVYParticleAHIndex);
                    else particles = null;
                    if (Asset_Handler.props[weaponID].HEAVYprojectileAHIndex != -1)
                        projectile = new Projectiles(Asset_Handler.props[weaponID].HEAVYprojectileAHIndex);
                    else projectile = null;

                    weaponElapsedTime = 0;
                    AddProjectile = true;
                }
                else//skinned weapon
                {
                    int index = weaponID - Asset_Handler.NumProps;
                    string clipName = Asset_Handler.skinProps[index].propName;
                    clipName = clipName.Replace("sknwm_", "");
                    clipName = "heavy_" + clipName;
                    clipName = clipName.ToLower();
                    AnimPlayer.StartClip(skinningData.AnimationClips["heavy"]);
                    if (Asset_Handler.skinProps[index].HEAVYParticleAHIndex != -1)
                    {
                        particles = new cParticle(Asset_Handler.skinProps[index].HEAVYParticleAHIndex);
                    }
                    else particles = null;//when the skinned weapon index is -1, either there is no bone controlling the particles, or there are no particles attached to the skinned weapon and it is just animated.
                    if (Asset_Handler.skinProps[index].HEAVYprojectileAHIndex != -1)
                    {
                        projectile = new Projectiles(Asset_Handler.skinProps[index].HEAVYprojectileAHIndex);
                    }
                    else projectile = null;
                    weaponElapsedTime = 0;
                    AddProjectile = true;
                }
            }
            else if (switch2Status == PlayerAnimStatus.Move_Attack)
            {
                // Move_Attack reuses the prop's quick particle and projectile indices, and for
                // skinned props the "quick" clip.
                if (weaponID < Asset_Handler.NumProps)
                {
                    if (Asset_Handler.props[weaponID].QUICKParticleAHIndex != -1)
                    {
                        particles = new cParticle(Asset_Handler.props[weaponID].QUICKParticleAHIndex);
                    }
                    else particles = null;
                    if (Asset_Handler.props[weaponID].QUICKprojectileAHIndex != -1)
                    {
                        projectile = new Projectiles(Asset_Handler.props[weaponID].QUICKprojectileAHIndex);
                    }
                    else projectile = null;

                    weaponElapsedTime = 0;
                    AddProjectile = true;
                }
                else//skinned weapon
                {
                    int index = weaponID - Asset_Handler.NumProps;
                    string clipName = Asset_Handler.skinProps[index].propName;
                    clipName = clipName.Replace("sknwm_", "");
                    clipName = "move_" + clipName;
                    clipName = clipName.ToLower();
                    AnimPlayer.StartClip(skinningData.AnimationClips["quick"]);
                    if (Asset_Handler.skinProps[index].QUICKParticleAHIndex != -1)
                    {
                        particles = new cParticle(Asset_Handler.skinProps[index].QUICKParticleAHIndex);
                    }
                    else particles = null;//when the skinned weapon index is -1, either there is no bone controlling the particles, or there are no particles attached to the skinned weapon and it is just animated.
                    if (Asset_Handler.skinProps[index].QUICKprojectileAHIndex != -1)
                    {
                        projectile = new Projectiles(Asset_Handler.skinProps[index].QUICKprojectileAHIndex);
                    }
                    else projectile = null;
                    weaponElapsedTime = 0;
                    AddProjectile = true;
                }
            }

        }

        /// <summary>
        /// true scans upward from weaponID + 1, or from 0 when nothing is equipped, for the first
        /// slot with nonzero ammo. false scans downward from weaponID - 1. If nothing is found,
        /// weaponID is unchanged but the current prop is still reloaded. Example: NumProps 3,
        /// numSkinProps 2, ammo {0,5,0,0,7}; from 1, up scans 2, 3, 4 and picks 4 (skinProps[1]);
        /// down from 4 picks 1.
        /// </summary>
        public void changeWeapon(bool direction)
        {
            if (direction)//up
            {
                // At the last slot, up does nothing.
                if (weaponID < Asset_Handler.numSkinProps + Asset_Handler.NumProps - 1)
                {
                    int start = 0;
                    if (weaponID != -1)
                        start = weaponID + 1;
                    for (int i = start; i < Asset_Handler.numSkinProps + Asset_Handler.NumProps; i++)
                    {                        
                        if (inventoryAmmo[i] != 0)
                        {
                            weaponID = i;
                            break;//stop after finding the first gun after the current gun
                        }
                    }
                }
            }
            else//down
            {
                // When weaponID is 0 or -1, down does not search at all.
                if (weaponID > 0)
                {
                    int start = Asset_Handler.numSkinProps + Asset_Handler.NumProps - 1;//Number of props
                    if (weaponID != -1)
                        start = weaponID - 1;
                    for (int i = start; i >= 0; i--)
                    {
                        if (inventoryAmmo[i] != 0)
                        {
                            weaponID = i;
                            break;//stop after finding the previous gun before the current gun
                        }
                    }
                }
            }
            // Reloading runs whenever a weapon is equipped, reloading assets and restarting the
            // fire timer even if the ID did not change.
            if (weaponID != -1)
            {
                if (weaponID < Asset_Handler.NumProps)
                {
                    loadStaticProp();
                }
                else
                {
                    loadSkinnedProp();
                }
            }
            elapsedTime = 0;
        }
        /// <summary>
        /// Resets the particle effect and restarts the fire delay, so effects wait a full delay
        /// again and the next update past it passes true to the projectile.
        /// </summary>
        public void resetFireDelay()
        {
            if (particles != null) particles.Reset();
            weaponElapsedTime = 0f;
            AddProjectile = true;
        }

        /// <summary>
        /// weaponType true indexes static slots directly. false offsets by NumProps, so with
        /// NumProps 4, skinned arrayIndex 1 goes to slot 5. An index outside the array throws.
        /// </summary>
        public void addAmmo(int value, int arrayIndex, bool weaponType)
        {
            if (weaponType)//static weapons
            {
                inventoryAmmo[arrayIndex] += value;
            }
            else//skinned Weapons
            {
                inventoryAmmo[Asset_Handler.NumProps + arrayIndex] += value;
            }
        }

        /// <summary>
        /// Sets every static and skinned slot to 10000, making every weapon selectable by
        /// changeWeapon.
        /// </summary>
        public void addAllAmmo()
        {
            //static weapons
            for (int i = 0; i < Asset_Handler.NumProps; i++)
            {
                inventoryAmmo[i] = 10000;
            }

            //skinned weapons
            for (int i = 0; i < Asset_Handler.numSkinProps; i++)
            {
                inventoryAmmo[Asset_Handler.NumProps + i] = 10000;
            }
        }

        /// <summary>
        /// Always passes false for DrawBox. The draw paths still refresh the global boxes that
        /// update's hit tests read.
        /// </summary>
        public void draw(GameTime gameTime, string TechFlag, Vector3 camPos)
        {
            if (weaponID != -1)
            {
                if (weaponID < Asset_Handler.NumProps)//static weapon
                {
                    drawStaticProp(TechFlag, false, gameTime, camPos);
                }
                else
                {
                    drawSkinnedProp(TechFlag, false, camPos);
                }
            }
        }

        /// <summary>
        /// Computes absolute bone transforms and moves the combined box into world space, then
        /// selects the named technique and its parameters. Each mesh is drawn with its bone
        /// transform followed by the weapon world. Particles and projectiles are drawn only once
        /// the fire delay has passed.
        /// </summary>
        private void drawStaticProp(string TechName, bool DrawBox, GameTime gameTime, Vector3 CamPos)
        {
            //TechName Types: "Toon", "NormalDepth", "DirectionalLight", "DirectionalLightSpecular"
            

            Matrix[] transform = new Matrix[propModel.Bones.Count];
            transform = new Matrix[propModel.Bones.Count];
            propModel.CopyAbsoluteBoneTransformsTo(transform);
            boundBox.Update(transform, meshParentBoneIndex, world);

            eff.CurrentTechnique = eff.Techniques[TechName];
            eff.Parameters["view_proj_matrix"].SetValue(VIEW * PROJECTION);

            // The parameter setters also set CurrentTechnique, to the same technique names.
            if (TechName == "Toon")
            {
                setToonPassParams();
            }
            else if (TechName == "NormalDepth")
            {
                setDepthPassParams();
            }
            else if (TechName == "DirectionalLight" || TechName == "DirectionalLightSpecular")
            {
                setSingleDirectionalLightParams();
            }

            foreach (ModelMesh mesh in propModel.Meshes)
            {

                // The bone-relative transform is applied first, then the weapon's world placement.
                eff.Parameters["World"].SetValue(transform[mesh.ParentBone.Index] * world);
                mesh.Draw();
            }

            
            if (weaponElapsedTime > delay)
            {
                drawParticles(CamPos);
            }


            
            if (DrawBox) boundBox.draw(DEVICE, VIEW, PROJECTION, false);            
        }

        /// <summary>
        /// Draws the static prop flattened onto the y = 0 plane, projected along the light
        /// direction (0,1,-1) used by the lighting passes. It reads propModel, so it needs a loaded
        /// static prop, and uses the world matrix from the last update.
        /// </summary>
        public void DrawShadow(Matrix View, Matrix Projection)
        {
            
            //transform everything to the flat plane.
            Matrix[] transform = new Matrix[propModel.Bones.Count];
            propModel.CopyAbsoluteBoneTransformsTo(transform);

            Matrix shadowMat = Matrix.CreateShadow(new Vector3(0, 1, -1), new Plane(Vector3.Up, 0));
          
            Matrix newWorld = world * shadowMat;
           
            eff.CurrentTechnique = eff.Techniques["DirectionalLight"];
            eff.Parameters["view_proj_matrix"].SetValue(View * Projection);
            
            foreach (ModelMesh mesh in propModel.Meshes)
            {
                eff.Parameters["World"].SetValue(transform[mesh.ParentBone.Index] * newWorld);
                eff.Parameters["view_proj_matrix"].SetValue(View * Projection);

                mesh.Draw();


            }
            

        }
        /// <summary>
        /// Disables lighting and binds ambient, the prop texture and the glow map. propTexture must
        /// already be loaded by a load method.
        /// </summary>
        public void setToonPassParams()
        {
            eff.CurrentTechnique = eff.Techniques["Toon"];
            eff.Parameters["lightEnable"].SetValue(false);
            eff.Parameters["amb"].SetValue(Point_Light.getAmbient());
            eff.Parameters["Texture"].SetValue(propTexture);
            eff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
            eff.Parameters["enableTextureScroll"].SetValue(false);
        }
        /// <summary>
        /// The light direction matches the one DrawShadow projects along, with white light.
        /// </summary>
        public void setSingleDirectionalLightParams()
        {
            eff.CurrentTechnique = eff.Techniques["DirectionalLight"];
            eff.Parameters["lightEnable"].SetValue(true);
            eff.Parameters["amb"].SetValue(Point_Light.getAmbient());
            eff.Parameters["enableTextureScroll"].SetValue(false);
            eff.Parameters["Texture"].SetValue(propTexture);
            eff.Parameters["lightDir1"].SetValue(new Vector3(0, 1, -1));
            eff.Parameters["lightColor1"].SetValue(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
            eff.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
        }
        public void setDepthPassParams()
        {
            eff.CurrentTechnique = eff.Techniques["NormalDepth"];
        }

        /// <summary>
        /// Uploads skin transforms for vertex skinning and moves each hit box by its bone's world
        /// transform. Every mesh effect gets its parameters before the mesh is drawn. No World
        /// parameter is set because the animation root already includes the weapon world. An
        /// unrecognised technique name leaves each effect's current technique unchanged.
        /// </summary>
        private void drawSkinnedProp(string TechName, bool DrawBox, Vector3 CamPos)
        {
            //TechName Types: "Toon"
            int index = weaponID - Asset_Handler.NumProps;

            Matrix[] bones = AnimPlayer.GetSkinTransforms();

            // Compute absolute bone transforms.
            Matrix[] worldTransforms = AnimPlayer.GetWorldTransforms();

            for (int index2 = 0; index2 < numBoxes; index2++)
            {
                // boxBoneID entries from the box script must be valid bone indices into
                // worldTransforms.
                BoundBox.Update(index2, worldTransforms[boxBoneID[index2]]);
            }
            
            foreach (ModelMesh mesh in SkinnedPropModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["View"].SetValue(VIEW);
                    effect.Parameters["Projection"].SetValue(PROJECTION);
                    
                    effect.Parameters["Texture"].SetValue(propTexture);
                    effect.Parameters["Bones"].SetValue(bones);
                    if (TechName == "Toon")
                    {
                        effect.CurrentTechnique = effect.Techniques[TechName];
                        effect.Parameters["lightEnabled"].SetValue(false);
                    }
                    else if (TechName == "DirectionalLight" || TechName == "DirectionalLightSpecular")
                    {
                        effect.CurrentTechnique = effect.Techniques[TechName];
                        effect.Parameters["lightDir1"].SetValue(new Vector3(0, 1, -1));
                        effect.Parameters["lightColor1"].SetValue(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
                    }
                    else if (TechName == "Shadow")
                    {
                        effect.CurrentTechnique = effect.Techniques["DirectionalLight"];
                        effect.Parameters["lightDir1"].SetValue(new Vector3(0, 1, -1));
                        effect.Parameters["lightColor1"].SetValue(new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
                    }
                }
                mesh.Draw();
            }
            if (weaponElapsedTime > delay)
            {
                drawParticles(CamPos);
            }
            if (DrawBox) BoundBox.draw(DEVICE, VIEW, PROJECTION, false);
            
        }



        /// <summary>
        /// Both effects receive the distance from the camera to the weapon's world position.
        /// </summary>
        public void drawParticles(Vector3 camPos)
        {
            Vector3 currPos = world.Translation;

            float CamDist = Vector3.Distance(camPos, currPos);

            if (particles != null)
                particles.Draw(CamDist);
            if (projectile != null)
                projectile.draw(VIEW, PROJECTION, CamDist);
        }

        /// <summary>
        /// Draws owned weapons left to right from (25,864), static props first, each slot advancing
        /// by its icon width. The selection texture goes under the equipped weapon's icon, and the
        /// ammo count is drawn at half scale, offset by 4 pixels.
        /// </summary>
        public void drawInventoryUI(SpriteBatch SB, SpriteFont SF)
        {
            Vector2 slotPosition = new Vector2(25, 864);

            //static weapons are first fiven the inventory slot then skinned weapons, both can be distinguished by the weaponType bool

            for (int i = 0; i < Asset_Handler.NumProps; i++)
            {
                if (inventoryAmmo[i] != 0)
                {
                    if (i == weaponID)
                    {
                        SB.Draw(selectionUITexture, slotPosition, Color.White);
                    }
                    SB.Draw(Asset_Handler.props[i].propUITexture, slotPosition, Color.White);

                    SB.DrawString(SF, inventoryAmmo[i].ToString(), new Vector2(slotPosition.X + 4, slotPosition.Y + 4), Color.Salmon, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
                    
                    slotPosition.X = slotPosition.X + Asset_Handler.props[i].propUITexture.Width;
                }
            }
            for (int j = 0; j < Asset_Handler.numSkinProps; j++)
            {
                if (inventoryAmmo[j + Asset_Handler.NumProps] != 0)
                {
                    // When weaponID is a static slot or -1, weaponID - NumProps is negative, so no
                    // skinned slot is marked as selected.
                    if (j == weaponID - Asset_Handler.NumProps)
                    {
                        SB.Draw(selectionUITexture, slotPosition, Color.White);
                    }
                    SB.Draw(Asset_Handler.skinProps[j].propUITexture, slotPosition, Color.White);
                    SB.DrawString(SF, inventoryAmmo[j + Asset_Handler.NumProps].ToString(), new Vector2(slotPosition.X + 4, slotPosition.Y + 4), Color.Salmon, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
                    
                    
                    slotPosition.X = slotPosition.X + Asset_Handler.skinProps[j].propUITexture.Width;
                }
            }
        }
    }
}
