/*
 * Plays a rigid-body keyframe animation per bone and raises trigger flags for particles,
 * projectiles and sounds. startAnimation binds an animation and allocates the trigger arrays.
 * update then calls Animate for every bone: Animate checks the triggers against the bone's current
 * keyframe, advances its progress by the bone's speed, steps its keyframe pair by the bone's mode
 * when progress reaches 1, and writes the blended pose through Animate_forward. Each bone keeps
 * its own keyframe pair, progress and end flags, so bones can run at different speeds and in
 * different modes. Callers read the pose arrays and trigger getters after each update.
 */
using Microsoft.Xna.Framework;


namespace PhantasmLib
{
    public class StaticModelAnimator
    {
        /// <summary>
        /// Size of every per-bone array, fixed at construction.
        /// </summary>
        public int numBones;

        /// <summary>
        /// Current pose per bone. Animate_forward and the setters write it, and getTransValues
        /// returns it by reference.
        /// </summary>
        Vector3[] TranslationValues;
        private Vector3[] RotationValues;

        /// <summary>
        /// Set when a bone finishes its current pass. For modes 0 to 2, Animate restarts the bone
        /// in the same call. Any other mode leaves the flag set, so the bone holds its last pose.
        /// </summary>
        public bool[] AnimEndFlag;
        /// <summary>
        /// Used only by mode 2: true while the bone plays forwards, false while it plays backwards.
        /// It starts true, so the first pass runs forwards.
        /// </summary>
        private bool[] BackwardEndFlag;
        /// <summary>
        /// Progress from lowerIndex to upperIndex. It grows by the bone's speed each update and is
        /// reset to 0 on each step. With speed 0.25 it reads 0.25, 0.5 and 0.75, then reaches 1.0
        /// and the bone steps to the next pair, so each segment takes four updates.
        /// </summary>
        private float[] SlerpFactor;
        private bool[] AnimDirectionFlag;
        //Determines the direction of the animation

        private int[] lowerIndex;
        //Determines the current KeyFrame
        private int[] upperIndex;
        //Determines the new KeyFrame

        RigidBodyAnimation CurrentAnimation;
        /// <summary>
        /// Trigger flags indexed by the animation's particle, projectile or sound number, not by
        /// bone. They stay null until startAnimation allocates them.
        /// </summary>
        private bool[] startParticleEmission;
        private bool[] startProjectileEmission;
        private bool[] startSound;
        /// <summary>
        /// Remembers that a sound already fired on its start frame, so it fires only once per visit
        /// to that frame.
        /// </summary>
        private bool[] playedSound;

        /// <summary>
        /// Starts every bone on the segment from keyframe 0 to 1 with zero progress. No animation
        /// is bound yet.
        /// </summary>
        public StaticModelAnimator(int numBone)
        {
            //Initialize the arrays to hold all the values of the Bones
            //Also initialize default values for all the bones (i.e. the start of the Game)
            numBones = numBone;
            SlerpFactor = new float[numBones];
            lowerIndex = new int[numBones];
            upperIndex = new int[numBones];
            AnimEndFlag = new bool[numBones];
            BackwardEndFlag = new bool[numBones];
            AnimDirectionFlag = new bool[numBones];
            RotationValues = new Vector3[numBones];
            TranslationValues = new Vector3[numBones];

            for (int i = 0; i < numBones; i++)
            {
                TranslationValues[i] = Vector3.Zero;
                RotationValues[i] = Vector3.Zero;
                SlerpFactor[i] = 0.0f;
                lowerIndex[i] = 0;
                upperIndex[i] = 1;
                AnimEndFlag[i] = false;
                BackwardEndFlag[i] = true;
            }
        }

        /// <summary>
        /// Binds the animation and allocates fresh trigger arrays sized by its counts. Bone indices
        /// and progress are left as they are; resetAnimation restarts every bone at the first
        /// segment.
        /// </summary>
        public void startAnimation(RigidBodyAnimation anim)
        {
            this.CurrentAnimation = anim;
            startParticleEmission = new bool[CurrentAnimation.numParticles];
            for(int i=0; i<CurrentAnimation.numParticles; i++)
            {
                startParticleEmission[i] = false;
            }

            startProjectileEmission = new bool[CurrentAnimation.numProjectiles];
            for(int i=0; i<CurrentAnimation.numProjectiles; i++)
            {
                startProjectileEmission[i] = false;
            }

            startSound = new bool[CurrentAnimation.numSounds];
            playedSound = new bool[CurrentAnimation.numSounds];
            for(int i = 0; i < CurrentAnimation.numSounds; i++)
            {
                startSound[i] = false;
                playedSound[i] = false;
            }
        }

