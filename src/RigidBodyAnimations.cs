using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace PhantasmLib
{
    public class RigidBodyAnimations
    {

        /// <summary>
        /// Count of valid entries in animations; AddAnimation and LoadAnimations keep it equal to
        /// the array length, and every loop over animations, including getAllRange and
        /// getAllMinRange, is bounded by it.
        /// </summary>
        public int numAnimations;
        /// <summary>
        /// Indexed by the currentAnimation or index argument of the public methods; no method
        /// checks that index, so an out-of-range value throws.
        /// </summary>
        RigidBodyAnimation[] animations;
        /// <summary>
        /// -1 means no keyframe is selected; both constructors start it there and removing the only
        /// frame returns it there. It is a single field rather than one per animation, so passing a
        /// different animation does not reset it, and callers must keep it inside the frame range
        /// of the animation they pass before reading frames.
        /// </summary>
        public int currentKeyFrame;
        /// <summary>
        /// Length of every per-bone array: keyframe rotations and translations, bone speeds and
        /// flags, attach offsets, bone names and initial transforms.
        /// </summary>
        int NumBones;
        /// <summary>
        /// One name per bone, written at the head of every bone block by save; the loading
        /// constructor refills it from those lines.
        /// </summary>
        string[] boneNames;
        /// <summary>
        /// Per-bone offsets shared by all animations, edited one axis at a time and stored once at
        /// the end of the file after all animations.
        /// </summary>
        Microsoft.Xna.Framework.Vector3[] boneAttachTranslation;
        /// <summary>
        /// Per-bone rotation offset with the same handling as boneAttachTranslation; nothing in
        /// this class applies it to the keyframe values.
        /// </summary>
        Microsoft.Xna.Framework.Vector3[] boneAttachRotation;
        
        /// <summary>
        /// Starting transform of each bone; save splits it into scale, rotation quaternion and
        /// translation, and LoadAnimations rebuilds it from those ten numbers.
        /// </summary>
        Microsoft.Xna.Framework.Matrix[] initBoneTransforms; 

        /// <summary>
        /// Builds an editable set for a model: zeroed attach offsets, one empty default animation
        /// and no selected keyframe. The bone name and transform arrays are kept as the caller's
        /// own array objects, not copied, so later changes the caller makes to them show through
        /// here; inboneNames needs at least numBones entries for save.
        /// </summary>
        public RigidBodyAnimations(int numBones, string[] inboneNames, Microsoft.Xna.Framework.Matrix[] initialboneTrans)
        {
            NumBones = numBones;
            boneAttachTranslation = new Microsoft.Xna.Framework.Vector3[numBones];
            boneAttachRotation = new Microsoft.Xna.Framework.Vector3[numBones];
            for (int i = 0; i < numBones; i++)
            {
                boneAttachTranslation[i] = Vector3.Zero;
                boneAttachRotation[i] = Vector3.Zero;
            }
            numAnimations = 0;
            // AddAnimation reads NumBones to size the bone speed and flag arrays, so NumBones has
            // to be assigned before this call.
            AddAnimation();
            // The first AddKeyFrame on the empty default animation turns this into 0.
            currentKeyFrame = -1;
            boneNames = inboneNames;
            
            initBoneTransforms = new Matrix[NumBones];
            initBoneTransforms = initialboneTrans;
        }

        /// <summary>
        /// This constructor takes bone transforms and attach offsets from the file, and the bone
        /// names from the name lines of the keyframe blocks.
        /// </summary>
        public RigidBodyAnimations(int numBones, string loadPath)
        {
            // Assigned first because LoadAnimations sizes bone names, keyframe arrays, speeds,
            // flags, attach offsets and initial transforms by it and reads exactly that many bone
            // blocks per keyframe.
            NumBones = numBones;
            numAnimations = 0;
            // Stays -1 only when the file holds no animations; otherwise loading leaves it at 0.
            currentKeyFrame = -1;
            animations = null;
            LoadAnimations(loadPath);
        }

        /// <summary>
        /// Linear search returning the index of the first animation whose name equals name exactly,
        /// with the ordinal, case-sensitive comparison of string ==, or -1 when nothing matches or
        /// the list is empty. Loaded names are lowercased, so a mixed-case query never matches an
        /// animation that came from a file. Example: names {"walk", "run"} and name "run" give 1.
        /// </summary>
        public int checkIFNameExists(string name)
        {
            int pos = -1;
            for (int i = 0; i < numAnimations; i++)
            {
                if (animations[i].AnimName == name)
                {
                    pos = i;
                    break;
                }
            }
            return pos;
        }

        /// <summary>
        /// Appends one animation with defaults: per-bone speed 0.005, flag 0, no events, no
        /// keyframes, minRange 2, Range 10, zero hit points and movement speed. Existing animations
        /// are deep-copied into a temporary array and back into a new array one element larger, so
        /// afterwards their keyframe and event arrays are fresh allocations and arrays returned
        /// earlier by the keyframe getters are no longer the stored ones.
        /// </summary>
        public void AddAnimation()
        {
            // First animation: there is nothing to copy, so the array is created with a single
            // element and filled with defaults.
            if (numAnimations == 0)
            {
                numAnimations++;
                animations = new RigidBodyAnimation[numAnimations];
                animations[numAnimations - 1].NumKeyFrames = 0;
                // First default name; the append branch below builds later names from the new
                // count.
                animations[numAnimations - 1].AnimName = "Take 001:";
                animations[numAnimations - 1].BoneAnimationSpeed = new float[NumBones];
                animations[numAnimations - 1].BoneAnimationFlag = new ushort[NumBones];
                for (int j = 0; j < NumBones; j++)
                {
                    animations[numAnimations - 1].BoneAnimationSpeed[j] = .005f;
                    animations[numAnimations - 1].BoneAnimationFlag[j] = 0;
                }
                animations[numAnimations - 1].textureAnimationFlag = false;
                animations[numAnimations - 1].numParticles = 0;
                animations[numAnimations - 1].numProjectiles = 0;
                animations[numAnimations - 1].numSounds = 0;
                
                //metadata default values
                animations[numAnimations - 1].HitPoints = 0;
                animations[numAnimations - 1].minRange = 2;
                animations[numAnimations - 1].Range = 10;
                animations[numAnimations - 1].MovementSpeed = 0;
            }
            else
            {
                // Pass one copies every existing animation into temp, allocating new arrays for
                // keyframes, bone settings and events and copying element by element.
                RigidBodyAnimation[] temp = new RigidBodyAnimation[numAnimations];
                #region array copy

                for (int i = 0; i < numAnimations; i++)
                {
                    temp[i].AnimName = animations[i].AnimName;
                    temp[i].NumKeyFrames = animations[i].NumKeyFrames;
                    // Sized by NumKeyFrames rather than the old array length, which removeKeyFrame
                    // leaves larger than the count, so only the live frames are carried over.
                    temp[i].kFrames = new RBKeyFrame[temp[i].NumKeyFrames];
                    for (int j = 0; j < temp[i].NumKeyFrames; j++)
                    {
                        copyKeyFrames(ref temp[i].kFrames[j], ref animations[i].kFrames[j]);
                    }
                    temp[i].textureAnimationFlag = animations[i].textureAnimationFlag;
                    temp[i].BoneAnimationSpeed = new float[NumBones];
                    temp[i].BoneAnimationFlag = new ushort[NumBones];
                    for (int j = 0; j < NumBones; j++)
                    {
                        temp[i].BoneAnimationSpeed[j] = animations[i].BoneAnimationSpeed[j];
                        temp[i].BoneAnimationFlag[j] = animations[i].BoneAnimationFlag[j];
                    }
                    temp[i].textureAnimationFlag = animations[i].textureAnimationFlag;
                    temp[i].numParticles = animations[i].numParticles;
                    // A count of zero still yields empty, non-null arrays here.
                    temp[i].particleName = new string[temp[i].numParticles];
                    temp[i].ParticleBoneIndex = new int[temp[i].numParticles];
                    temp[i].ParticleStartEmissionFrame = new int[temp[i].numParticles];
                    for (int k = 0; k < temp[i].numParticles; k++)
                    {
                        temp[i].particleName[k] = animations[i].particleName[k];
                        temp[i].ParticleBoneIndex[k] = animations[i].ParticleBoneIndex[k];
                        temp[i].ParticleStartEmissionFrame[k] = animations[i].ParticleStartEmissionFrame[k];
                    }
                    temp[i].numProjectiles = animations[i].numProjectiles;
                    temp[i].ProjectileName = new string[temp[i].numProjectiles];
                    temp[i].ProjectileBoneIndex = new int[temp[i].numProjectiles];
                    temp[i].ProjectileStartEmissionFrame = new int[temp[i].numProjectiles];
                    for (int k = 0; k < temp[i].numProjectiles; k++)
                    {
                        temp[i].ProjectileName[k] = animations[i].ProjectileName[k];
                        temp[i].ProjectileBoneIndex[k] = animations[i].ProjectileBoneIndex[k];
                        temp[i].ProjectileStartEmissionFrame[k] = animations[i].ProjectileStartEmissionFrame[k];
                    }
                    temp[i].numSounds = animations[i].numSounds;
                    temp[i].soundNames = new string[temp[i].numSounds];
                    temp[i].soundStartFrame = new int[temp[i].numSounds];
                    // isPlaying is copied too, so a sound marked as playing keeps that state
                    // across the regrow.
                    temp[i].isPlaying = new bool[temp[i].numSounds];
                    for (int k = 0; k < temp[i].numSounds; k++)
                    {
                        temp[i].soundNames[k] = animations[i].soundNames[k];
                        temp[i].soundStartFrame[k] = animations[i].soundStartFrame[k];
                        temp[i].isPlaying[k] = animations[i].isPlaying[k];
                    }
                    //copy meta data
                    temp[i].HitPoints = animations[i].HitPoints;
                    temp[i].minRange = animations[i].minRange;
                    temp[i].Range = animations[i].Range;
                    temp[i].MovementSpeed = animations[i].MovementSpeed;
                }
                #endregion

                numAnimations++; //increase the array size

                // Elements of the new array start with default field values, so pass two must
                // rebuild every field of the old entries from temp.
                animations = new RigidBodyAnimation[numAnimations];

                #region array copy

                for (int i = 0; i < numAnimations - 1; i++) //assign the elements to the temp values
                {
                    animations[i].AnimName = temp[i].AnimName;
                    animations[i].NumKeyFrames = temp[i].NumKeyFrames;
                    animations[i].kFrames = new RBKeyFrame[animations[i].NumKeyFrames];
                    for (int j = 0; j < animations[i].NumKeyFrames; j++)
                    {
                        copyKeyFrames(ref animations[i].kFrames[j], ref temp[i].kFrames[j]);
                    }

                    animations[i].BoneAnimationSpeed = new float[NumBones];
                    animations[i].BoneAnimationFlag = new ushort[NumBones];
                    for (int j = 0; j < NumBones; j++)
                    {
                        animations[i].BoneAnimationSpeed[j] = temp[i].BoneAnimationSpeed[j];
                        animations[i].BoneAnimationFlag[j] = temp[i].BoneAnimationFlag[j];
                    }
                    animations[i].textureAnimationFlag = temp[i].textureAnimationFlag;
                    animations[i].numParticles = temp[i].numParticles;
                    animations[i].particleName = new string[animations[i].numParticles];
                    animations[i].ParticleBoneIndex = new int[animations[i].numParticles];
                    animations[i].ParticleStartEmissionFrame = new int[animations[i].numParticles];
                    for (int k = 0; k < animations[i].numParticles; k++)
                    {
                        animations[i].particleName[k] = temp[i].particleName[k];
                        animations[i].ParticleBoneIndex[k] = temp[i].ParticleBoneIndex[k];
                        animations[i].ParticleStartEmissionFrame[k] = temp[i].ParticleStartEmissionFrame[k];
                    }
                    animations[i].numProjectiles = temp[i].numProjectiles;
                    animations[i].ProjectileName = new string[animations[i].numProjectiles];
                    animations[i].ProjectileBoneIndex = new int[animations[i].numProjectiles];
                    animations[i].ProjectileStartEmissionFrame = new int[animations[i].numProjectiles];
                    for (int k = 0; k < animations[i].numProjectiles; k++)
                    {
                        animations[i].ProjectileName[k] = temp[i].ProjectileName[k];
                        animations[i].ProjectileBoneIndex[k] = temp[i].ProjectileBoneIndex[k];
                        animations[i].ProjectileStartEmissionFrame[k] = temp[i].ProjectileStartEmissionFrame[k];
                    }
                    animations[i].numSounds = temp[i].numSounds;
                    animations[i].soundNames = new string[animations[i].numSounds];
                    animations[i].soundStartFrame = new int[animations[i].numSounds];
                    animations[i].isPlaying = new bool[animations[i].numSounds];
                    for (int k = 0; k < animations[i].numSounds; k++)
                    {
                        animations[i].soundNames[k] = temp[i].soundNames[k];
                        animations[i].soundStartFrame[k] = temp[i].soundStartFrame[k];
                        animations[i].isPlaying[k] = temp[i].isPlaying[k];
                    }
                    animations[i].HitPoints = temp[i].HitPoints;
                    animations[i].minRange = temp[i].minRange;
                    animations[i].Range = temp[i].Range;
                    animations[i].MovementSpeed = temp[i].MovementSpeed;
                }
                #endregion

                // Name is built from the new count: the second animation becomes "Take 002:", the
                // tenth "Take 0010:". Names are not checked for duplicates, so one can clash with
                // a renamed or loaded animation.
                animations[numAnimations - 1].AnimName = "Take 00" + numAnimations.ToString()  + ":";
                // No kFrames array is allocated; AddKeyFrame creates it while NumKeyFrames is 0,
                // and copies and saves loop only up to the count.
                animations[numAnimations - 1].NumKeyFrames = 0;
                animations[numAnimations - 1].BoneAnimationSpeed = new float[NumBones];
                animations[numAnimations - 1].BoneAnimationFlag = new ushort[NumBones];
                for (int j = 0; j < NumBones; j++)
                {
                    animations[numAnimations - 1].BoneAnimationSpeed[j] = .005f;
                    animations[numAnimations - 1].BoneAnimationFlag[j] = 0;
                }
                animations[numAnimations - 1].textureAnimationFlag = false;
                animations[numAnimations - 1].numParticles = 0;
                animations[numAnimations - 1].numProjectiles = 0;
                animations[numAnimations - 1].numSounds = 0;
                animations[numAnimations - 1].HitPoints = 0;
                animations[numAnimations - 1].minRange = 2;
                animations[numAnimations - 1].Range = 10;
                animations[numAnimations - 1].MovementSpeed = 0;
            }
        }

        /// <summary>
        /// Inserts a keyframe built from per-bone rotation and translation values into the given
        /// animation, just after currentKeyFrame, and moves the cursor onto it. Both arrays need at
        /// least NumBones entries; their vectors are copied, so the caller may reuse the arrays.
        /// Every existing frame is rebuilt through copyKeyFrames, so arrays returned earlier by
        /// getKeyFrameRotationValues or getKeyFrameTranslationValues are no longer the stored ones.
        /// </summary>
        public void AddKeyFrame(Microsoft.Xna.Framework.Vector3[] RotationValues, Microsoft.Xna.Framework.Vector3[] TranslationValues, int currentAnimation)
        {
            // Count before insertion; it bounds the copy into temp and caps the insertion index.
            int numKeyFrames = animations[currentAnimation].NumKeyFrames;
            if (numKeyFrames != 0) //if were trying to add keyframe to a empty object just assign vlaues without copying
            {
                #region temp array copying
                // temp holds deep copies so the old frames survive reallocating kFrames one slot
                // larger.
                RBKeyFrame[] temp = new RBKeyFrame[numKeyFrames];
                int i, j;
                for (i = 0; i < numKeyFrames; i++) //assign the elements to the temp values
                {
                    copyKeyFrames(ref temp[i], ref animations[currentAnimation].kFrames[i]);
                }
                #endregion

                animations[currentAnimation].NumKeyFrames++;
                animations[currentAnimation].kFrames = new RBKeyFrame[animations[currentAnimation].NumKeyFrames];

                // j walks temp while i walks the new array, and j falls one behind i after the
                // insertion slot. Example: 3 frames, cursor 1, so the insertion index is 2: new
                // slots 0 and 1 get old frames 0 and 1, slot 2 gets the new values, slot 3 gets
                // old frame 2.
                j = 0;
                for (i = 0; i <animations[currentAnimation].NumKeyFrames; i++) //assign the elements to the temp values
                {
                    // With currentKeyFrame at -1, as set by the first constructor, the new frame
                    // goes first; when currentKeyFrame is the last index or past it, the new
                    // frame is appended.
                    if (i != Math.Min(currentKeyFrame + 1, numKeyFrames))
                    {
                        copyKeyFrames(ref animations[currentAnimation].kFrames[i], ref temp[j]);
                        j++;
                    }
                    else
                    {
                        animations[currentAnimation].kFrames[i].RotationValues = new Microsoft.Xna.Framework.Vector3[NumBones];
                        animations[currentAnimation].kFrames[i].TranslationValues = new Microsoft.Xna.Framework.Vector3[NumBones];

                        for (int k = 0; k < NumBones; k++)
                        {
                            animations[currentAnimation].kFrames[i].RotationValues[k] = RotationValues[k];
                            animations[currentAnimation].kFrames[i].TranslationValues[k] = TranslationValues[k];
                        }    
                    }
                }

                // Events on the frames after the new one move up with their frames.
                for (i = 0; i < animations[currentAnimation].numParticles; i++)
                {
                    // Strictly greater: an event on currentKeyFrame itself stays put because the
                    // new frame goes after it, and with the cursor at -1 every event moves,
                    // matching the new frame going to index 0. Example: cursor 1, events on frames
                    // 1 and 2 end on 1 and 3.
                    if (animations[currentAnimation].ParticleStartEmissionFrame[i] > currentKeyFrame)
                    {
                        animations[currentAnimation].ParticleStartEmissionFrame[i]++;
                    }
                }
                for (i = 0; i < animations[currentAnimation].numProjectiles; i++)
                {
                    if (animations[currentAnimation].ProjectileStartEmissionFrame[i] > currentKeyFrame)
                    {
                        animations[currentAnimation].ProjectileStartEmissionFrame[i]++;
                    }
                }
                for (i = 0; i < animations[currentAnimation].numSounds; i++)
                {
                    if (animations[currentAnimation].soundStartFrame[i] > currentKeyFrame)
                    {
                        animations[currentAnimation].soundStartFrame[i]++;
                    }
                }
            }
            else
            {
                // Empty animation: a single-slot array is created and no event start frames are
                // shifted.
                animations[currentAnimation].NumKeyFrames = 1;
                // Forced to 0 so the clamp below keeps the cursor on this only frame: min(0 + 1, 1
                // - 1) = 0.
                currentKeyFrame = 0;
                animations[currentAnimation].kFrames = new RBKeyFrame[animations[currentAnimation].NumKeyFrames];
                animations[currentAnimation].kFrames[animations[currentAnimation].NumKeyFrames - 1].RotationValues = new Microsoft.Xna.Framework.Vector3[NumBones];
                animations[currentAnimation].kFrames[animations[currentAnimation].NumKeyFrames - 1].TranslationValues = new Microsoft.Xna.Framework.Vector3[NumBones];

                for (int i = 0; i < NumBones; i++)
                {
                    animations[currentAnimation].kFrames[animations[currentAnimation].NumKeyFrames - 1].RotationValues[i] = RotationValues[i];
                    animations[currentAnimation].kFrames[animations[currentAnimation].NumKeyFrames - 1].TranslationValues[i] = TranslationValues[i];
                }
            }
            //set the index to the newly added keyframe
            
            currentKeyFrame = Math.Min(currentKeyFrame + 1, animations[currentAnimation].NumKeyFrames - 1);
            
            //does not save bone speed or bone flags
        }

        /// <summary>
        /// Deep-copies one keyframe by allocating new rotation and translation arrays of NumBones
        /// entries and copying each vector, so the two frames share no arrays afterwards. copyFrom
        /// must already hold arrays with at least NumBones entries; copyTo's earlier arrays are
        /// simply replaced.
        /// </summary>
        private void copyKeyFrames(ref RBKeyFrame copyTo, ref RBKeyFrame copyFrom)
        {
            copyTo.RotationValues = new Vector3[NumBones];
            copyTo.TranslationValues = new Vector3[NumBones];
                        
            for (int j = 0; j < NumBones; j++)
            {
                copyTo.RotationValues[j] = copyFrom.RotationValues[j];
                copyTo.TranslationValues[j] = copyFrom.TranslationValues[j];
            }
        }

        /// <summary>
        /// Deletes the frame at currentKeyFrame from the given animation and returns true, or
        /// returns false and changes nothing when the animation has no frames. kFrames keeps its
        /// length and only NumKeyFrames drops, so the slot past the new count still holds an old
        /// frame and every reader must bound its loop by NumKeyFrames.
        /// </summary>
        public bool removeKeyFrame(int currentAnimation)
        {
            if (animations[currentAnimation].NumKeyFrames > 0)
            {
                #region copy array temp
                // temp gets deep copies so the packing below can overwrite kFrames in place.
                RBKeyFrame[] temp = new RBKeyFrame[animations[currentAnimation].NumKeyFrames];
                int i;
                for (i = 0; i < animations[currentAnimation].NumKeyFrames; i++) //assign the elements to the temp values
                {
                    copyKeyFrames(ref temp[i], ref animations[currentAnimation].kFrames[i]);
                }
                #endregion

                // With one frame this leaves NumKeyFrames at 0, and the clamp at the end sets the
                // cursor to -1, the same no-selection state a new object starts in.
                animations[currentAnimation].NumKeyFrames--; //decrease the keyframe count

                int j = 0;

                // Runs over the old count, skipping index currentKeyFrame and packing the rest
                // down. Example: 4 frames, cursor 1: slots 0, 1 and 2 receive old frames 0, 2 and
                // 3.
                for (i = 0; i < animations[currentAnimation].NumKeyFrames + 1; i++) //assign the elements to the temp values
                {
                    if (currentKeyFrame != i)
                    {
                        // Hands over the arrays that temp allocated; temp is dropped when the
                        // method returns, so each frame ends up holding its own arrays.
                        animations[currentAnimation].kFrames[j] = temp[i];
                        j++;
                    }
                }

                #region remove attached events
                int num = animations[currentAnimation].numParticles;
                for (i = 0; i < num; i++)
                {
                    // Events on the deleted frame fall back to frame 0 and later ones move down by
                    // one. Example: cursor 1, events on frames 1, 2 and 3 end on 0, 1 and 2; an
                    // event on frame 0 is unchanged.
                    if (animations[currentAnimation].ParticleStartEmissionFrame[i] == currentKeyFrame)
                    {
                        animations[currentAnimation].ParticleStartEmissionFrame[i] = 0;
                    }
                    else if (animations[currentAnimation].ParticleStartEmissionFrame[i] > currentKeyFrame)
                    {
                        animations[currentAnimation].ParticleStartEmissionFrame[i]--;
                    }
                }
                num = animations[currentAnimation].numProjectiles;
                for (i = 0; i < num; i++)
                {
                    if (animations[currentAnimation].ProjectileStartEmissionFrame[i] == currentKeyFrame)
                    {
                        animations[currentAnimation].ProjectileStartEmissionFrame[i] = 0;
                    }
                    else if (animations[currentAnimation].ProjectileStartEmissionFrame[i] > currentKeyFrame)
                    {
                        animations[currentAnimation].ProjectileStartEmissionFrame[i]--;
                    }
                }
                num = animations[currentAnimation].numSounds;
                for (i = 0; i < num; i++)
                {
                    if (animations[currentAnimation].soundStartFrame[i] == currentKeyFrame)
                    {
                        animations[currentAnimation].soundStartFrame[i] = 0;
                    }
                    else if (animations[currentAnimation].soundStartFrame[i] > currentKeyFrame)
                    {
                        animations[currentAnimation].soundStartFrame[i]--;
                    }
                }
                #endregion
                // Removing the last frame moves the current index back onto the new last frame.
                currentKeyFrame = Math.Min(currentKeyFrame, animations[currentAnimation].NumKeyFrames - 1);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Returns false and leaves the animation list unchanged.
        /// </summary>
        public bool removeAnimation()
        {
            return false;

        }

        /// <summary>
        /// Multiplies every translation component of every keyframe of the animation by scaleValue,
        /// leaving rotations, attach offsets and initial bone transforms as they are. Example: a
        /// translation (2, 0, -4) scaled by 0.5 becomes (1, 0, -2); a scale of 0 collapses every
        /// bone offset to the origin, and no later scaling can bring the values back.
        /// </summary>
        public void scaleTranslations(float scaleValue, int currentAnimation)
        {
             for (int i = 0; i < animations[currentAnimation].NumKeyFrames; i++)
                    {
                        for (int j = 0; j < NumBones; j++)
                        {
                            animations[currentAnimation].kFrames[i].TranslationValues[j].X = animations[currentAnimation].kFrames[i].TranslationValues[j].X * scaleValue;
                            animations[currentAnimation].kFrames[i].TranslationValues[j].Y = animations[currentAnimation].kFrames[i].TranslationValues[j].Y * scaleValue;
                            animations[currentAnimation].kFrames[i].TranslationValues[j].Z = animations[currentAnimation].kFrames[i].TranslationValues[j].Z * scaleValue;
                        }
                    }

        }

        #region generic get, set & attachment methods

        /// <summary>
        /// No range check is made on type; save writes it as an integer and LoadAnimations reads it
        /// back with ushort.Parse.
        /// </summary>
        public void changeBoneAnimType(int BoneID, ushort type, int currentAnimation)
        {
            animations[currentAnimation].BoneAnimationFlag[BoneID] = type;
        }

        /// <summary>
        /// Renames without checking for duplicates; checkIFNameExists returns the first match, so a
        /// duplicate name hides the later animation from it.
        /// </summary>
        public void changeAnimName(string newName, int currentAnimation)
        {
            animations[currentAnimation].AnimName = newName;
        }

        /// <summary>
        /// Per-bone speed for one animation; new animations start every bone at 0.005.
        /// </summary>
        public void changeAnimSpeed(int BoneID, float amount, int currentAnimation)
        {
            animations[currentAnimation].BoneAnimationSpeed[BoneID] = amount;
        }

        /// <summary>
        /// Sets the keyframe index at which particle ArrayIndex starts; the value is not checked
        /// against the frame count, and later keyframe inserts and removals shift it.
        /// </summary>
        public void setParticleStartEmissionFrame(int ArrayIndex, int startFrame, int currentAnimation)
        {
            animations[currentAnimation].ParticleStartEmissionFrame[ArrayIndex] = startFrame;
        }

        public int getParticleStartEmissionFrame(int ArrayIndex, int currentAnimation)
        {
            return animations[currentAnimation].ParticleStartEmissionFrame[ArrayIndex];
        }

        /// <summary>
        /// Returns the stored array itself for the frame at currentKeyFrame, so writes through it
        /// change the keyframe directly until an add or remove rebuilds the frames. Needs a
        /// selected frame; with the cursor at -1 the array access throws.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3[] getKeyFrameTranslationValues(int currentAnimation)
        {
            return animations[currentAnimation].kFrames[currentKeyFrame].TranslationValues;
        }

        /// <summary>
        /// Same rules as getKeyFrameTranslationValues, for the rotation vectors.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3[] getKeyFrameRotationValues(int currentAnimation)
        {
            return animations[currentAnimation].kFrames[currentKeyFrame].RotationValues;
        }

        public RigidBodyAnimation getAnimation(int currentAnimation)
        {
            return animations[currentAnimation];
        }

        public string getAnimationNames(int Index)
        {
            return animations[Index].AnimName;
        }

        public ushort getBoneBlendMode(int BoneIndex, int currentAnimation)
        {
            return animations[currentAnimation].BoneAnimationFlag[BoneIndex];
        }

        public int getNumberKeyFrames(int Index)
        {
            return animations[Index].NumKeyFrames;
        }
        public float getBoneAnimSpeed(int BoneIndex, int currentAnimation)
        {
            return animations[currentAnimation].BoneAnimationSpeed[BoneIndex];
        }

        public Vector3 getAttachTranslation(int BoneIndex)
        {
            return boneAttachTranslation[BoneIndex];
        }

        /// <summary>
        /// Changes one component of a bone's attach translation; an axisSelector other than 0, 1 or
        /// 2 is ignored without error.
        /// </summary>
        public void setAttachTranslation(int BoneIndex, int axisSelector, float value)
        {
            //axisSelector: 0 = x, 1 = y, 2 = z
            if (axisSelector == 0)
            {
                boneAttachTranslation[BoneIndex].X = value;
            }
            else if (axisSelector == 1)
            {
                boneAttachTranslation[BoneIndex].Y = value;
            }
            else if (axisSelector == 2)
            {
                boneAttachTranslation[BoneIndex].Z = value;
            }
        }

        /// <summary>
        /// Same axis selection as setAttachTranslation; values outside 0 to 2 change nothing.
        /// </summary>
        public void setAttachRotation(int BoneIndex, int axisSelector, float value)
        {
            
            //axisSelector: 0 = x, 1 = y, 2 = z
            if (axisSelector == 0)
            {
                boneAttachRotation[BoneIndex].X = value;
            }
            else if (axisSelector == 1)
            {
                boneAttachRotation[BoneIndex].Y = value;
            }
            else if (axisSelector == 2)
            {
                boneAttachRotation[BoneIndex].Z = value;
            }
        }
        
        public Microsoft.Xna.Framework.Vector3 getAttachRotation(int BoneIndex)
        {

            return boneAttachRotation[BoneIndex];
        }

        public void setTextureAnimation(bool value, int currentAnimation)
        {
            animations[currentAnimation].textureAnimationFlag = value;
        }

        /// <summary>
        /// Flips the flag, so two calls restore the original state.
        /// </summary>
        public void toggleTextureAnimation(int animIndex)
        {
            animations[animIndex].textureAnimationFlag = !animations[animIndex].textureAnimationFlag;
        }

        public bool getTextureAnimation(int animIndex)
        {
            return animations[animIndex].textureAnimationFlag;
        }

        /// <summary>
        /// Appends a particle event named particleName on bone boneID, starting at the current
        /// keyframe cursor. The three arrays are regrown by one through temporary copies; on an
        /// animation with no keyframes the cursor, and so the stored start frame, can be -1.
        /// Example: two particles and cursor 3: the new entry lands at index 2 with start frame 3.
        /// </summary>
        public void attachParticle(string particleName, int boneID, int currentAnimation)
        {
            string[] tempName = new string[animations[currentAnimation].numParticles];
            int[] tempbID = new int[animations[currentAnimation].numParticles];
            int[] tempStartFrame = new int[animations[currentAnimation].numParticles];
            for (int i = 0; i < animations[currentAnimation].numParticles; i++)
            {
                tempName[i] = animations[currentAnimation].particleName[i];
                tempbID[i] = animations[currentAnimation].ParticleBoneIndex[i];
                tempStartFrame[i] = animations[currentAnimation].ParticleStartEmissionFrame[i];
            }
            animations[currentAnimation].numParticles++;


            animations[currentAnimation].particleName = new string[animations[currentAnimation].numParticles];
            animations[currentAnimation].ParticleBoneIndex = new int[animations[currentAnimation].numParticles];
            animations[currentAnimation].ParticleStartEmissionFrame = new int[animations[currentAnimation].numParticles];

            for (int i = 0; i < animations[currentAnimation].numParticles - 1; i++)
            {
                animations[currentAnimation].particleName[i] = tempName[i];
                animations[currentAnimation].ParticleBoneIndex[i] = tempbID[i];
                animations[currentAnimation].ParticleStartEmissionFrame[i] = tempStartFrame[i];
            }
            animations[currentAnimation].ParticleBoneIndex[animations[currentAnimation].numParticles - 1] = boneID;
            animations[currentAnimation].particleName[animations[currentAnimation].numParticles - 1] = particleName;
            animations[currentAnimation].ParticleStartEmissionFrame[animations[currentAnimation].numParticles - 1] = currentKeyFrame;
        }

        /// <summary>
        /// Sets the count to zero and drops the name and bone arrays. ParticleStartEmissionFrame
        /// keeps its old array, but every loop and save stop at the zero count, and the next
        /// attachParticle replaces all three arrays.
        /// </summary>
        public void DetachAllParticles(int currentAnimation)
        {
            animations[currentAnimation].numParticles = 0;
            animations[currentAnimation].particleName = null;
            animations[currentAnimation].ParticleBoneIndex = null;
        }

        /// <summary>
        /// Removes particle ArrayIndex and closes the gap, keeping the order of the others.
        /// ArrayIndex must lie between 0 and the count minus one; with a count of zero the call
        /// does nothing.
        /// </summary>
        public void DetachParticle(int ArrayIndex, int currentAnimation)
        {
            int size = animations[currentAnimation].numParticles;
            if (size > 0)
            {
                string[] tempName = new string[size];
                int[] tempbID = new int[size];
                int[] tempStartFrame = new int[size];
                for (int i = 0; i < animations[currentAnimation].numParticles; i++)
                {
                    tempName[i] = animations[currentAnimation].particleName[i];
                    tempbID[i] = animations[currentAnimation].ParticleBoneIndex[i];
                    tempStartFrame[i] = animations[currentAnimation].ParticleStartEmissionFrame[i];
                }
                animations[currentAnimation].numParticles--;

                animations[currentAnimation].particleName = new string[animations[currentAnimation].numParticles];
                animations[currentAnimation].ParticleBoneIndex = new int[animations[currentAnimation].numParticles];
                animations[currentAnimation].ParticleStartEmissionFrame = new int[animations[currentAnimation].numParticles];

                int j = 0;
                //size = 3, numParticles = 2
                for (int i = 0; i < size; i++)
                {
                    // Every index but ArrayIndex is packed into slot j. Example: size 3 and
                    // ArrayIndex 1: old entries 0 and 2 become entries 0 and 1.
                    if (i != ArrayIndex)
                    {
                        animations[currentAnimation].particleName[j] = tempName[i];
                        animations[currentAnimation].ParticleBoneIndex[j] = tempbID[i];
                        animations[currentAnimation].ParticleStartEmissionFrame[j] = tempStartFrame[i];
                        j++;
                    }
                }
            }

        }

        public int getNumberParticles(int currentAnimation)
        {
            return animations[currentAnimation].numParticles;
        }

        /// <summary>
        /// Returns the text "NULL" rather than a null reference when the animation has no
        /// particles; otherwise arrayIndex must be in range.
        /// </summary>
        public string getParticleName(int arrayIndex, int currentAnimation)
        {
            if (animations[currentAnimation].numParticles != 0)
            {
                return animations[currentAnimation].particleName[arrayIndex];
            }
            else
                return "NULL";
        }

        /// <summary>
        /// -1 stands for the no-particles case, since bone indices into the per-bone arrays start
        /// at 0.
        /// </summary>
        public int getParticleBoneattachID(int arrayIndex, int currentAnimation)
        {
            if (animations[currentAnimation].numParticles != 0)
            {
                return animations[currentAnimation].ParticleBoneIndex[arrayIndex];
            }
            else
                return -1;
        }

        //works same as particles
        public void attachProjectile(string projectileName, int boneID, int currentAnimation)
        {
            int size = animations[currentAnimation].numProjectiles;
            string[] tempName = new string[size];
            int[] tempbID = new int[size];
            int[] tempStartFrame = new int[size];
            for (int i = 0; i < size; i++)
            {
                tempName[i] = animations[currentAnimation].ProjectileName[i];
                tempbID[i] = animations[currentAnimation].ProjectileBoneIndex[i];
                tempStartFrame[i] = animations[currentAnimation].ProjectileStartEmissionFrame[i];
            }
            animations[currentAnimation].numProjectiles++;

            // size is re-read after the increment, so the copy back covers the old entries and
            // size minus one is the new slot, whose start frame is the current keyframe cursor.
            size = animations[currentAnimation].numProjectiles;
            animations[currentAnimation].ProjectileName = new string[size];
            animations[currentAnimation].ProjectileBoneIndex = new int[size];
            animations[currentAnimation].ProjectileStartEmissionFrame = new int[size];

            for (int i = 0; i < size - 1; i++)
            {
                animations[currentAnimation].ProjectileName[i] = tempName[i];
                animations[currentAnimation].ProjectileBoneIndex[i] = tempbID[i];
                animations[currentAnimation].ProjectileStartEmissionFrame[i] = tempStartFrame[i];
            }
            animations[currentAnimation].ProjectileBoneIndex[size - 1] = boneID;
            animations[currentAnimation].ProjectileName[size - 1] = projectileName;
            animations[currentAnimation].ProjectileStartEmissionFrame[size - 1] = currentKeyFrame;
        }

        public void DetachProjectile(int ArrayIndex, int currentAnimation)
        {
            int size = animations[currentAnimation].numProjectiles;
            if (size > 0)
            {
                string[] tempName = new string[size];
                int[] tempbID = new int[size];
                int[] tempStartFrame = new int[size];
                for (int i = 0; i < animations[currentAnimation].numProjectiles; i++)
                {
                    tempName[i] = animations[currentAnimation].ProjectileName[i];
                    tempbID[i] = animations[currentAnimation].ProjectileBoneIndex[i];
                    tempStartFrame[i] = animations[currentAnimation].ProjectileStartEmissionFrame[i];
                }
                animations[currentAnimation].numProjectiles--;

                animations[currentAnimation].ProjectileName = new string[animations[currentAnimation].numProjectiles];
                animations[currentAnimation].ProjectileBoneIndex = new int[animations[currentAnimation].numProjectiles];
                animations[currentAnimation].ProjectileStartEmissionFrame = new int[animations[currentAnimation].numProjectiles];

                int j = 0;
                // numProjectiles + 1 is the old count, so this covers every old entry and skips
                // only ArrayIndex, as in DetachParticle.
                for (int i = 0; i < animations[currentAnimation].numProjectiles + 1; i++)
                {
                    if (i != ArrayIndex)
                    {
                        animations[currentAnimation].ProjectileName[j] = tempName[i];
                        animations[currentAnimation].ProjectileBoneIndex[j] = tempbID[i];
                        animations[currentAnimation].ProjectileStartEmissionFrame[j] = tempStartFrame[i];
                        j++;
                    }
                }
                
            }

        }

        /// <summary>
        /// Removes sound ArrayIndex and closes the gap, keeping each remaining sound's start frame
        /// and playing flag with it; nothing happens when there are no sounds.
        /// </summary>
        public void detachSound(int ArrayIndex, int currentAnimation)
        {
            int size = animations[currentAnimation].numSounds;
            if (size > 0)
            {
                string[] tempName = new string[size];
                int[] tempStartFrame = new int[size];
                bool[] tempisPlaying = new bool[size];

                for (int i = 0; i < size; i++)
                {
                    tempName[i] = animations[currentAnimation].soundNames[i];
                    tempStartFrame[i] = animations[currentAnimation].soundStartFrame[i];
                    tempisPlaying[i] = animations[currentAnimation].isPlaying[i];
                }
                animations[currentAnimation].numSounds--;

                animations[currentAnimation].soundNames = new string[animations[currentAnimation].numSounds];
                animations[currentAnimation].soundStartFrame = new int[animations[currentAnimation].numSounds];
                animations[currentAnimation].isPlaying = new bool[animations[currentAnimation].numSounds];

                int j = 0;
                for (int i = 0; i < size; i++)
                {
                    if (i != ArrayIndex)
                    {
                        animations[currentAnimation].soundNames[j] = tempName[i];
                        animations[currentAnimation].soundStartFrame[j] = tempStartFrame[i];
                        animations[currentAnimation].isPlaying[j] = tempisPlaying[i];
                        j++;
                    }
                }

            }
        }

        /// <summary>
        /// Like getParticleName, returns "NULL" when there are no projectiles.
        /// </summary>
        public string getProjectileName(int arrayIndex, int currentAnimation)
        {
            if (animations[currentAnimation].numProjectiles != 0)
            {
                return animations[currentAnimation].ProjectileName[arrayIndex];
            }
            else
                return "NULL";
        }

        public int getNumberProjectiles(int currentAnimation)
        {
            return animations[currentAnimation].numProjectiles;
        }

        public int getProjectileBoneattachID(int arrayIndex, int currentAnimation)
        {
            if (animations[currentAnimation].numProjectiles != 0)
            {
                return animations[currentAnimation].ProjectileBoneIndex[arrayIndex];
            }
            else
                return -1;
        }

        public int getProjectileStartEmissionFrame(int arrayIndex, int currentAnimation)
        {
            return animations[currentAnimation].ProjectileStartEmissionFrame[arrayIndex];
        }

        public void setProjectileStartEmissionFrame(int ArrayIndex, int startFrame, int currentAnimation)
        {
            animations[currentAnimation].ProjectileStartEmissionFrame[ArrayIndex] = startFrame;
        }

        /// <summary>
        /// Appends a sound name that starts at the current keyframe cursor and is not playing. No
        /// bone is recorded for sounds, unlike particles and projectiles.
        /// </summary>
        public void attachSound(string soundName, int currentAnimation) //it is assumed the sounddata is stored elsewhere
        {
            int size = animations[currentAnimation].numSounds;
            string[] tempName = new string[size];
            int[] tempStartFrame = new int[size];
            bool[] tempIsPlaying = new bool[size];

            for (int i = 0; i < size; i++)
            {
                tempName[i] = animations[currentAnimation].soundNames[i];
                tempStartFrame[i] = animations[currentAnimation].soundStartFrame[i];
                tempIsPlaying[i] = animations[currentAnimation].isPlaying[i];
            }

            animations[currentAnimation].numSounds++;
            size = animations[currentAnimation].numSounds;

            animations[currentAnimation].soundNames = new string[size];
            animations[currentAnimation].soundStartFrame = new int[size];
            animations[currentAnimation].isPlaying = new bool[size];

            for (int i = 0; i < size - 1; i++)
            {
                animations[currentAnimation].soundNames[i] = tempName[i];
                animations[currentAnimation].soundStartFrame[i] = tempStartFrame[i];
                animations[currentAnimation].isPlaying[i] = tempIsPlaying[i];
            }
            animations[currentAnimation].soundNames[size - 1] = soundName;
            animations[currentAnimation].soundStartFrame[size - 1] = currentKeyFrame;
            animations[currentAnimation].isPlaying[size - 1] = false;
        }


        public int getNumberAttachedSounds(int currentAnimation)
        {
            return animations[currentAnimation].numSounds;
        }

        /// <summary>
        /// Unlike getParticleName and getProjectileName, returns null when no sounds are attached,
        /// so callers must test for null.
        /// </summary>
        public string getSoundName(int ArrayIndex, int currentAnimation)
        {
            if (animations[currentAnimation].numSounds != 0)
            {
                return animations[currentAnimation].soundNames[ArrayIndex];
            }
            else
                return null;
        }

        /// <summary>
        /// -1 stands for no sounds; with sounds present ArrayIndex must be in range.
        /// </summary>
        public int getSoundStartFrame(int ArrayIndex, int currentAnimation)
        {
            if (animations[currentAnimation].numSounds != 0)
            {
                return animations[currentAnimation].soundStartFrame[ArrayIndex];
            }
            else
                return -1;
        }

        public void setSoundStartFrame(int ArrayIndex, int startFrame, int currentAnimation)
        {
            animations[currentAnimation].soundStartFrame[ArrayIndex] = startFrame;
        }

        /// <summary>
        /// isPlaying is runtime state: save never writes it, and both LoadAnimations and
        /// attachSound set it to false.
        /// </summary>
        public void setSoundIsPlaying(int ArrayIndex, int currentAnimation, bool playingFlag)
        {
            animations[currentAnimation].isPlaying[ArrayIndex] = playingFlag;
        }

        public bool getSoundIsPlaying(int ArrayIndex, int currentAnimation)
        {
            return animations[currentAnimation].isPlaying[ArrayIndex];
        }

        public float getRange(int index)
        {
            return animations[index].Range;
        }

        public float getMinRange(int index)
        {
            return animations[index].minRange;
        }

        /// <summary>
        /// Builds a new array with one Range per animation, indexed like animations; it is empty
        /// when there are no animations.
        /// </summary>
        public float[] getAllRange()
        {
            float[] range = new float[numAnimations];
            for (int i = 0; i < numAnimations; i++)
            {
                range[i] = animations[i].Range;
            }
            return range;
        }
        
        /// <summary>
        /// Same layout as getAllRange, holding the minRange values.
        /// </summary>
        public float[] getAllMinRange()
        {
            float[] minRange = new float[numAnimations];
            for (int i = 0; i < numAnimations; i++)
            {
                minRange[i] = animations[i].minRange;
            }
            return minRange;
        }


        /// <summary>
        /// No check keeps minRange below Range; new animations start at 2 and 10.
        /// </summary>
        public void setRange(float range, int currentAnimation)
        {
            animations[currentAnimation].Range = range;
        }

        public void setMinRange(float range, int currentAnimation)
        {
            animations[currentAnimation].minRange = range;
        }

        public float getMovementSpeed(int index)
        {
            return animations[index].MovementSpeed;
        }

        public void setMovementSpeed(float moveSpeed, int currentAnimation)
        {
            animations[currentAnimation].MovementSpeed = moveSpeed;
        }

        public float getHitPoints(int index)
        {
            return animations[index].HitPoints;
        }

        public void setHitPoints(float hitpoints, int currentAnimation)
        {
            animations[currentAnimation].HitPoints = hitpoints;
        }
        #endregion

        /// <summary>
        /// In the first constructor this array is the caller's own, so the result reflects the
        /// caller's current values.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix getInitialBoneTransform(int boneID)
        {
           
            return initBoneTransforms[boneID];
        }

        #region save & load

        /// <summary>
        /// Writes everything as text, one value per line, through FileInfo.CreateText, which
        /// overwrites any file at FilePath. Layout: the animation count; per animation its name,
        /// frame count, texture flag, particle, projectile and sound counts each followed by their
        /// entries, the four metadata values, then per frame and per bone a block of name, rotation
        /// XYZ, translation XYZ, speed, flag and a blank line; finally per bone the attach
        /// translation and rotation and the initial transform as scale, quaternion XYZW and
        /// translation.
        /// </summary>
        public void save(string FilePath)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(FilePath);

            StreamWriter write = file.CreateText();

            write.WriteLine(numAnimations);

            // When there are no animations only the count line comes before the per-bone tail,
            // which LoadAnimations still expects.
            if (numAnimations != 0)
            {
                for (int j = 0; j < numAnimations; j++)
                {
                    write.WriteLine(animations[j].AnimName);
                    write.WriteLine(animations[j].NumKeyFrames);
                    // bool.ToString writes True or False, which Boolean.Parse reads back.
                    write.WriteLine(animations[j].textureAnimationFlag.ToString());
                    write.WriteLine(animations[j].numParticles);
                    for (int i = 0; i < animations[j].numParticles; i++)
                    {
                        write.WriteLine(animations[j].particleName[i]);
                        write.WriteLine(animations[j].ParticleBoneIndex[i]);
                        write.WriteLine(animations[j].ParticleStartEmissionFrame[i]);
                    }
                    write.WriteLine(animations[j].numProjectiles);
                    for (int i = 0; i < animations[j].numProjectiles; i++)
                    {
                        write.WriteLine(animations[j].ProjectileName[i]);
                        write.WriteLine(animations[j].ProjectileBoneIndex[i]);
                        write.WriteLine(animations[j].ProjectileStartEmissionFrame[i]);
                    }
                    write.WriteLine(animations[j].numSounds);
                    for (int i = 0; i < animations[j].numSounds; i++)
                    {
                        // Only names and start frames are written; the playing flag is not stored.
                        write.WriteLine(animations[j].soundNames[i]);
                        write.WriteLine(animations[j].soundStartFrame[i]);
                    }
                    //save metadata after numSounds but before boneframe data
                    write.WriteLine(animations[j].HitPoints);
                    write.WriteLine(animations[j].minRange);
                    write.WriteLine(animations[j].Range);
                    write.WriteLine(animations[j].MovementSpeed);

                    // Frames are written up to NumKeyFrames, so any spare slot left by
                    // removeKeyFrame is not saved.
                    for (int i = 0; i < animations[j].NumKeyFrames; i++)
                    {
                        for (int k = 0; k < NumBones; k++)
                        {
                            // Needs boneNames to hold at least NumBones entries; the first
                            // constructor takes them from the caller.
                            write.WriteLine(boneNames[k]);
                            // Floats are written with the current culture's number format and
                            // LoadAnimations parses them the same way, so the reading machine must
                            // use the same decimal separator as the writing one.
                            write.WriteLine(animations[j].kFrames[i].RotationValues[k].X);
                            write.WriteLine(animations[j].kFrames[i].RotationValues[k].Y);
                            write.WriteLine(animations[j].kFrames[i].RotationValues[k].Z);
                            write.WriteLine(animations[j].kFrames[i].TranslationValues[k].X);
                            write.WriteLine(animations[j].kFrames[i].TranslationValues[k].Y);
                            write.WriteLine(animations[j].kFrames[i].TranslationValues[k].Z);
                            // Speed and flag belong to the animation, not the frame, yet are
                            // repeated in every frame's bone block; loading overwrites them with
                            // each block, so the last frame's copy is the one kept. An animation
                            // with no frames writes none, and it loads with speed 0 and flag 0.
                            write.WriteLine(animations[j].BoneAnimationSpeed[k]);
                            // Cast to int so the flag is written as a plain number.
                            write.WriteLine((int)animations[j].BoneAnimationFlag[k]);
                            write.WriteLine();
                        }
                    }
                }
            }

            // Written for every bone after all animations, whatever the animation count.
            for (int i = 0; i < NumBones; i++)
            {
                write.WriteLine(boneAttachTranslation[i].X);
                write.WriteLine(boneAttachTranslation[i].Y);
                write.WriteLine(boneAttachTranslation[i].Z);
                write.WriteLine(boneAttachRotation[i].X);
                write.WriteLine(boneAttachRotation[i].Y);
                write.WriteLine(boneAttachRotation[i].Z);

                Vector3 scale;
                Quaternion rot;
                Vector3 trans;
                // Decompose splits the matrix into scale, rotation quaternion and translation, ten
                // floats in all; LoadAnimations multiplies them back in the order scale, rotation,
                // translation.
                initBoneTransforms[i].Decompose(out scale, out rot, out trans);
                write.WriteLine(scale.X);
                write.WriteLine(scale.Y);
                write.WriteLine(scale.Z);
                write.WriteLine(rot.X);
                write.WriteLine(rot.Y);
                write.WriteLine(rot.Z);
                write.WriteLine(rot.W);
                write.WriteLine(trans.X);
                write.WriteLine(trans.Y);
                write.WriteLine(trans.Z);

                
            }
            
            
            // Close flushes the buffered writer; without it the end of the file could be missing.
            write.Close();
        }
        /// <summary>
        /// Replaces the animations, bone names, attach offsets and initial transforms with the
        /// contents of a file in save's layout, read strictly line by line with no markers, so one
        /// extra or missing line shifts every later value. NumBones must match the model the file
        /// was written for. A malformed number makes Parse throw, and an early end of file makes
        /// ReadLine return null, which Parse also rejects; either way the object is left partly
        /// loaded.
        /// </summary>
        public void LoadAnimations(string FilePath)
        {
            StreamReader read = new StreamReader(FilePath);

            numAnimations = int.Parse(read.ReadLine());
            // All previous animations are discarded here, not merged.
            animations = new RigidBodyAnimation[numAnimations];
            boneNames = new string[NumBones];

            for (int j = 0; j < numAnimations; j++)
            {
                // Names are lowercased on load, so a save after a load writes lowercase names and
                // checkIFNameExists must be queried in lowercase.
                animations[j].AnimName = read.ReadLine().ToLower();
                animations[j].NumKeyFrames = int.Parse(read.ReadLine());
                animations[j].kFrames = new RBKeyFrame[animations[j].NumKeyFrames];

                // Boolean.Parse accepts True or False in any letter case, as save writes it.
                animations[j].textureAnimationFlag = Boolean.Parse(read.ReadLine());
                animations[j].numParticles = int.Parse(read.ReadLine());
                animations[j].particleName = new string[animations[j].numParticles];
                animations[j].ParticleBoneIndex = new int[animations[j].numParticles];
                animations[j].ParticleStartEmissionFrame = new int[animations[j].numParticles];

                for (int i = 0; i < animations[j].numParticles; i++)
                {
                    animations[j].particleName[i] = read.ReadLine();
                    animations[j].ParticleBoneIndex[i] = int.Parse(read.ReadLine());
                    animations[j].ParticleStartEmissionFrame[i] = int.Parse(read.ReadLine());
                }

                animations[j].numProjectiles = int.Parse(read.ReadLine());
                animations[j].ProjectileName = new string[animations[j].numProjectiles];
                animations[j].ProjectileBoneIndex = new int[animations[j].numProjectiles];
                animations[j].ProjectileStartEmissionFrame = new int[animations[j].numProjectiles];

                for (int i = 0; i < animations[j].numProjectiles; i++)
                {
                    animations[j].ProjectileName[i] = read.ReadLine();
                    animations[j].ProjectileBoneIndex[i] = int.Parse(read.ReadLine());
                    animations[j].ProjectileStartEmissionFrame[i] = int.Parse(read.ReadLine());
                }
                animations[j].numSounds = int.Parse(read.ReadLine());
                animations[j].soundNames = new string[animations[j].numSounds];
                animations[j].soundStartFrame = new int[animations[j].numSounds];
                animations[j].isPlaying = new bool[animations[j].numSounds];

                for (int i = 0; i < animations[j].numSounds; i++)
                {
                    animations[j].soundNames[i] = read.ReadLine();
                    animations[j].soundStartFrame[i] = int.Parse(read.ReadLine());
                    // The playing flag is not in the file and always starts false.
                    animations[j].isPlaying[i] = false;
                }
                //load metadata for animations
                animations[j].HitPoints = float.Parse(read.ReadLine());
                animations[j].minRange = float.Parse(read.ReadLine());
                animations[j].Range = float.Parse(read.ReadLine());
                animations[j].MovementSpeed = float.Parse(read.ReadLine());

                
                // Allocated once per animation and overwritten by every keyframe's bone blocks
                // below.
                animations[j].BoneAnimationSpeed = new float[NumBones];
                animations[j].BoneAnimationFlag = new ushort[NumBones];

                for (int i = 0; i < animations[j].NumKeyFrames; i++)
                {
                    animations[j].kFrames[i].RotationValues = new Vector3[NumBones];
                    animations[j].kFrames[i].TranslationValues = new Vector3[NumBones];
                    for (int k = 0; k < NumBones; k++)
                    {
                        // Keeps the bone name line that save writes first in each bone block;
                        // names are not checked against the model, so bone order in the file must
                        // match the bone order of the model.
                        boneNames[k] = read.ReadLine();
                        // Three rotation lines come first, then three translation lines, in the
                        // order save wrote them.
                        float x = float.Parse(read.ReadLine());
                        float y = float.Parse(read.ReadLine());
                        float z = float.Parse(read.ReadLine());

                        animations[j].kFrames[i].RotationValues[k] = new Vector3(x, y, z);

                        x = float.Parse(read.ReadLine());
                        y = float.Parse(read.ReadLine());
                        z = float.Parse(read.ReadLine());

                        animations[j].kFrames[i].TranslationValues[k] = new Vector3(x, y, z);
                        animations[j].BoneAnimationSpeed[k] = float.Parse(read.ReadLine());
                        // Parsed as ushort, so the flag line must hold a whole number from 0 to
                        // 65535.
                        animations[j].BoneAnimationFlag[k] = ushort.Parse(read.ReadLine());
                        // Skips the blank line that ends each bone block.
                        read.ReadLine();
                    }
                }

                // Inside the loop, so it runs once per animation; the cursor ends at 0 after any
                // file with animations, even when the last one has no frames.
                currentKeyFrame = 0;
            }

            #region insert final attachment positions to complete object

            // New arrays replace any earlier offsets; the per-bone tail follows the last animation
            // in the file.
            boneAttachTranslation = new Microsoft.Xna.Framework.Vector3[NumBones];
            boneAttachRotation = new Microsoft.Xna.Framework.Vector3[NumBones];

            
            initBoneTransforms = new Matrix[NumBones];
            for (int i = 0; i < NumBones; i++)
            {
                boneAttachTranslation[i].X = float.Parse(read.ReadLine());
                boneAttachTranslation[i].Y = float.Parse(read.ReadLine());
                boneAttachTranslation[i].Z = float.Parse(read.ReadLine());
                boneAttachRotation[i].X = float.Parse(read.ReadLine());
                boneAttachRotation[i].Y = float.Parse(read.ReadLine());
                boneAttachRotation[i].Z = float.Parse(read.ReadLine());

                Vector3 scale = new Vector3();
                scale.X = float.Parse(read.ReadLine());
                scale.Y = float.Parse(read.ReadLine());
                scale.Z = float.Parse(read.ReadLine());
                Quaternion rot;
                float x = float.Parse(read.ReadLine());
                float y = float.Parse(read.ReadLine());
                float z = float.Parse(read.ReadLine());
                float w = float.Parse(read.ReadLine());
                rot = new Quaternion(x, y, z, w);
                Vector3 trans = new Vector3();
                trans.X = float.Parse(read.ReadLine());
                trans.Y = float.Parse(read.ReadLine());
                trans.Z = float.Parse(read.ReadLine());
                // Composed as scale, then rotation, then translation, the reverse of the split
                // save made with Decompose.
                initBoneTransforms[i] = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(trans);
            }
            #endregion


            // Closed only after the last read; an exception earlier in the method skips this call.
            read.Close();
        }

        #endregion
    }
}
