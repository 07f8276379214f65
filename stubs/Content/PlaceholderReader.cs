// Stand-in for the XNA Framework 3.1: reader of the text placeholder .xnb files under Content/.
//
// A placeholder is a text file; its first word names the type. Blank lines and lines starting
// with '#' are skipped. Numbers use '.' as the decimal point. Names contain no spaces, except an
// effect asset name on a mesh line (everything between the parent bone and the six box numbers).
//
//   Texture2D 64 64 255 255 255 255    width height, every pixel this colour (r g b a)
//   TextureCube 16                     size
//   SpriteFont 8 16                    character width, line spacing
//   Effect                             then one line each, in any order:
//   technique Toon                       a technique (one pass); the first is CurrentTechnique
//   parameter World                      a parameter; any other name gives null, as in XNA
//   Model                              then:
//   bone Root -1 0 0 0                   name, parent bone index (-1 for the root; a parent comes
//                                        before its children), translation = the bone's Transform
//   mesh body 1 Effects\SkinnedEffect -0.5 0 -0.5 0.5 1.8 0.5
//                                        name, parent bone index, effect, box min xyz, box max xyz.
//                                        effect: BasicEffect (a new BasicEffect for this mesh) or an
//                                        Effect asset name relative to the content root. One part;
//                                        its vertex buffer holds the 8 box corners as 3 floats each
//                                        (stride 12, declaration: one Position Vector3 element),
//                                        corner i = (bit 0: x max, bit 1: y max, bit 2: z max);
//                                        index buffer: 36 16-bit indices, 12 triangles.
//   skin 2                               Model.Tag = SkinningData; skeleton = the bones from index 2
//                                        on. Bind pose = their Transforms, hierarchy = parent index
//                                        minus 2 (-1 for the first), inverse bind pose = inverse of
//                                        each bone's absolute transform within the skeleton.
//   clip idle 1.0                        a clip: name, duration in seconds (clips keep file order)
//   key 0 0.5 0 0.2 0                    keyframe of the clip above: skeleton bone, time in seconds,
//                                        translation relative to the bind pose
//                                        (Transform = CreateTranslation(t) * bind pose); sorted by time.
//
// Effects named by a mesh line are read by this reader itself, not through the ContentManager:
// the content root is found from the model's file path and asset name (one directory up per
// folder in the asset name), the effect file is <root>/<effect name>.xnb (letter case folded),
// and each effect file is read once per device, so meshes naming the same effect share one
// instance (it is a different instance from ContentManager.Load<Effect> of the same name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Microsoft.Xna.Framework.Content
{
    internal static class PlaceholderReader
    {
        private static readonly Dictionary<string, Effect> effects = new Dictionary<string, Effect>();

        internal static object Read(string filePath, string assetName, GraphicsDevice device)
        {
            List<string[]> lines = new List<string[]>();
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                if (line.Length > 0 && !line.StartsWith("#"))
                {
                    lines.Add(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            if (lines.Count == 0)
            {
                throw new InvalidDataException(filePath + ": empty placeholder");
            }
            string[] head = lines[0];
            try
            {
                switch (head[0])
                {
                    case "Texture2D":
                        return new Texture2D(device, Int(head[1]), Int(head[2]),
                            new Color(Byte(head[3]), Byte(head[4]), Byte(head[5]), Byte(head[6]))) { Name = assetName };
                    case "TextureCube":
                        return new TextureCube(device, Int(head[1])) { Name = assetName };
                    case "SpriteFont":
                        return new SpriteFont(Float(head[1]), Int(head[2]));
                    case "Effect":
                        return ReadEffect(lines, assetName, device);
                    case "Model":
                        return ReadModel(lines, filePath, assetName, device);
                }
            }
            catch (Exception e) when (!(e is InvalidDataException) && !(e is FileNotFoundException))
            {
                throw new InvalidDataException(filePath + ": bad placeholder (" + e.Message + ")", e);
            }
            throw new InvalidDataException(filePath + ": unknown placeholder type " + head[0]);
        }

        private static Effect ReadEffect(List<string[]> lines, string assetName, GraphicsDevice device)
        {
            List<string> techniques = new List<string>();
            List<string> parameters = new List<string>();
            foreach (string[] t in lines.Skip(1))
            {
                if (t[0] == "technique")
                {
                    techniques.Add(t[1]);
                }
                else if (t[0] == "parameter")
                {
                    parameters.Add(t[1]);
                }
                else
                {
                    throw new InvalidDataException("unknown Effect line: " + string.Join(" ", t));
                }
            }
            return new Effect(device, techniques, parameters) { Name = assetName };
        }

        private static Model ReadModel(List<string[]> lines, string filePath, string assetName, GraphicsDevice device)
        {
            List<ModelBone> bones = new List<ModelBone>();
            List<ModelMesh> meshes = new List<ModelMesh>();
            int skin = -1;
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            List<KeyValuePair<string, TimeSpan>> clipOrder = new List<KeyValuePair<string, TimeSpan>>();
            Dictionary<string, List<Keyframe>> keys = new Dictionary<string, List<Keyframe>>();
            string currentClip = null;
            List<string[]> keyLines = new List<string[]>();
            List<string> keyClips = new List<string>();

            foreach (string[] t in lines.Skip(1))
            {
                switch (t[0])
                {
                    case "bone":
                    {
                        int parent = Int(t[2]);
                        if (parent >= bones.Count)
                        {
                            throw new InvalidDataException("bone " + t[1] + ": parent " + parent + " must come before it");
                        }
                        bones.Add(new ModelBone(t[1], bones.Count, parent < 0 ? null : bones[parent],
                            Matrix.CreateTranslation(new Vector3(Float(t[3]), Float(t[4]), Float(t[5])))));
                        break;
                    }
                    case "mesh":
                    {
                        int n = t.Length;
                        string effectName = string.Join(" ", t, 3, n - 9);
                        Vector3 min = new Vector3(Float(t[n - 6]), Float(t[n - 5]), Float(t[n - 4]));
                        Vector3 max = new Vector3(Float(t[n - 3]), Float(t[n - 2]), Float(t[n - 1]));
                        Effect effect = effectName == "BasicEffect"
                            ? new BasicEffect(device, null)
                            : LoadEffect(filePath, assetName, effectName, device);
                        meshes.Add(BoxMesh(t[1], bones[Int(t[2])], effect, min, max, device));
                        break;
                    }
                    case "skin":
                        skin = Int(t[1]);
                        break;
                    case "clip":
                        currentClip = t[1];
                        clipOrder.Add(new KeyValuePair<string, TimeSpan>(t[1], Seconds(t[2])));
                        keys[t[1]] = new List<Keyframe>();
                        break;
                    case "key":
                        if (currentClip == null)
                        {
                            throw new InvalidDataException("key line before any clip line");
                        }
                        keyLines.Add(t);
                        keyClips.Add(currentClip);
                        break;
                    default:
                        throw new InvalidDataException("unknown Model line: " + string.Join(" ", t));
                }
            }

            Model model = new Model(assetName, bones, meshes);
            if (skin < 0)
            {
                return model;
            }

            List<Matrix> bindPose = new List<Matrix>();
            List<Matrix> inverseBindPose = new List<Matrix>();
            List<int> hierarchy = new List<int>();
            List<Matrix> absolute = new List<Matrix>();
            for (int i = skin; i < bones.Count; i++)
            {
                int parent = bones[i].Parent == null ? -1 : bones[i].Parent.Index - skin;
                Matrix bind = bones[i].Transform;
                bindPose.Add(bind);
                hierarchy.Add(parent < 0 ? -1 : parent);
                absolute.Add(parent < 0 ? bind : bind * absolute[parent]);
                inverseBindPose.Add(Matrix.Invert(absolute[absolute.Count - 1]));
            }
            for (int i = 0; i < keyLines.Count; i++)
            {
                string[] t = keyLines[i];
                int bone = Int(t[1]);
                Matrix transform = Matrix.CreateTranslation(new Vector3(Float(t[3]), Float(t[4]), Float(t[5]))) * bindPose[bone];
                keys[keyClips[i]].Add(new Keyframe(bone, Seconds(t[2]), transform));
            }
            foreach (KeyValuePair<string, TimeSpan> clip in clipOrder)
            {
                clips[clip.Key] = new AnimationClip(clip.Value, keys[clip.Key].OrderBy(k => k.Time).ToList());
            }
            model.Tag = new SkinningData(clips, bindPose, inverseBindPose, hierarchy);
            return model;
        }

        private static readonly short[] boxIndices =
        {
            0, 2, 1, 1, 2, 3,   4, 5, 6, 5, 7, 6,   0, 1, 4, 1, 5, 4,
            2, 6, 3, 3, 6, 7,   0, 4, 2, 2, 4, 6,   1, 3, 5, 3, 7, 5
        };

        private static ModelMesh BoxMesh(string name, ModelBone parentBone, Effect effect, Vector3 min, Vector3 max, GraphicsDevice device)
        {
            float[] positions = new float[8 * 3];
            for (int i = 0; i < 8; i++)
            {
                positions[i * 3 + 0] = (i & 1) != 0 ? max.X : min.X;
                positions[i * 3 + 1] = (i & 2) != 0 ? max.Y : min.Y;
                positions[i * 3 + 2] = (i & 4) != 0 ? max.Z : min.Z;
            }
            VertexBuffer vertices = new VertexBuffer(device, positions.Length * 4, BufferUsage.None);
            vertices.SetData(positions);
            IndexBuffer indices = new IndexBuffer(device, typeof(short), boxIndices.Length, BufferUsage.None);
            indices.SetData(boxIndices);
            VertexDeclaration declaration = new VertexDeclaration(device, new[]
            {
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0)
            });
            ModelMeshPart part = new ModelMeshPart(effect, 12, 8, declaration);
            BoundingSphere sphere = new BoundingSphere((min + max) * 0.5f, Vector3.Distance(min, max) * 0.5f);
            return new ModelMesh(name, parentBone, sphere, vertices, indices, new List<ModelMeshPart> { part });
        }

        private static Effect LoadEffect(string modelPath, string modelAssetName, string effectName, GraphicsDevice device)
        {
            string[] modelSegments = Segments(modelAssetName);
            string root = Path.GetDirectoryName(Path.GetFullPath(modelPath));
            for (int i = 1; i < modelSegments.Length; i++)
            {
                root = Path.GetDirectoryName(root);
            }
            string[] segments = Segments(effectName);
            string path = root;
            for (int i = 0; i < segments.Length; i++)
            {
                bool last = i == segments.Length - 1;
                string wanted = last ? segments[i] + ".xnb" : segments[i];
                string[] entries = Directory.Exists(path)
                    ? (last ? Directory.GetFiles(path) : Directory.GetDirectories(path))
                    : new string[0];
                string found = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), wanted, StringComparison.OrdinalIgnoreCase));
                if (found == null)
                {
                    throw new FileNotFoundException(modelPath + ": the effect " + effectName + " was not found under " + root);
                }
                path = found;
            }
            Effect effect;
            if (!effects.TryGetValue(path, out effect) || effect.GraphicsDevice != device)
            {
                effect = (Effect)Read(path, string.Join("/", segments), device);
                effects[path] = effect;
            }
            return effect;
        }

        private static string[] Segments(string name)
        {
            return name.Split('\\', '/').Where(s => s.Length > 0 && s != ".").ToArray();
        }

        private static int Int(string s)
        {
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        private static byte Byte(string s)
        {
            return byte.Parse(s, CultureInfo.InvariantCulture);
        }

        private static float Float(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static TimeSpan Seconds(string s)
        {
            return TimeSpan.FromTicks((long)Math.Round(double.Parse(s, CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond));
        }
    }
}