        /// <summary>
        /// Reads CurrentAnimation, so startAnimation must run first. An animation with no keyframes
        /// leaves all poses unchanged.
        /// </summary>
        public void update()
        {
            if (CurrentAnimation.NumKeyFrames > 0)
            {
                for (int i = 0; i < numBones; i++)
                {
                    //All the animation Calculations are done
                    Animate(i);
                }
            }
        }

        /// <summary>
        /// Returns the live array rather than a copy. Later updates show through, and writes by the
        /// caller change the stored pose.
        /// </summary>
        public Vector3[] getTransValues()
        {
            return TranslationValues;
        }

        public Vector3[] getRotValues()
        {
            return RotationValues;
        }

        public void setTranslationValue(Vector3 newValue, int BoneID)
        {
            TranslationValues[BoneID] = newValue;
        }

        public void setRotationValue(Vector3 newValue, int BoneID)
        {
            RotationValues[BoneID] = newValue;
        }

        /// <summary>
        /// Returns false before startAnimation has allocated the flags. An index outside the
        /// animation's count throws.
        /// </summary>
        public bool getParticleStartEmission(int ArrayIndex)
        {
            if (startParticleEmission != null)
            {
                return startParticleEmission[ArrayIndex];
            }
            else
            {
                return false;
            }
        }

        public bool getProjectileStartEmission(int ArrayIndex)
        {
            if (startProjectileEmission != null)
            {
                return startProjectileEmission[ArrayIndex];
            }
            else
            {
                return false;
            }
        }

        public bool getSoundStart(int ArrayIndex)
        {
            if(startSound != null)
            {
                return startSound[ArrayIndex];
            }
            else
            {
                return false;
            }
        }

