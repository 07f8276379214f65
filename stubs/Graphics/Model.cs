// Stand-in for the XNA Framework 3.1: models (bones, meshes, parts and their buffers held for real; Draw writes the frame record).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent, Matrix transform)
        {
            Name = name;
            Index = index;
            Parent = parent;
            Transform = transform;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }
        public Matrix Transform { get; set; }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> list) : base(list)
        {
        }
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart(Effect effect, int vertexStride, int numVertices, VertexDeclaration vertexDeclaration)
        {
            Effect = effect;
            VertexStride = vertexStride;
            NumVertices = numVertices;
            VertexDeclaration = vertexDeclaration;
        }

        public Effect Effect { get; set; }
        public int VertexStride { get; private set; }
        public int NumVertices { get; private set; }
        // A placeholder mesh holds one part, so its vertices start the buffer.
        public int StreamOffset { get { return 0; } }
        public int BaseVertex { get { return 0; } }
        public VertexDeclaration VertexDeclaration { get; private set; }
    }

    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> list) : base(list)
        {
        }
    }

    public class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> list) : base(list)
        {
        }
    }

    public class ModelMesh
    {
        internal Model Owner;

        internal ModelMesh(string name, ModelBone parentBone, BoundingSphere boundingSphere, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, IList<ModelMeshPart> parts)
        {
            Name = name;
            ParentBone = parentBone;
            BoundingSphere = boundingSphere;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            MeshParts = new ModelMeshPartCollection(parts);
        }

        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }
        public ModelMeshPartCollection MeshParts { get; private set; }

        public ModelEffectCollection Effects
        {
            get
            {
                List<Effect> effects = new List<Effect>();
                foreach (ModelMeshPart part in MeshParts)
                {
                    if (part.Effect != null && !effects.Contains(part.Effect))
                    {
                        effects.Add(part.Effect);
                    }
                }
                return new ModelEffectCollection(effects);
            }
        }

        /// <summary>
        /// Writes a single line built from the first part's effect, technique and recorded
        /// position, and draws nothing. XNA draws every part with its effect's current technique
        /// and passes.
        /// </summary>
        public void Draw()
        {
            Effect effect = MeshParts.Count > 0 ? MeshParts[0].Effect : null;
            string technique = effect != null && effect.CurrentTechnique != null ? effect.CurrentTechnique.Name : "(none)";
            Vector3 p = effect != null ? effect.RecordedPosition() : Vector3.Zero;
            string model = Owner != null && Owner.AssetName != null ? Owner.AssetName : "(unnamed)";
            FrameLog.Add("mesh " + model + " " + Name + " " + technique + " " + FrameLog.Num(p.X) + " " + FrameLog.Num(p.Y) + " " + FrameLog.Num(p.Z));
        }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list) : base(list)
        {
        }
    }

    public class Model
    {
        internal string AssetName;

        internal Model(string assetName, IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            AssetName = assetName;
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
            foreach (ModelMesh mesh in meshes)
            {
                mesh.Owner = this;
            }
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public object Tag { get; set; }

        public ModelBone Root
        {
            get { return Bones.Count > 0 ? Bones[0] : null; }
        }

        public void CopyBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                destinationBoneTransforms[i] = Bones[i].Transform;
            }
        }

        // Bones come parent first (the reader checks it), so one pass in index order suffices.
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
}
