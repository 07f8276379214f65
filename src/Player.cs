/*
 * Drives the single player character as static state, using a request-then-apply pattern.
 * StaticInit must run before Load, because Load passes the stored device and projection on to
 * Traps.StaticInit. The input handlers, update and setHealth write a requested status into
 * switch2Status and, for input, a facing direction into playerForwardVector. Each update first
 * applies that request through statusUpdate, which starts the matching animation and commits
 * playerStatus, then moves the character, updates weapon, traps and particle, and reports finish,
 * victory or death. Score doubles as the tackle budget, and health regenerates slowly when low.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace PhantasmLib
{
	public static class Player
	{
        /// <summary>
        /// Facing direction handed to the character's move and PlayerUpdate each frame; set by the
        /// input handlers, or by lookAT while attacking.
        /// </summary>
        public static Vector3 playerForwardVector = Vector3.Backward;
        private static float playerYRot = 0.0f;
        private static Vector3 NoCOllisionFV = Vector3.Backward;
        /// <summary>
        /// Accumulated camera yaw from the right stick, never reset here; the orbit camera mapping
        /// rotates the stick direction by it.
        /// </summary>
        public static float cameraRotY = 0.0f;
        /// <summary>
        /// Field default is 0, but Load sets it to 100. Requesting a tackle needs it above 0, and
        /// statusUpdate takes 1 from it per update while the tackle runs.
        /// </summary>
        private static float score = 0.0f;
        private static float health = 100.0f;
        //Timer waits 3 seconds before the health is incremented
        private static float healthTimer = 0.0f;

        //Animation Input Buffering, flag to check when player should start buffering input
        private static bool startBufferingInput = false;
        /// <summary>
        /// Attack statuses pressed while an attack animation runs; if the running attack is among
        /// them when it ends, update repeats that attack.
        /// </summary>
        private static IList<PlayerAnimStatus> BufferedStatus = new List<PlayerAnimStatus>();

        /// <summary>
        /// The status whose animation is actually playing; only statusUpdate changes it.
        /// </summary>
        public static PlayerAnimStatus playerStatus;

		/// <summary>
		/// Null until Load, so most members that dereference it need Load to have run first.
		/// </summary>
		private static Characters player;
		/// <summary>
		/// World position as returned by the character's move or setTranslate; the particle follows
		/// it and lookAT measures from it.
		/// </summary>
		public static Vector3 translate;
		public static float Y_offset;
        /// <summary>
        /// Pending status request; it is applied at the start of the next update, not at the moment
        /// input is read.
        /// </summary>
        private static PlayerAnimStatus switch2Status;
		//Scene Variables:
		private static int Bone2Attach;
		private static Vector3 NoCollisionTranslate;
        private static GraphicsDevice DEVICE;
        private static Matrix VIEW;
        private static Matrix PROJECTION;

        /// <summary>
        /// Right-stick camera delta: update zeroes it every frame and the gamepad HandleInput adds
        /// to it, so it holds only what was added since the last update.
        /// </summary>
        public static Vector2 cameraRotation;

        //Prop Variables
        private static Weapons weapon;

        //Traps
        private static Traps traps;

        //Particle Specific Variables
        private static int pickupItemParticleIndex;
        /// <summary>
        /// Both particle indices keep the last matching settings entry; if no name matches, the
        /// index keeps its previous value, 0 on first Load.
        /// </summary>
        private static int interactLevelObjectIndex;
        private static cParticle particle;

        /// <summary>
        /// Must precede Load, since Load hands DEVICE and PROJECTION to the traps.
        /// </summary>
        public static void StaticInit(GraphicsDevice dev, Matrix projection)
        {
            DEVICE = dev;
            PROJECTION = projection;
        }

        /// <summary>
        /// Resets position, facing, health 100 and score 100, builds a new character, weapon and
        /// traps, and looks up particle settings by name.
        /// </summary>
        public static void Load(int CharID, Vector3 playerSpawn, float HUE)
        {
            translate = playerSpawn;
            NoCollisionTranslate = playerSpawn;
            player = new Characters(CharID, playerSpawn, null, HUE, EnemyLookATType.NONE, -1);
            playerYRot = 0.0f;
            playerForwardVector = Vector3.Backward;
            health = 100.0f;
            score = 100f;

            //Pickup Particle
            for (int i = 0; i < Asset_Handler.numParticles; i++)
            {
                // The loop does not break, so with duplicate names the later entry wins.
                if (Asset_Handler.ParticleSettings[i].Name == "CollisionParticle")
                {
                    pickupItemParticleIndex = i;
                }
            }

            //Level Interact Particle
            for (int i = 0; i < Asset_Handler.numParticles; i++)
            {
                if (Asset_Handler.ParticleSettings[i].Name == "stars")
                {
                    interactLevelObjectIndex = i;
                }
            }
            
            // No particle is active until one of the initialize methods runs.
            particle = null;
            playerStatus = PlayerAnimStatus.Idle;
			Bone2Attach = player.getBone2AttachProp();
			Y_offset = player.getYOffset();
            //Initiate the weapon
            weapon = new Weapons();

            //Initiate traps
            Traps.StaticInit(PROJECTION, DEVICE);
            traps = new Traps();
        }

        /// <summary>
        /// Replaces any active particle; only one particle is tracked at a time.
        /// </summary>
        public static void initializePickupParticle()
        {
            particle = new cParticle(pickupItemParticleIndex);
        }

        public static void initializeInteractionParticle()
        {
            particle = new cParticle(interactLevelObjectIndex);
        }

        //Reports whether the player reached the finish box, killed all enemies or died
        public static PlayerGameStatus update(GameTime gameTime, Matrix View)
		{
            VIEW = View;
            // The pending request is applied before moving, so this frame's animation and weapon
            // already reflect it.
            statusUpdate(switch2Status);
            //Calculate Player Translation
            translate = player.move(playerForwardVector);
            //Update Player Animation
            bool attackEnd = false;
            // Its result is used below as the signal that the current attack animation finished.
            attackEnd = player.PlayerUpdate(gameTime, playerForwardVector, VIEW);

            // update global traps on scene
            Traps.StaticUpdate(VIEW);
            //Update player's trap
            traps.update((float)gameTime.ElapsedGameTime.TotalSeconds);

            //Update the weapon
            if (playerStatus == PlayerAnimStatus.Quick_Attack || playerStatus == PlayerAnimStatus.Heavy_Attack ||
                playerStatus == PlayerAnimStatus.Move_Attack)
            {
                // A zero vector is treated as no target, so no turning happens then.
                var enemyPos = EnemyManager.getNearestVisibleEnemy();

                weapon.update(gameTime, VIEW, enemyPos);
                
                if (enemyPos != Vector3.Zero)
                {
                    lookAT(enemyPos);
                }
                if (attackEnd)
                {
                    // When the attack ends, the default is Idle, but if buffering was on and the
                    // same attack was pressed again during it, that attack repeats. The buffer and
                    // the weapon's fire delay are reset either way.
                    switch2Status = PlayerAnimStatus.Idle;
                    if (startBufferingInput && BufferedStatus.Contains(playerStatus))
                    {
                        switch2Status = playerStatus;
                    }
                    BufferedStatus.Clear();
                    weapon.resetFireDelay();
                }
                else
                {
                    // While the attack runs, it keeps requesting itself, so the next statusUpdate
                    // sees no change; the input handlers can still replace the request after this.
                    switch2Status = playerStatus;
                }
            }
            else
            {
                // Non-attack requests fall back to Idle every frame, so Walk, Move, Tackle or Hurt
                // persist only while something keeps requesting them.
                switch2Status = PlayerAnimStatus.Idle;
                weapon.update(gameTime, VIEW, Vector3.Zero);
            }

            //Update Particle if needed
            if(particle != null)
            {
                // The particle is positioned at the player each frame.
                particle.Update((float)gameTime.ElapsedGameTime.TotalSeconds, Matrix.CreateTranslation(translate));
            }

            // Cleared before the next HandleInput call adds to it.
            cameraRotation = Vector2.Zero;

            // Finish and victory are checked before death, so either one wins over zero health on
            // the same frame.
            if (SceneBoundingBoxes.levelEndBoxExists && SceneBoundingBoxes.CollisionLevelEndBox(player.getGlobalBox()) != ContainmentType.Disjoint)
                return PlayerGameStatus.ReachedFinishedBox;
            else if (Spawns_Manager.AllWavesCompleted)
                return PlayerGameStatus.KilledAllEnemies;

            // Returns before regeneration, so the regen timer does not advance once dead; the
            // Death request is applied on the next update.
            if (health <= 0)
            {
                switch2Status = PlayerAnimStatus.Death;

                return PlayerGameStatus.Death;
            }

            // Regeneration example: health 12 gains 5 after 3000 ms to reach 17, then 5 more to
            // 22, where it stops. The timer is not reset when health climbs to 20 or above by
            // other means, so leftover time counts toward the next low-health period.
            if (health < 20)
            {
                // This adds the whole elapsed time in milliseconds.
                healthTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (healthTimer >= 3000)
                {
                    health += 5;
                    healthTimer = 0.0f;
                }
            }

            return PlayerGameStatus.None;
        }

        /// <summary>
        /// Returns zero before Load instead of dereferencing a null character.
        /// </summary>
        public static Vector3 getVelocity()
        {
            if (player != null)
                return player.getVelocity();

            return Vector3.Zero;
        }

        public static void HandleInput(GamePadState currentGamePadState, GamePadState oldGamePadState, String camType)
        {
            var leftThumbStick = currentGamePadState.ThumbSticks.Left;
            var rightThumbStick = currentGamePadState.ThumbSticks.Right;

            // Full stick deflection adds 1/60 per call, so 60 calls at full tilt add 1 radian.
            cameraRotation.X += currentGamePadState.ThumbSticks.Right.Y / 60.0f;
            cameraRotation.Y += currentGamePadState.ThumbSticks.Right.X / 60.0f;

            cameraRotY += currentGamePadState.ThumbSticks.Right.X / 60.0f;

            // Tackle is level-triggered: it is requested every call while A is held and score
            // stays positive.
            if (currentGamePadState.IsButtonDown(Buttons.A) && score > 0)
            {
                switch2Status = PlayerAnimStatus.Tackle;
            }

            // Below 0.5 of stick length requests Walk and above it Move. Exactly 0.5 leaves the
            // request as it was. A running attack and a pending Tackle are not overridden by movement.
            if (leftThumbStick.Length() > 0)
            {
                if(playerStatus != PlayerAnimStatus.Move_Attack && playerStatus != PlayerAnimStatus.Quick_Attack && playerStatus != PlayerAnimStatus.Heavy_Attack && switch2Status != PlayerAnimStatus.Tackle)
                {
                    if (leftThumbStick.Length() < 0.5f)
                    {
                        switch2Status = PlayerAnimStatus.Walk;
                    }
                    if (leftThumbStick.Length() > 0.5f)
                    {
                        switch2Status = PlayerAnimStatus.Move;
                    }
                }
                    
                // In orbit mode the direction is camera-relative. Stick up (0,1) gives (0,0,-1)
                // before rotation, and cameraRotY then turns it by the camera's yaw.
                if (camType == "CAMERA_ORBIT")
                {
                    // Normalizing keeps only the direction, so deflection affects Walk versus Move
                    // and not the facing vector's length.
                    leftThumbStick.Normalize();
                    Console.WriteLine(cameraRotY);
                    playerForwardVector.X = leftThumbStick.X;
                    playerForwardVector.Y = 0f;
                    playerForwardVector.Z = -leftThumbStick.Y;
                    playerForwardVector = Vector3.Transform(playerForwardVector, Matrix.CreateRotationY(cameraRotY));
                }
                else
                {
                    // Fixed mapping for other cameras: stick Y drives world X and stick X drives
                    // world Z, so stick up (0,1) faces (1,0,0).
                    leftThumbStick.Normalize();
                    playerForwardVector.X = leftThumbStick.Y;
                    playerForwardVector.Y = 0;
                    playerForwardVector.Z = leftThumbStick.X;
                }
                
            }
            else if(playerStatus == PlayerAnimStatus.Move_Attack)
            {
                switch2Status = PlayerAnimStatus.Idle;
            }
            else if (playerStatus == PlayerAnimStatus.Tackle || switch2Status == PlayerAnimStatus.Tackle)
            {
                switch2Status = PlayerAnimStatus.Idle;
            }

            // Edge-triggered on the press. Because movement was already requested above in this
            // call, pressing X while requesting Move turns into a running attack.
            if (currentGamePadState.IsButtonDown(Buttons.X) && !oldGamePadState.IsButtonDown(Buttons.X))
            {
                if (switch2Status == PlayerAnimStatus.Move || switch2Status == PlayerAnimStatus.Move_Attack)
                {
                    switch2Status = PlayerAnimStatus.Move_Attack;
                }
                else
                {
                    switch2Status = PlayerAnimStatus.Quick_Attack;
                }
                
                if (startBufferingInput)
                {
                    BufferedStatus.Add(switch2Status);
                }
            }

            // Handled after X, so pressing both on the same frame yields a heavy attack.
            if (currentGamePadState.IsButtonDown(Buttons.Y) && !oldGamePadState.IsButtonDown(Buttons.Y))
            {
                switch2Status = PlayerAnimStatus.Heavy_Attack;

                if (startBufferingInput)
                {
                    BufferedStatus.Add(switch2Status);
                }
            }

            if (currentGamePadState.IsButtonDown(Buttons.B) && !oldGamePadState.IsButtonDown(Buttons.B))
            {
                traps.PlaceTrap();
            }

            //TRAP INVENTORY INPUT
            if (currentGamePadState.IsButtonDown(Buttons.RightShoulder) && !oldGamePadState.IsButtonDown(Buttons.RightShoulder))
                traps.changeSelectedTrap(true);

            if (currentGamePadState.IsButtonDown(Buttons.LeftShoulder) && !oldGamePadState.IsButtonDown(Buttons.LeftShoulder))
                traps.changeSelectedTrap(false);

            //WEAPON INVENTORY INPUT
            if (currentGamePadState.Triggers.Left > 0.5 && oldGamePadState.Triggers.Left < 0.5) 
                Player.changeWeapon(false);

            if (currentGamePadState.Triggers.Right > 0.5 && oldGamePadState.Triggers.Right < 0.5)
                Player.changeWeapon(true);

            // DPadUp refills weapon and trap ammo.
            if (currentGamePadState.IsButtonDown(Buttons.DPadUp) && !oldGamePadState.IsButtonDown(Buttons.DPadUp))
                Player.AddAllAmmo();
        }

        /// <summary>
        /// Reduced gamepad scheme: no camera rotation, no weapon attacks or switching, and a fixed
        /// stick mapping. Right trigger held requests a tackle, and the left trigger edge places a
        /// trap.
        /// </summary>
        public static void DGHandleInput(GamePadState currentGamePadState, GamePadState oldGamePadState, String camType)
        {
            var leftThumbStick = currentGamePadState.ThumbSticks.Left;
            var rightThumbStick = currentGamePadState.ThumbSticks.Right;

            if (currentGamePadState.Triggers.Right > 0.5 && score > 0)
            {
                switch2Status = PlayerAnimStatus.Tackle;
            }

            if (leftThumbStick.Length() > 0)
            {
                // Unlike HandleInput, only a running attack and a pending tackle block movement
                // requests here.
                if(playerStatus != PlayerAnimStatus.Move_Attack && switch2Status != PlayerAnimStatus.Tackle)
                {
                    if (leftThumbStick.Length() < 0.5f)
                    {
                        switch2Status = PlayerAnimStatus.Walk;
                    }
                    if (leftThumbStick.Length() > 0.5f)
                    {
                        switch2Status = PlayerAnimStatus.Move;
                    }
                }

                leftThumbStick.Normalize();
                playerForwardVector.X = leftThumbStick.Y;
                playerForwardVector.Y = 0;
                playerForwardVector.Z = leftThumbStick.X;
            }
            else if(playerStatus == PlayerAnimStatus.Move_Attack)
            {
                switch2Status = PlayerAnimStatus.Idle;
            }
            else if (playerStatus == PlayerAnimStatus.Tackle || switch2Status == PlayerAnimStatus.Tackle)
            {
                switch2Status = PlayerAnimStatus.Idle;
            }

            if (currentGamePadState.Triggers.Left > 0.5 && oldGamePadState.Triggers.Left < 0.5)
            {
                traps.PlaceTrap();
            }
        }

        /// <summary>
        /// Keyboard scheme without attacks or Walk. Left and Right set an absolute yaw, while Up
        /// and Down add or subtract 20 degrees per call for as long as they are held.
        /// </summary>
        public static void HandleInput(KeyboardState currentKeyState, KeyboardState oldKeyState, String camType)
        {
            if (currentKeyState.IsKeyDown(Keys.Space) && score > 0)
            { 
                switch2Status = PlayerAnimStatus.Tackle;
            }

            if (currentKeyState.IsKeyDown(Keys.Left))
            { 
                // Forward is Vector3.Backward (0,0,1) rotated by the yaw, so 180 degrees gives
                // (0,0,-1) and 0 gives (0,0,1).
                playerYRot = MathHelper.ToRadians(180.0f);
                playerForwardVector = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(playerYRot));
                if (switch2Status != PlayerAnimStatus.Tackle)
                {
                    switch2Status = PlayerAnimStatus.Move;
                }
            }
            else if (currentKeyState.IsKeyDown(Keys.Right))
            { 
                playerYRot = MathHelper.ToRadians( 0.0f);
                playerForwardVector = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(playerYRot));
                if (switch2Status != PlayerAnimStatus.Tackle)
                {
                    switch2Status = PlayerAnimStatus.Move;
                }
            }

            if (currentKeyState.IsKeyDown(Keys.Up))
            { 
                // This runs every frame the key is down, so holding Up for 9 frames turns 180
                // degrees; it also adds onto a yaw just set by Left or Right in the same call.
                playerYRot += MathHelper.ToRadians(20f);
                playerForwardVector = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(playerYRot));
                if (switch2Status != PlayerAnimStatus.Tackle)
                {
                    switch2Status = PlayerAnimStatus.Move;
                }
            }
            if (currentKeyState.IsKeyDown(Keys.Down))
            { 
                playerYRot -= MathHelper.ToRadians(20f);
                playerForwardVector = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(playerYRot));
                if (switch2Status != PlayerAnimStatus.Tackle)
                {
                    switch2Status = PlayerAnimStatus.Move;
                }
            }


            if (currentKeyState.IsKeyDown(Keys.LeftControl) && !oldKeyState.IsKeyDown(Keys.LeftControl))
            {
                traps.PlaceTrap();
            }

            if (currentKeyState.IsKeyDown(Keys.RightShift) && !oldKeyState.IsKeyDown(Keys.RightShift))
            {
                traps.changeSelectedTrap(true);
            }

            if (currentKeyState.IsKeyDown(Keys.LeftShift) && !oldKeyState.IsKeyDown(Keys.LeftShift))
            {
                traps.changeSelectedTrap(false);
            }
        }
        /// <summary>
        /// Null checks let this run before Load without a crash.
        /// </summary>
        public static void AddAllAmmo()
        {
            if(weapon != null)
                weapon.addAllAmmo();

            if(traps != null)
                traps.AddAllAmmo();
        }

        public static void setCurrentTrap(int index)
        {
            traps.setCurrentTrap(index);
        }

        public static int getNumTrapsPlaced()
        {
            return traps.getTotalTrapsPlaced();
        }

        public static int getNumTrapsActivated()
        {
            return traps.getTotoalTrapsActivated();
        }

        /// <summary>
        /// The parameter hides the field, so the Move assignment below changes only this call's
        /// request, not the stored switch2Status.
        /// </summary>
        private static void statusUpdate(PlayerAnimStatus switch2Status)
		{

            // The tackle drains score by 1 per update: with score 100, it lasts at most 100
            // updates before being forced to Move.
            if (playerStatus == PlayerAnimStatus.Tackle)
            {
                //Duration of the tackle
                //After some time game wants to back to normal status
                score--;
                if (score <= 0)
                    switch2Status = PlayerAnimStatus.Move;
            }

            // Acts only on a real change. Any change stops input buffering, and the weapon is told
            // the new status before the animation starts.
            if (switch2Status != playerStatus)
            {
                startBufferingInput = false;
                //Update weapon status if necessary
                weapon.statusUpdate(switch2Status);
                
                // Non-attack animation names are the lowercased status name, for example Move
                // becomes "move". Idle while holding a weapon plays "weaponidle".
                if ( switch2Status != PlayerAnimStatus.Quick_Attack && 
                    switch2Status != PlayerAnimStatus.Heavy_Attack && 
                    switch2Status != PlayerAnimStatus.Move_Attack)
                {
                    string animStr = switch2Status.ToString();
                    if (weapon.weaponID != -1 && switch2Status == PlayerAnimStatus.Idle)
                    {
                        animStr = "weaponidle";
                    }

                    animStr = animStr.ToLower();
                    player.startAnimation(animStr);
                    playerStatus = switch2Status;
                }

                // Attacks need a weapon. With weaponID -1 no animation starts and playerStatus
                // stays unchanged, so the request is effectively ignored.
                if (switch2Status == PlayerAnimStatus.Quick_Attack)
                {
                    if (weapon.weaponID != -1)
                    {
                        //PROP WEAPON
                        if (weapon.weaponID < Asset_Handler.NumProps)
                        {
                            string animStr = Asset_Handler.props[weapon.weaponID].propName;
                            // The prefix is stripped and the attack kind prepended, for example
                            // "swm_Axe" becomes "quick_axe".
                            animStr = animStr.Replace("swm_", "");
                            animStr = "quick_" + animStr;
                            animStr = animStr.ToLower();
                            player.startAnimation(animStr);
                            playerStatus = switch2Status;
                        }
                        //SKINNEDMODEL WEAPON
                        else
                        {
                            int Index = weapon.weaponID - Asset_Handler.NumProps;
                            string animStr = Asset_Handler.skinProps[Index].propName;
                            animStr = animStr.Replace("sknwm_", "");
                            animStr = "quick_" + animStr;
                            animStr = animStr.ToLower();
                            player.startAnimation(animStr);
                            playerStatus = switch2Status;
                        }

                        // Buffering starts fresh with each attack, so only presses made during
                        // this attack can repeat it.
                        startBufferingInput = true;
                        BufferedStatus.Clear();
                    }
                }
                else if (switch2Status == PlayerAnimStatus.Heavy_Attack)
                {
                    if (weapon.weaponID != -1)
                    {
                        //PROP WEAPON
                        if (weapon.weaponID < Asset_Handler.NumProps)
                        {
                            string animStr = Asset_Handler.props[weapon.weaponID].propName;
                            animStr = animStr.Replace("swm_", "");
                            animStr = "heavy_" + animStr;
                            animStr = animStr.ToLower();
                            player.startAnimation(animStr);
                            playerStatus = switch2Status;
                        }
                        //SKINNEDMODEL WEAPON
                        else
                        {
                            int Index = weapon.weaponID - Asset_Handler.NumProps;
                            string animStr = Asset_Handler.skinProps[Index].propName;
                            animStr = animStr.Replace("sknwm_", "");
                            animStr = "heavy_" + animStr;
                            animStr = animStr.ToLower();
                            player.startAnimation(animStr);
                            playerStatus = switch2Status;
                        }

                        startBufferingInput = true;
                        BufferedStatus.Clear();
                    }
                }
                else if (switch2Status == PlayerAnimStatus.Move_Attack)
                {
                    if (weapon.weaponID != -1)
                    {
                        //PROP WEAPON
                        if (weapon.weaponID < Asset_Handler.NumProps)
                        {
                            string animStr = Asset_Handler.props[weapon.weaponID].propName;
                            animStr = animStr.Replace("swm_", "");
                            animStr = "move_" + animStr;
                            animStr = animStr.ToLower();
                            player.startAnimation(animStr);
                            playerStatus = switch2Status;
                        }
                        //SKINNEDMODEL WEAPON
                        else
                        {
                            int Index = weapon.weaponID - Asset_Handler.NumProps;
                            string animStr = Asset_Handler.skinProps[Index].propName;
                            animStr = animStr.Replace("sknwm_", "");
                            animStr = "move_" + animStr;
                            animStr = animStr.ToLower();
                            player.startAnimation(animStr);
                            playerStatus = switch2Status;
                        }

                        startBufferingInput = true;
                        BufferedStatus.Clear();
                    }
                }
            }
		}
		public static void SetTraslate(Vector3 NewTranslate)
		{
			// The character may adjust the requested position; its returned value is what gets
			// stored.
			translate = player.setTranslate(NewTranslate);
		}
		public static Vector3 getForwardVector()
		{
			return playerForwardVector;
		}
		public static Matrix getWorldMatrix()
		{
			return player.getWorld();
		}
		public static float getYRot()
		{
			return playerYRot;
		}
		public static void setYRot(float rot)
		{
			// Adds to the current yaw rather than replacing it.
			playerYRot += rot;
		}
		public static String getHealthHUDFG()
		{
			return player.getHealthHUDFG();
		}
		public static String getHealthHUDBG()
		{
			return player.getHealthHUDBG();
		}
		public static void setHue(float Hue)
		{
			player.setHUE(Hue);
        }
        public static void changeWeapon(bool direction)
        {
            weapon.changeWeapon(direction);
        }
        public static CustomBoundingBox getBoundingBox()
        {
            return player.getBoundBox();
        }
        public static BoundingBox getGlobalBoundingBox()
        {
            return player.getGlobalBox();
        }
        public static int AttachBoneID()
        {
            return Bone2Attach;
        }
        public static Matrix AttachBoneWorldMatrix()
        {
            Matrix[] boneWorldTransformations = player.getWorldTransformations();
            // Bone2Attach indexes the character's per-bone world transforms, giving the matrix
            // props are attached to.
            return boneWorldTransformations[Bone2Attach];
        }
        public static void draw(String TechFlag, bool drawBox, GameTime gameTime, Vector3 camPos)
		{
            // Draw order is character, shadow, character particles, the pickup or interaction
            // particle, projectiles, weapon, then traps.
            player.draw(PROJECTION, TechFlag, camPos);
            player.drawShadow(PROJECTION);
            player.drawParticles(camPos);

            if (particle != null)
            {
                float distance = Vector3.Distance(camPos, translate);
                // The particle is given its distance from the camera.
                particle.Draw(distance);
            }

            player.drawProjectiles(camPos, PROJECTION);

            //Draw weapon
            weapon.draw(gameTime, TechFlag, camPos);

            //Draw traps
            traps.draw(camPos, TechFlag);
        }
        public static void setWeaponAmmo(Int32 value, Int32 arrayIndex, Boolean weaponType)
        {
            weapon.addAmmo(value, arrayIndex, weaponType);
        }
        public static void setTrapAmmo(Int32 value, Int32 arrayIndex)
        {
            // The trap inventory takes the index first and the amount second, the reverse of this
            // method's parameters.
            traps.AddAmmo(arrayIndex, value);
        }
        public static void CheckEnemyTrapCollision()
        {
            IList<Vector3> enemyPositions = EnemyManager.getPositionArray();
            IList<EnemyType> types = EnemyManager.getEnemyType();

            // Traps test enemy positions and types for hits; the lists are emptied afterwards.
            traps.collisionDetection(enemyPositions, types);

            enemyPositions.Clear();
            enemyPositions = null;

            types.Clear();
            types = null;
        }

        public static float getHealth()
        {
            return health;
        }
        public static void setHealth(float increment)
        {
            // Negative values are damage. Hurt is only requested from Idle, so hits do not
            // interrupt moves or attacks. Health has no lower bound here, and the next update
            // reports death once it reaches 0.
            if (increment < 0)
            {
                if (playerStatus == PlayerAnimStatus.Idle)
                    switch2Status = PlayerAnimStatus.Hurt;

                health += increment;
            }
            else // player gathering something to recover health (health fruits, health stations,...)
            {
                // Healing clamps at 100 and is ignored at or above it: 90 plus 25 gives 115, which
                // is cut to 100. An increment of zero lands here and changes nothing.
                if (health < 100)
                { // only add while below the maximum
                    health += increment;
                    if (health > 100)
                        health = 100;
                } // else -> keep the health on max 100 the player is already healthy 8)
            }
        }

        public static float getScore()
        {
            return score;
        }
        public static void setScore(float increment)
        {
            // Score is also the tackle budget, so gains here lengthen tackles.
            score += increment;
        }
        public static Int32[] getTrapInventoryAmmo()
        {
            return traps.getAmmo();
        }
        public static Int32 getCurrentTrap()
        {
            return traps.getCurrentTrap();
        }
        public static Int32[] getWeaponInventoryAmmo()
        {
            return weapon.inventoryAmmo;
        }
        public static Int32 getCurrentWeapon()
        {
            return weapon.weaponID;
        }

        public static void drawBoundingBox()
        {
            player.DrawBoundingBox(VIEW, PROJECTION, true);
        }

        public static void lookAT(Vector3 target)
        {
            // Turns the current yaw toward the target on the ground plane (X and Z), using
            // Asset_Handler.TurnToFace with rate 0.9.
            playerYRot = Asset_Handler.TurnToFace(new Vector2(translate.X, translate.Z), new Vector2(target.X, target.Z), playerYRot, 0.9f);

            // Forward is rebuilt from the yaw as (cos, 0, sin), so yaw 0 faces +X here.
            Vector2 forwardDirection = new Vector2((float)Math.Cos(playerYRot), (float)Math.Sin(playerYRot));
            playerForwardVector = new Vector3(forwardDirection.X, 0, forwardDirection.Y);
        }
    }
}