        public void Animate( int BoneIndex)
        {
            // Particle flags latch. They are set when the bone sits on the start frame and are
            // cleared only by the index initializers or resetAnimation.
            for (int i = 0; i < CurrentAnimation.numParticles; i++)
            {
                if (CurrentAnimation.ParticleBoneIndex[i] == BoneIndex) //Set the correct bone
                {
                    if (lowerIndex[BoneIndex] == CurrentAnimation.ParticleStartEmissionFrame[i])    //set the correct frame
                    {
                        startParticleEmission[i] = true;    //emit Particle
                    }
                }
            }

            for(int i = 0; i < CurrentAnimation.numProjectiles; i++)
            {
                // A projectile flag is true for a single update. SlerpFactor is still 0 only in
                // the call right after the bone arrived on its start frame, before this call adds
                // the speed.
                if(CurrentAnimation.ProjectileBoneIndex[i] == BoneIndex)
                {
                    //set the correct Bone
                    if(lowerIndex[BoneIndex] == CurrentAnimation.ProjectileStartEmissionFrame[i] && SlerpFactor[BoneIndex] == 0)
                    {
                        //set the correct Frame
                        startProjectileEmission[i] = true;

                    }
                    else
                    {
                        startProjectileEmission[i] = false;
                    }
                }
            }

            // Sounds are checked against bone 0's keyframe only, so they are handled once per
            // update.
            if (BoneIndex == 0)
            {
                for (int i = 0; i < CurrentAnimation.numSounds; i++)
                {
                    // With start frame 2: the first update at lowerIndex 2 fires the sound and
                    // marks it played. Later updates still at 2 keep it silent. Once lowerIndex
                    // leaves 2 the played mark clears, so the next visit fires again.
                    if (lowerIndex[BoneIndex] == CurrentAnimation.soundStartFrame[i] && playedSound[i] == false)
                    {
                        //Play Sound
                        startSound[i] = true;
                        playedSound[i] = true;
                    }else
                    {
                        startSound[i] = false;
                        playedSound[i] = lowerIndex[BoneIndex] == CurrentAnimation.soundStartFrame[i];
                    }
                }
            }

            // The speed is added before the pose is written, so the first update of a segment
            // already shows some progress.
            SlerpFactor[BoneIndex] += CurrentAnimation.BoneAnimationSpeed[BoneIndex]; //Increases the value of SlerpFactor to reach Frame T
            if (SlerpFactor[BoneIndex] >= 1.0)
            {
                // Mode 0 loops with an extra blended segment from the last keyframe back to the
                // first. Mode 1 loops but jumps from the last keyframe to the first. Mode 2
                // alternates forward and backward passes. Any other mode plays forward once and
                // then holds.
                if (CurrentAnimation.BoneAnimationFlag[BoneIndex] == 0)
                {
                    updateKFIndicesForwardInterpolate(BoneIndex);
                }
                else if (CurrentAnimation.BoneAnimationFlag[BoneIndex] == 1)
                {
                    updateKFIndicesForwardJump(BoneIndex);
                }
                else if (CurrentAnimation.BoneAnimationFlag[BoneIndex] == 2)
                {
                    if (BackwardEndFlag[BoneIndex] == true)
                    {
                        updateKFIndicesForwardJump(BoneIndex);
                    }
                    else
                    {
                        updateKFIndicesBackWard(BoneIndex);
                    }
                }
                else
                {
                    if (AnimEndFlag[BoneIndex] != true)
                    {
                        updateKFIndicesForwardJump(BoneIndex);
                    }
                }
              
            }


            // An ended bone writes no pose this update. Modes 0 and 1 reinitialize at the first
            // segment, and mode 2 flips direction and reinitializes at the matching end, so the
            // next update resumes.
            if (!AnimEndFlag[BoneIndex])
            {
                Animate_forward(BoneIndex);
            }
            else //Starts the Animation as soon as the First One Ends
            {
                if(CurrentAnimation.BoneAnimationFlag[BoneIndex] == 0 || CurrentAnimation.BoneAnimationFlag[BoneIndex] == 1)
                {
                    initializeKFIndicesForwards(BoneIndex);
                }
                else
                {
                    if (CurrentAnimation.BoneAnimationFlag[BoneIndex] == 2)
                    {
                        // Toggling before choosing the start point means a finished forward pass
                        // starts a backward one from the last keyframe, and the reverse. With
                        // three keyframes the bone runs forward 0→1 and 1→2, then backward 2→1 and
                        // 1→0, then forward again.
                        BackwardEndFlag[BoneIndex] = !BackwardEndFlag[BoneIndex];

                        if(BackwardEndFlag[BoneIndex] == false)
                        {
                            initializeKFIndicesBackwards(BoneIndex);
                        }
                        else
                        {
                            initializeKFIndicesForwards(BoneIndex);
                        }
                    }
                }        
            }
        }
#region ForwardAnimation
		/// <summary>
		/// Rotation and translation vectors are blended linearly per component. When this runs,
		/// SlerpFactor is below 1 for a positive speed, because reaching 1 either stepped the
		/// indices and reset it or set the end flag, which skips this call.
		/// </summary>
		public void Animate_forward( int boneIndex )
		{
			if( CurrentAnimation.NumKeyFrames == 1 ) //Animation with just One Key frame
			{
				RotationValues[boneIndex] = CurrentAnimation.kFrames[lowerIndex[boneIndex]].RotationValues[boneIndex];
				TranslationValues[boneIndex] = CurrentAnimation.kFrames[lowerIndex[boneIndex]].TranslationValues[boneIndex];
			}
			else if( CurrentAnimation.NumKeyFrames > 1 ) //Animation with more than one Key frame
			{
				var currentRotation = CurrentAnimation.kFrames[lowerIndex[boneIndex]].RotationValues[boneIndex];
				var newRotation = CurrentAnimation.kFrames[upperIndex[boneIndex]].RotationValues[boneIndex];
                RotationValues[boneIndex] = Vector3.Lerp(currentRotation, newRotation, SlerpFactor[boneIndex]);
                TranslationValues[boneIndex] = Vector3.Lerp(CurrentAnimation.kFrames[lowerIndex[boneIndex]].TranslationValues[boneIndex], CurrentAnimation.kFrames[upperIndex[boneIndex]].TranslationValues[boneIndex], SlerpFactor[boneIndex]);

			}
		}
#endregion

        /// <summary>
        /// Restarts every bone forwards, including mode 2 bones, and clears every trigger. It
        /// writes the trigger arrays, so startAnimation must run first.
        /// </summary>
        public void resetAnimation()
        {
            for (int i = 0; i < numBones; i++)
            {
                initializeKFIndicesForwards(i);
                BackwardEndFlag[i] = true;
            }
            for(int i = 0; i < CurrentAnimation.numParticles; i++)
            {
                startParticleEmission[i] = false;
            }
            for (int i = 0; i < CurrentAnimation.numProjectiles; i++)
            {
                startProjectileEmission[i] = false;
            }
            for(int i = 0; i < CurrentAnimation.numSounds; i++)
            {
                startSound[i] = false;
                playedSound[i] = false;
            }
        }

