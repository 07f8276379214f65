/*
 * Keeps every trap placed in the world as one entry across several parallel lists, all indexed by
 * the same slot, and drives each trap from placement to removal. PlaceTrap appends an entry of the
 * selected type at the player's position. collisionDetection arms a trap when an enemy comes
 * within its collision radius, deals damage according to the trap type and starts the activation
 * sound. update moves each trap's particles and counts down armed traps until removeTrapFromWorld
 * deletes them. draw renders each trap's shared model with the cartoon effect and its particles,
 * and StaticInit and StaticUpdate must set the static projection and view matrices before draw
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PhantasmLib
{
    class Traps
    {
        /// <summary>
        /// Parallel lists: index i in every one of them describes the same trap, so additions in
        /// PlaceTrap and removals in removeTrapFromWorld must touch all of them together or the
        /// entries fall out of step.
        /// </summary>
        IList<int> trapID;
        IList<Vector3> position;
        IList<float> YRot;
        /// <summary>
        /// Holds -1 while the trap is unarmed. Once armed it holds the index, in the Positions list
        /// passed to collisionDetection, of the enemy that triggered it, and heat-seeking traps
        /// follow that enemy.
        /// </summary>
        IList<int> collsionStatus;
        /// <summary>
        /// Starts at the trap type's removeDelayTime and only counts down after the trap is armed.
        /// The type 1 damage check compares it against that starting value.
        /// </summary>
        IList<float> RemoveTimer;
        IList<cParticle> particles;
        IList<bool> isSoundPlaying;

        /// <summary>
        /// Kept equal to the Count of each parallel list and used as the loop bound in update,
        /// collisionDetection and draw.
        /// </summary>
        int numTraps;
        /// <summary>
        /// Running totals reported by getTotalTrapsPlaced and getTotoalTrapsActivated. Removing a
        /// trap never lowers them.
        /// </summary>
        int TotoalPlacedTraps;
        int TotoalTrapsActivated;

        /// <summary>
        /// Shared by every Traps instance. The projection comes from StaticInit and the view from
        /// StaticUpdate, and draw multiplies them for each trap.
        /// </summary>
        static Matrix VIEW, PROJECTION;
        Matrix world;

        /// <summary>
        /// Ammo count per trap type, sized by Asset_Handler.NumTraps. changeSelectedTrap only
        /// offers types whose count is not zero.
        /// </summary>
        int[] inventoryAmmo;

        /// <summary>
        /// Read when the Traps type's static fields are initialised, so Asset_Handler.cartoonEffect
        /// must already be loaded by then.
        /// </summary>
        static Effect effect = Asset_Handler.cartoonEffect;

        /// <summary>
        /// A value of -1 means no trap type is selected, and PlaceTrap then does nothing.
        /// </summary>
        int currentTrap = -1;
        public static void StaticInit(Matrix Projection, GraphicsDevice device)
        {
            PROJECTION = Projection;
        }

        /// <summary>
        /// Starts with no traps, nothing selected and zero ammo for every trap type.
        /// </summary>
        public Traps()
        {
            numTraps = 0;
            position = new List<Vector3>();
            YRot = new List<float>();
            trapID = new List<int>();
            isSoundPlaying = new List<bool>();
            collsionStatus = new List<int>();
            particles = new List<cParticle>();
            RemoveTimer = new List<float>();
            currentTrap = -1;
            inventoryAmmo = new int[Asset_Handler.NumTraps];
            for (int i = 0; i < Asset_Handler.NumTraps; ++i)
            {
                inventoryAmmo[i] = 0;
            }
            TotoalPlacedTraps = 0;
            TotoalTrapsActivated = 0;
        }

        /// <summary>
        /// Appends one entry to every parallel list for the selected type, at the player's current
        /// position, unarmed (-1) and with its full remove delay. When the type has no idle
        /// particle (-1), a null is still added so the particles list stays aligned with the
        /// others.
        /// </summary>
        public void PlaceTrap()
        {
            if (currentTrap != -1)
            {
                numTraps++;

                trapID.Add(currentTrap);
                position.Add(Player.translate);
                isSoundPlaying.Add(false);
                YRot.Add(0.0f);
                RemoveTimer.Add(Asset_Handler.traps[currentTrap].removeDelayTime);
                collsionStatus.Add(-1);
                // trapID[numTraps - 1] is the entry just added, so this reads the idle particle of
                // currentTrap.
                int currentParticle = Asset_Handler.traps[trapID[numTraps - 1]].idleParticle;
                if (currentParticle != -1)
                {
                    particles.Add(new cParticle(currentParticle));
                }
                else
                {
                    particles.Add(null);
                }
                TotoalPlacedTraps++;
            }
        }

        public static void StaticUpdate(Matrix View)
        {
            VIEW = View;
        }

        /// <summary>
        /// Rebuilds each trap's world matrix from its rotation and position for its particles, and
        /// counts down the timers of armed traps.
        /// </summary>
        public void update(float elapsedTime)
        {
            for (int i = 0; i < numTraps; ++i)
            {
                world = Matrix.CreateRotationY(YRot[i]) * Matrix.CreateTranslation(position[i]);
                if (particles[i] != null)
                {
                    particles[i].Update(elapsedTime, world);
                }
                if (collsionStatus[i] != -1)
                {
                    // Example: with a removeDelayTime of 2 and frames of 0.5 seconds, the timer
                    // goes 1.5, 1.0, 0.5, 0.0 and then -0.5, so the trap is removed on the fifth
                    // update after arming.
                    RemoveTimer[i] -= elapsedTime;
                    if (RemoveTimer[i] < 0.0f)
                    {
                        // Removal shifts later traps down one slot and lowers numTraps, so the
                        // trap that moves into slot i is not visited again until the next call.
                        removeTrapFromWorld(i);
                    }
                }
            }
        }
        /// <summary>
        /// Stops the activation cue under an emitter id equal to the trap's current list index, the
        /// same positional id that collisionDetection passes to Sound_Handler.Play. It then deletes
        /// slot index from every parallel list.
        /// </summary>
        private void removeTrapFromWorld(int index)
        {
            Sound_Handler.Stop(Asset_Handler.traps[trapID[index]].ActivateCueName, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate, index, SoundEmitterType.Trap);
            isSoundPlaying.RemoveAt(index);
            trapID.RemoveAt(index);
            position.RemoveAt(index);
            YRot.RemoveAt(index);
            collsionStatus.RemoveAt(index);
            particles.RemoveAt(index);
            RemoveTimer.RemoveAt(index);
            numTraps--;
        }

        /// <summary>
        /// Positions and EnemyType are parallel: entry j of each describes the same enemy, and j is
        /// also the index passed to EnemyManager.updateEnemyHealth. Each call arms unarmed traps
        /// and applies damage from every armed trap, so damage from types 2 and 3 repeats on every
        /// call.
        /// </summary>
        public void collisionDetection(IList<Vector3> Positions, IList<EnemyType> EnemyType)
        {
            for (int i = 0; i < numTraps; ++i)
            {
                for (int j = 0; j < Positions.Count; ++j)
                {
                    float dist = Vector3.Distance(position[i], Positions[j]);
                    // Only an unarmed trap can arm, so the lowest-indexed enemy inside the
                    // collision radius becomes the trigger, and later enemies in the same loop
                    // leave it unchanged.
                    if (collsionStatus[i] == -1 && dist < Asset_Handler.traps[trapID[i]].collisionRadius)
                    {
                        collsionStatus[i] = j;
                        int activateParticle = Asset_Handler.traps[trapID[i]].collisionParticle;
                        if (activateParticle != -1)
                        {
                            // Arming replaces the idle particle with the type's collision
                            // particle, or with null when the type has none.
                            particles[i] = new cParticle(activateParticle);
                        }
                        else
                        {
                            particles[i] = null;
                        }
                        TotoalTrapsActivated++;
                    }
                }
                if (collsionStatus[i] != -1)
                {
                    //if trap is of type damage over radius.
                    if (Asset_Handler.traps[trapID[i]].type == 1)
                    {
                        for (int j = 0; j < Positions.Count; ++j)
                        {
                            float dist = Vector3.Distance(position[i], Positions[j]);
                            // RemoveTimer still equals removeDelayTime only until update first
                            // counts it down, so this burst hits only in calls made before that.
                            // Damage falls off with distance: HitPoints 40 at distance 4 gives -10
                            // health.
                            if (dist < Asset_Handler.traps[trapID[i]].damageRadius && Asset_Handler.traps[trapID[i]].removeDelayTime == RemoveTimer[i])
                            {
                                EnemyManager.updateEnemyHealth(EnemyType[j], j, -(Asset_Handler.traps[trapID[i]].HitPoints / dist));
                            }
                        }
                    }

                    //if trap is a heat seeking type
                    else if (Asset_Handler.traps[trapID[i]].type == 2)
                    {
                        int enemyListIndex = collsionStatus[i];
                        // The stored index can exceed the enemy list when that list has shrunk,
                        // and this trap then neither moves nor deals damage.
                        if (enemyListIndex < Positions.Count)
                        {
                            // The trap snaps to its target on each call and deals its full
                            // HitPoints every time.
                            position[i] = Positions[enemyListIndex];
                            EnemyManager.updateEnemyHealth(EnemyType[enemyListIndex], enemyListIndex, -Asset_Handler.traps[trapID[i]].HitPoints);
                        }
                    }
                    //Else its a dart type trap
                    else if (Asset_Handler.traps[trapID[i]].type == 3)
                    {
                        // Spins 0.05 radians per call. Enemies inside the damage radius take
                        // HitPoints divided by distance on every call, as in type 1 but without
                        // the one-time timer check.
                        YRot[i] += 0.05f;
                        for (int j = 0; j < Positions.Count; ++j)
                        {
                            float distancec = Vector3.Distance(position[i], Positions[j]);
                            if (distancec < Asset_Handler.traps[trapID[i]].damageRadius)
                            {
                                EnemyManager.updateEnemyHealth(EnemyType[j], j, -(Asset_Handler.traps[trapID[i]].HitPoints / distancec));
                            }
                        }

                    }
                    // isSoundPlaying makes the activation cue start only once per trap, on the
                    // first call after arming.
                    if (isSoundPlaying[i] == false)
                    {
                        Sound_Handler.Play(Asset_Handler.traps[trapID[i]].ActivateCueName, SoundEmitterType.Trap, i);
                        isSoundPlaying[i] = true;
                    }


                }
            }
            Positions = null;
        }

        /// <summary>
        /// Adds 1000 to every trap type's count.
        /// </summary>
        public void AddAllAmmo()
        {
            for (int i = 0; i < Asset_Handler.NumTraps; ++i)
            {
                inventoryAmmo[i] += 1000;
            }
        }
        public void AddAmmo(int arrayIndex, int value)
        {
            inventoryAmmo[arrayIndex] += value;
        }

        /// <summary>
        /// Returns the internal array itself, so changes the caller makes alter this inventory.
        /// </summary>
        public int[] getAmmo()
        {
            return inventoryAmmo;
        }
        public int getCurrentTrap()
        {
            return currentTrap;
        }

        /// <summary>
        /// Indices outside 0 to NumTraps - 1 are ignored, so -1 cannot be set here, and ammo is not
        /// checked.
        /// </summary>
        public void setCurrentTrap(int index)
        {
            if (index > -1 && index < Asset_Handler.NumTraps)
            {
                currentTrap = index;
            }
        }

        public int getTotalTrapsPlaced()
        {
            return TotoalPlacedTraps;
        }

        public int getTotoalTrapsActivated()
        {
            return TotoalTrapsActivated;
        }

        /// <summary>
        /// Moves the selection to the next (dir true) or previous (dir false) trap type with a
        /// nonzero ammo count, without wrapping. If none is found the selection stays. Example with
        /// ammo [5, 0, 0, 3]: from 0 forward it picks 3, and from 3 backward it picks 0.
        /// </summary>
        public void changeSelectedTrap(bool dir)
        {
            if (dir)
            {
                if (currentTrap < Asset_Handler.NumTraps - 1)
                {
                    int start = 0;
                    // With nothing selected (-1), the forward search starts at type 0.
                    if (currentTrap != -1)
                    {
                        start = currentTrap + 1;
                    }
                    for (int i = start; i < Asset_Handler.NumTraps; ++i)
                    {
                        if (inventoryAmmo[i] != 0)
                        {
                            currentTrap = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Moving backward needs a selection above 0, so from -1 or 0 nothing changes.
                if (currentTrap > 0)
                {
                    int start = Asset_Handler.NumTraps - 1;
                    if (currentTrap != -1)
                    {
                        start = currentTrap - 1;
                    }
                    for (int i = start; i >= 0; --i)
                    {
                        if (inventoryAmmo[i] != 0)
                        {
                            currentTrap = i;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws every trap with the technique named by TechName. An unrecognised name keeps
        /// whatever technique the effect last had.
        /// </summary>
        public void draw(Vector3 camPos, string TechName)
        {
            for (int i = 0; i < numTraps; ++i)
            {
                int ammoIndex = trapID[i];
                Matrix[] Transforms = new Matrix[Asset_Handler.traps[ammoIndex].model.Bones.Count];

                world = Matrix.CreateRotationY(YRot[i]) * Matrix.CreateTranslation(position[i]);
                // The model is shared by all traps of one type, so its root transform is
                // overwritten for each trap, and the bone copy must come after this assignment.
                Asset_Handler.traps[ammoIndex].model.Root.Transform = world;
                Asset_Handler.traps[ammoIndex].model.CopyAbsoluteBoneTransformsTo(Transforms);
                effect.Parameters["view_proj_matrix"].SetValue(VIEW * PROJECTION);
                effect.Parameters["EyeLoc"].SetValue(camPos);
                //   for accessing the objects in the model file and setting the States
                if (TechName == "Toon")
                {
                    setToonPassParams(i);
                }
                else if (TechName == "NormalDepth")
                {
                    setDepthPassParams();
                }
                else if (TechName == "DirectionalLightSpecular")
                {
                    setSingleDirectionalLightParams(i);
                }

                foreach (ModelMesh mesh in Asset_Handler.traps[ammoIndex].model.Meshes)
                {
                    // Each mesh uses its parent bone's absolute transform, which already includes
                    // the trap's world matrix from the root.
                    effect.Parameters["World"].SetValue(Transforms[mesh.ParentBone.Index]);
                    mesh.Draw();
                }

                if (particles[i] != null)
                {
                    // The camera distance is passed to the particles as their draw scale.
                    float distance = Vector3.Distance(camPos, position[i]);
                    particles[i].Draw(distance);
                }


            }
        }

        /// <summary>
        /// Sets the params for Toon rendering the trap model. This function is NOT optimised.
        /// </summary>
        public void setToonPassParams(int i)
        {
            effect.CurrentTechnique = effect.Techniques["Toon"];
            effect.Parameters["lightEnable"].SetValue(true);
            effect.Parameters["view_proj_matrix"].SetValue(VIEW * PROJECTION);
            effect.Parameters["amb"].SetValue(Point_Light.getAmbient());
            // index is the trap type, and it selects that type's diffuse texture.
            int index = trapID[i];
            effect.Parameters["Texture"].SetValue(Asset_Handler.traps[index].diffuseTex);
            effect.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
            effect.Parameters["enableTextureScroll"].SetValue(false);
            // The nearest point light is used. With none found (-1), lighting is turned off.
            int pl1_index = Point_Light.getNearestLightID(position[i]);

            if (pl1_index != -1)
            {
                effect.Parameters["LightPosition"].SetValue(Point_Light.getPosition(pl1_index));
                effect.Parameters["LightColor"].SetValue(Point_Light.getColor(pl1_index));
                effect.Parameters["LightAttenuation"].SetValue(Point_Light.getAttenuation(pl1_index));
            }
            else
            {
                effect.Parameters["lightEnable"].SetValue(false);
            }
        }
         /// <summary>
        /// Sets the specific params for NormalDepth.
        /// </summary>
        public void setDepthPassParams()
        {
            effect.CurrentTechnique = effect.Techniques["NormalDepth"];
        }
        /// <summary>
        /// Sets the specific params for DirectionLighSpecular. This function is NOT optimised.
        /// </summary>
        public void setSingleDirectionalLightParams(int i)
        {
            effect.CurrentTechnique = effect.Techniques["DirectionalLightSpecular"];
            effect.Parameters["lightEnable"].SetValue(true);
            effect.Parameters["amb"].SetValue(Point_Light.getAmbient());
            effect.Parameters["enableTextureScroll"].SetValue(false);

            effect.Parameters["lightDir1"].SetValue(Graphics_Settings.LightDir);
            // The directional light colour is widened to a Vector4 with an alpha of 1.
            effect.Parameters["lightColor1"].SetValue(new Vector4(Graphics_Settings.LightColor, 1.0f));

            int index = trapID[i];
            effect.Parameters["Texture"].SetValue(Asset_Handler.traps[index].diffuseTex);
            effect.Parameters["GlowTexture"].SetValue(Asset_Handler.glowMap);
        }
    }
}
