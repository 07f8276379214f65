/*
 * Reads display, clear-color, lighting and shadow options from a fixed text file into public
 * static fields that the rest of the program reads. LoadSettings must be called before those
 * fields are used; until then they hold their default values. The file holds one value per line in
 * a fixed order, so adding or removing a line shifts every value read after it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace PhantasmLib
{
    public static class Graphics_Settings
    {
        public static int screenWidth;
        public static int screenHeight;

        public static bool FullScreen;

        public static string ShaderTechnique;
        public static bool enableShadows;
        public static float shadowColor;

        public static Vector3 LightDir;
        public static Vector3 LightColor;

        public static Color ClearColor;

        static Graphics_Settings()
        {

        }

        /// <summary>
        /// The path is relative to the working directory, so the file is found only when the
        /// program runs from the folder that contains Content.
        /// </summary>
        public static void LoadSettings()
        {
            string path = ".\\Content\\Graphics Settings.txt";
            StreamReader reader = new StreamReader(path);

            screenWidth = TextParser.getIntFromString(reader.ReadLine());
            screenHeight = TextParser.getIntFromString(reader.ReadLine());

            FullScreen = TextParser.getBoolFromString(reader.ReadLine());


            // Four lines, one byte each, give the red, green, blue and alpha parts of the clear
            // color.
            byte red = TextParser.getByteFromString(reader.ReadLine());
            byte green = TextParser.getByteFromString(reader.ReadLine());
            byte blue = TextParser.getByteFromString(reader.ReadLine());
            byte alpha = TextParser.getByteFromString(reader.ReadLine());

            ClearColor = new Color(red, green, blue, alpha);

            //for shaders
            ShaderTechnique = TextParser.getStringFromString(reader.ReadLine());

            // The six light lines exist in the file only for this technique; for any other
            // technique the next line read is the shadow flag.
            if (ShaderTechnique == "DirectionalLightSpecular")
            {
                float tmp1f = TextParser.getFloatFromString(reader.ReadLine());
                float tmp2f = TextParser.getFloatFromString(reader.ReadLine());
                float tmp3f = TextParser.getFloatFromString(reader.ReadLine());
                LightDir = new Vector3(tmp1f, tmp2f, tmp3f);

                tmp1f = TextParser.getFloatFromString(reader.ReadLine());
                tmp2f = TextParser.getFloatFromString(reader.ReadLine());
                tmp3f = TextParser.getFloatFromString(reader.ReadLine());
                LightColor = new Vector3(tmp1f, tmp2f, tmp3f);
            }

            enableShadows = TextParser.getBoolFromString(reader.ReadLine());
            shadowColor = TextParser.getFloatFromString(reader.ReadLine());

            reader.Close();
            reader.Dispose();
        }


    }
}
