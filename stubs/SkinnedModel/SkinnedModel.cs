// Replacement of the SkinnedModel sample library: skinning data, clips, keyframes and the animation player (computed from the keyframes).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }
    }

    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        public TimeSpan Duration { get; private set; }
        public IList<Keyframe> Keyframes { get; private set; }
    }

    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public IDictionary<string, AnimationClip> AnimationClips { get; private set; }
        public IList<Matrix> BindPose { get; private set; }
        public IList<Matrix> InverseBindPose { get; private set; }
        public IList<int> SkeletonHierarchy { get; private set; }
    }

    public class AnimationPlayer
    {
        private SkinningData skinningData;
        private Matrix[] boneTransforms;
        private Matrix[] worldTransforms;
        private Matrix[] skinTransforms;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            int count = skinningData.BindPose.Count;
            boneTransforms = new Matrix[count];
            worldTransforms = new Matrix[count];
            skinTransforms = new Matrix[count];
        }

        public AnimationClip CurrentClip { get; private set; }
        public TimeSpan CurrentTime { get; private set; }

        /// <summary>
        /// A null clip is stored without a check, whereas the XNA sample throws
        /// ArgumentNullException here.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            CurrentClip = clip;
            CurrentTime = TimeSpan.Zero;
            skinningData.BindPose.CopyTo(boneTransforms, 0);
        }

        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            UpdateBoneTransforms(time, relativeToCurrentTime);
            UpdateWorldTransforms(rootTransform);
            UpdateSkinTransforms();
        }

        private void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            // Time is wrapped into the clip whether it is relative or absolute, and it is never
            // rejected; the XNA sample wraps only relative time and throws
            // ArgumentOutOfRangeException for a time below zero or at or past the duration.
            if (relativeToCurrentTime)
                time += CurrentTime;
            TimeSpan duration = CurrentClip.Duration;
            if (duration > TimeSpan.Zero)
            {
                while (time >= duration)
                    time -= duration;
            }
            CurrentTime = time;

            skinningData.BindPose.CopyTo(boneTransforms, 0);
            foreach (Keyframe keyframe in CurrentClip.Keyframes)
            {
                if (keyframe.Time <= time)
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
            }
        }

        private void UpdateWorldTransforms(Matrix rootTransform)
        {
            IList<int> parents = skinningData.SkeletonHierarchy;
            for (int i = 0; i < worldTransforms.Length; i++)
            {
                if (i == 0)
                    worldTransforms[i] = boneTransforms[i] * rootTransform;
                else
                    worldTransforms[i] = boneTransforms[i] * worldTransforms[parents[i]];
            }
        }

        private void UpdateSkinTransforms()
        {
            IList<Matrix> inverseBindPose = skinningData.InverseBindPose;
            for (int i = 0; i < skinTransforms.Length; i++)
                skinTransforms[i] = inverseBindPose[i] * worldTransforms[i];
        }

        public Matrix[] GetBoneTransforms()
        {
            return boneTransforms;
        }

        public Matrix[] GetWorldTransforms()
        {
            return worldTransforms;
        }

        // A copy, so a caller that writes into it (Characters.drawShadow) does not change the
        // pose a later draw reads before the next Update.
        public Matrix[] GetSkinTransforms()
        {
            return (Matrix[])skinTransforms.Clone();
        }
    }
}
