// Stand-in for the XNA Framework 3.1: effects (techniques and parameters as declared by the content file, values held; Begin/End draw nothing).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectPool
    {
    }

    public class EffectParameter
    {
        private static long clock;

        internal object Value;
        internal long SetStamp;

        internal EffectParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        private void Hold(object value)
        {
            Value = value;
            SetStamp = ++clock;
        }

        public void SetValue(bool value) { Hold(value); }
        public void SetValue(int value) { Hold(value); }
        public void SetValue(float value) { Hold(value); }
        public void SetValue(Vector3 value) { Hold(value); }
        public void SetValue(Vector4 value) { Hold(value); }
        public void SetValue(Matrix value) { Hold(value); }
        public void SetValue(Matrix[] value) { Hold(value == null ? null : (Matrix[])value.Clone()); }
        public void SetValue(Texture value) { Hold(value); }

        public bool GetValueBoolean() { return Value is bool v && v; }
        public Vector3 GetValueVector3() { return Value is Vector3 v ? v : default(Vector3); }
        public Matrix GetValueMatrix() { return Value is Matrix v ? v : default(Matrix); }
    }

    public class EffectParameterCollection : ReadOnlyCollection<EffectParameter>
    {
        internal EffectParameterCollection(IList<EffectParameter> list) : base(list)
        {
        }

        public EffectParameter this[string name]
        {
            get
            {
                foreach (EffectParameter p in this)
                {
                    if (p.Name == name)
                    {
                        return p;
                    }
                }
                return null;
            }
        }
    }

    public class EffectPass
    {
        internal EffectPass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Does nothing here, whereas in XNA beginning a pass sets that pass's shaders and render
        /// states on the device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> list) : base(list)
        {
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            // Every technique gets exactly one pass, named P0, in this stub, whereas XNA lists the
            // passes that the compiled effect declares for the technique.
            Passes = new EffectPassCollection(new List<EffectPass> { new EffectPass("P0") });
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public class EffectTechniqueCollection : ReadOnlyCollection<EffectTechnique>
    {
        internal EffectTechniqueCollection(IList<EffectTechnique> list) : base(list)
        {
        }

        public EffectTechnique this[string name]
        {
            get
            {
                foreach (EffectTechnique t in this)
                {
                    if (t.Name == name)
                    {
                        return t;
                    }
                }
                return null;
            }
        }
    }

    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice, IEnumerable<string> techniques, IEnumerable<string> parameters)
        {
            GraphicsDevice = graphicsDevice;
            List<EffectTechnique> t = new List<EffectTechnique>();
            foreach (string name in techniques)
            {
                t.Add(new EffectTechnique(name));
            }
            List<EffectParameter> p = new List<EffectParameter>();
            foreach (string name in parameters)
            {
                p.Add(new EffectParameter(name));
            }
            Techniques = new EffectTechniqueCollection(t);
            Parameters = new EffectParameterCollection(p);
            CurrentTechnique = t.Count > 0 ? t[0] : null;
        }

        public EffectTechnique CurrentTechnique { get; set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectParameterCollection Parameters { get; private set; }

        /// <summary>
        /// Begin and End do nothing here, whereas in XNA they bracket the use of the current
        /// technique and can save and restore device state.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }

        // World position for the frame record: the translation of whichever of "World" and
        // "Bones" (its first matrix) was set last; the origin if neither was set.
        internal Vector3 RecordedPosition()
        {
            EffectParameter world = Parameters["World"];
            EffectParameter bones = Parameters["Bones"];
            bool useWorld = world != null && world.Value is Matrix;
            bool useBones = bones != null && bones.Value is Matrix[] array && array.Length > 0;
            if (useWorld && useBones)
            {
                useWorld = world.SetStamp >= bones.SetStamp;
            }
            if (useWorld)
            {
                return ((Matrix)world.Value).Translation;
            }
            if (useBones)
            {
                return ((Matrix[])bones.Value)[0].Translation;
            }
            return Vector3.Zero;
        }
    }

    public class BasicEffect : Effect
    {
        private static readonly string[] parameterNames =
        {
            "World", "View", "Projection", "DiffuseColor", "EmissiveColor", "SpecularColor", "SpecularPower", "Alpha",
            "AmbientLightColor", "Texture", "TextureEnabled", "LightingEnabled", "VertexColorEnabled", "PreferPerPixelLighting"
        };

        /// <summary>
        /// The effectPool argument is ignored here, whereas XNA shares parameters between effects
        /// created with the same pool.
        /// </summary>
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device, new[] { "BasicEffect" }, parameterNames)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
        }

        public Matrix World { get { return Parameters["World"].GetValueMatrix(); } set { Parameters["World"].SetValue(value); } }
        public Matrix View { get { return Parameters["View"].GetValueMatrix(); } set { Parameters["View"].SetValue(value); } }
        public Matrix Projection { get { return Parameters["Projection"].GetValueMatrix(); } set { Parameters["Projection"].SetValue(value); } }
        public Vector3 DiffuseColor { get { return Parameters["DiffuseColor"].GetValueVector3(); } set { Parameters["DiffuseColor"].SetValue(value); } }
        public Vector3 EmissiveColor { get { return Parameters["EmissiveColor"].GetValueVector3(); } set { Parameters["EmissiveColor"].SetValue(value); } }
        public bool TextureEnabled { get { return Parameters["TextureEnabled"].GetValueBoolean(); } set { Parameters["TextureEnabled"].SetValue(value); } }
        public bool LightingEnabled { get { return Parameters["LightingEnabled"].GetValueBoolean(); } set { Parameters["LightingEnabled"].SetValue(value); } }
        public bool VertexColorEnabled { get { return Parameters["VertexColorEnabled"].GetValueBoolean(); } set { Parameters["VertexColorEnabled"].SetValue(value); } }
        public Texture2D Texture { get { return Parameters["Texture"].Value as Texture2D; } set { Parameters["Texture"].SetValue(value); } }

        /// <summary>
        /// Only turns lighting on here, whereas XNA also sets up its three default directional
        /// lights and an ambient colour.
        /// </summary>
        public void EnableDefaultLighting()
        {
            LightingEnabled = true;
        }
    }
}