		/// <summary>
		/// Puts the bone on the segment from keyframe 0 to 1 and clears its end flag. Triggers
		/// whose start frame is 0 are left alone, since the next Animate call runs on frame 0 and
		/// can raise them again.
		/// </summary>
		private void initializeKFIndicesForwards(int BoneIndex)
        {
            lowerIndex[BoneIndex] = 0;
            upperIndex[BoneIndex] = 1;
            SlerpFactor[BoneIndex] = 0.0f;
            AnimEndFlag[BoneIndex] = false;
            for(int i = 0; i < CurrentAnimation.numParticles; i++)
            {
                if(CurrentAnimation.ParticleBoneIndex[i] == BoneIndex)
                {
                    if(CurrentAnimation.ParticleStartEmissionFrame[i] != 0)
                    {
                        startParticleEmission[i] = false;
                    }
                }
            }
            for(int i = 0; i < CurrentAnimation.numProjectiles; i++)
            {
                if(CurrentAnimation.ProjectileBoneIndex[i] == BoneIndex)
                {
                    if(CurrentAnimation.ProjectileStartEmissionFrame[i] != 0)
                    {
                        startProjectileEmission[i] = false;
                    }
                }
            }
            // Only bone 0 resets sound state, matching the sound check in Animate.
            for (int i = 0; i < CurrentAnimation.numSounds; i++)
            {
                if (BoneIndex == 0)
                {
                    if (CurrentAnimation.soundStartFrame[i] != 0)
                    {
                        startSound[i] = false;
                        playedSound[i] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the bone on the segment from the last keyframe to the one before it. Triggers are
        /// cleared by the same rules as in the forward initializer.
        /// </summary>
        private void initializeKFIndicesBackwards(int boneIndex)
        {
            // With one keyframe upperIndex is -1. The single pose reads only lowerIndex, and the
            // backward step then ends the leg.
            lowerIndex[boneIndex] = CurrentAnimation.NumKeyFrames - 1;
            upperIndex[boneIndex] = lowerIndex[boneIndex] - 1;
            SlerpFactor[boneIndex] = 0.0f;
            AnimEndFlag[boneIndex] = false;
            for (int i = 0; i < CurrentAnimation.numParticles; i++)
            {
                if (CurrentAnimation.ParticleBoneIndex[i] == boneIndex)
                {
                    if (CurrentAnimation.ParticleStartEmissionFrame[i] != 0)
                    {
                        startParticleEmission[i] = false;
                    }
                }
            }
            for (int i = 0; i < CurrentAnimation.numProjectiles; i++)
            {
                if (CurrentAnimation.ProjectileBoneIndex[i] == boneIndex)
                {
                    if (CurrentAnimation.ProjectileStartEmissionFrame[i] != 0)
                    {
                        startProjectileEmission[i] = false;
                    }
                }
            }
            for (int i = 0; i < CurrentAnimation.numSounds; i++)
            {
                if (boneIndex == 0)
                {
                    if (CurrentAnimation.soundStartFrame[i] != 0)
                    {
                        startSound[i] = false;
                        playedSound[i] = false;
                    }
                }
            }
        }
		
		/// <summary>
		/// With three keyframes the pairs run (0,1), (1,2), then (2,0) to blend back to the start.
		/// The next step from (2,0) finds lowerIndex on the last keyframe and sets the end flag,
		/// and Animate restarts the bone at (0,1) in the same call.
		/// </summary>
		private void updateKFIndicesForwardInterpolate(int BoneIndex)
		{
            if(lowerIndex[BoneIndex] == (CurrentAnimation.NumKeyFrames-1))
            {
                AnimEndFlag[BoneIndex] = true;
            }
            if (upperIndex[BoneIndex] == (CurrentAnimation.NumKeyFrames - 1))
			{
                upperIndex[BoneIndex] = 0;
                lowerIndex[BoneIndex] = CurrentAnimation.NumKeyFrames - 1;
                SlerpFactor[BoneIndex] = 0.0f;
			}
			else
			{
                lowerIndex[BoneIndex]++;
                upperIndex[BoneIndex]++;
                SlerpFactor[BoneIndex] = 0.0f;
			}
		}

        /// <summary>
        /// Stops once upperIndex reaches the last keyframe, so the last segment ends exactly on it
        /// and the next pass starts again from keyframe 0 with no blend. SlerpFactor is not reset
        /// when ending; the initializers do that.
        /// </summary>
        private void updateKFIndicesForwardJump(int BoneIndex)
        {
            if (upperIndex[BoneIndex] >= (CurrentAnimation.NumKeyFrames - 1))
            {
                AnimEndFlag[BoneIndex] = true;
            }
            else
            {
                lowerIndex[BoneIndex]++;
                upperIndex[BoneIndex]++;
                SlerpFactor[BoneIndex] = 0.0f;
            }
        }

        /// <summary>
        /// Mirrors the forward jump for mode 2's backward pass and ends once upperIndex has reached
        /// keyframe 0.
        /// </summary>
        private void updateKFIndicesBackWard(int BoneIndex)
        {
            if (upperIndex[BoneIndex] <= 0)
            {
                AnimEndFlag[BoneIndex] = true;
            }
            else
            {
                lowerIndex[BoneIndex]--;
                upperIndex[BoneIndex]--;
                SlerpFactor[BoneIndex] = 0.0f;
            }
        }

    }
}
