/*
 * Draws a textured sky model centred on the camera, if its compiled asset exists. StaticInit loads
 * the model and stores the projection, LoadTetuture picks the texture, Update moves the box to the
 * camera each frame, and Draw renders it unlit.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace PhantasmLib
{
    public static class SkyBox
    {
        static Model Model;
        public static Texture2D Diffuse;

        static Vector3 position;
        static Matrix PROJECTION;
        static bool enabled = false;

        public static void StaticInit(ContentManager CONTENT, GraphicsDevice DEVICE, Vector3 CamPos, Matrix projection)
        {
            string path = @".\Content\skybox\sky_skybox.xnb";
            if (File.Exists(path))
            {
                // The existence check uses a working-directory path, while the content manager
                // wants one relative to its root without an extension:
                // ".\Content\skybox\sky_skybox.xnb" becomes ".\skybox\sky_skybox".
                path = path.Replace(@"\Content", "");   //to point to file correctly (.Game)(not .game.Gui)
                path = path.Replace(".xnb", "");
                Model = CONTENT.Load<Model>(path);
                Diffuse = null;
                position = CamPos;
                enabled = true;
                PROJECTION = projection;

            }
            else
            {
                enabled = false;
                Model = null;
                Diffuse = null;
            }
        }

        public static void LoadTetuture(GraphicsDevice DEVICE, string TextureName)
        {
            // Either spelling of NULL means no texture and keeps the current one.
            if (TextureName != "NULL" && TextureName != "null")
            {
                string path = @".\Content\skybox\" + TextureName + ".dds";
                Diffuse = Asset_Handler.getTextureFromFilePath(path);
            }
        }

        public static void Update(Vector3 CamPos)
        {
            position = CamPos;
        }

        public static void Draw(Matrix View)
        {
            if (enabled)
            {
                // Following the camera keeps the sky at a fixed distance, so its edges are never
                // reached; only the first mesh is set up and drawn.
                Matrix world = Matrix.CreateTranslation(position);
                foreach (BasicEffect effect in Model.Meshes[0].Effects)
                {
                    effect.LightingEnabled = false;
                    effect.EmissiveColor = Vector3.One;
                    effect.TextureEnabled = true;
                    effect.Texture = Diffuse;
                    effect.World = world;
                    effect.View = View;
                    effect.Projection = PROJECTION;

                }

                Model.Meshes[0].Draw();
            }
        }

    }
}
