/*
 * Holds the parameters of one particle effect: particle count, emission area and rate, velocity,
 * acceleration, lifetime and size ranges, a color list, an alpha texture and a blend mode. The
 * values come either from the parameterless constructor's defaults or from a text file with one
 * value per line, read in a fixed order by the file constructor. addColor and deleteColor grow and
 * shrink the color array one entry at a time and keep NumColors equal to Colors.Length, which
 * copyObject relies on when it copies the array. StaticInit stores one GraphicsDevice in a static
 * field shared by every instance.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib
{
    public class ParticleSystemSettings
    {
        static GraphicsDevice DEVICE;
        public static void StaticInit(GraphicsDevice dev) { DEVICE = dev; }
        public int NUM_PARTICLES;
        public Vector3 ExternalForce;
        public Vector3 EmitPosition;
        public Vector3 EmitRange;
        public int EmitPerFrame;
        public bool doOnce;
        public Vector3 MinimumVelocity;
        public Vector3 MaximumVelocity;
        public Vector3 MinimumAcceleration;
        public Vector3 MaximumAcceleration;
        public float MinimumLifetime;
        public float MaximumLifetime;
        public float MinimumStartSize;
        public float MinimumEndSize;
        public float MaximumStartSize;
        public float MaximumEndSize;
        /// <summary>
        /// NumColors must equal Colors.Length. copyObject sizes its copy by NumColors and indexes
        /// Colors up to it, so replacing Colors without updating NumColors breaks copying.
        /// </summary>
        public int NumColors;
        public Color[] Colors;
        public bool DisplayColorsInOrder;
        public Texture2D AlphaLookUpTexture;
        public String Name;
        public Blend blendOption;
        public float roatationSpeed;
        /// <summary>
        /// The file format has no line for RunOnce, so the file constructor leaves it at this
        /// initializer value of true. Only copyObject transfers it.
        /// </summary>
        public bool RunOnce = true;
        public Vector2 EmitRadius = Vector2.Zero;

        public ParticleSystemSettings()
        {
            NUM_PARTICLES = 500;
            ExternalForce = new Vector3(0, 0, 0);
            EmitPosition = Vector3.Zero;
            EmitRadius = Vector2.Zero;
            EmitRange = Vector3.Zero;
            EmitPerFrame = 50;
            MinimumVelocity = new Vector3(0, 0, 0);
            MaximumVelocity = new Vector3(0, 1, 0);
            MinimumAcceleration = new Vector3(0, 0, 0);
            MaximumAcceleration = new Vector3(0, 0.1f, 0);
            MinimumLifetime = 1f;
            MaximumLifetime = 2f;
            // EmitRadius and EmitPerFrame are each assigned twice in this constructor; the object
            // keeps the later values, (5, 5) here and 1 below.
            EmitRadius = new Vector2(5, 5);
            doOnce = false;
            EmitPerFrame = 1;
            MinimumStartSize = 10.0f;
            MaximumStartSize = 10.5f;
            MinimumEndSize = 30f;
            MaximumEndSize = 30.5f;

            // The default texture is loaded through Asset_Handler, and its Name is then set by
            // hand to the bare file name.
            AlphaLookUpTexture =
            Asset_Handler.getTextureFromFilePath(".\\Content\\Defaults\\default.dds");
            AlphaLookUpTexture.Name = "default.dds";

            Name = "New";

            #region Rainbow
            NumColors = 3;
            Colors = new Color[] { Color.Red, Color.Green, Color.Blue };
            DisplayColorsInOrder = true;
            #endregion
        }

        /// <summary>
        /// Reads in a .part file and makes a particle system out of it
        /// </summary>
        /// <param name="fileName">Path of the .part file</param>
        public ParticleSystemSettings(String fileName)
        {
            // Every value is read in sequence, one per line, and each Parse call consumes the line
            // it needs. A missing or malformed line makes a Parse call throw, which leaves the
            // constructor unfinished. This constructor does not run the parameterless one, so
            // fields the format lacks keep their field initializers.
            StreamReader inFile = new StreamReader(fileName);

            //Sets the particle name, and strips the .part extension.
            {
                // Name keeps the text after the last backslash and then drops its last four
                // characters. With no backslash, LastIndexOf gives -1, so nothing is removed from
                // the front.
                Name = fileName.Remove(0, fileName.LastIndexOf('\\') + 1);
                Name = Name.Remove(Name.Length - 4, 4);
            }

            #region Reading in the Settings
            // Line order: the particle count, then doOnce as True or False text, then three lines
            // each for external force and emit position, two for emit radius, and three each for
            // emit range, minimum and maximum velocity and minimum and maximum acceleration.
            String s = inFile.ReadLine();
            int i = Int32.Parse(s);
            NUM_PARTICLES = i;
            doOnce = Boolean.Parse(inFile.ReadLine());
            #region External Force-------------------------------
            string x, y, z;
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            float fX, fY, fZ;
            fX = float.Parse(x);
            fY = float.Parse(y);
            fZ = float.Parse(z);
            ExternalForce = new Vector3(fX, fY, fZ);
            #endregion 
            #region Emit Postion-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));
            fZ = (float.Parse(z));

            EmitPosition = new Vector3(fX, fY, fZ);
            #endregion
            #region Emit Radius-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));

            EmitRadius = new Vector2(fX, fY);
            #endregion
            #region Emit Range-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));
            fZ = (float.Parse(z));
            EmitRange = new Vector3(fX, fY, fZ);
            #endregion
            #region Min Velocity-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));
            fZ = (float.Parse(z));
            MinimumVelocity = new Vector3(fX, fY, fZ);
            #endregion
            #region Max Velocity-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));
            fZ = (float.Parse(z));
            MaximumVelocity = new Vector3(fX, fY, fZ);
            #endregion
            #region Min Acceleration-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));
            fZ = (float.Parse(z));
            MinimumAcceleration = new Vector3(fX, fY, fZ);
            #endregion
            #region Max Acceleration-------------------------------
            x = inFile.ReadLine();
            y = inFile.ReadLine();
            z = inFile.ReadLine();
            fX = (float.Parse(x));
            fY = (float.Parse(y));
            fZ = (float.Parse(z));
            MaximumAcceleration = new Vector3(fX, fY, fZ);
            #endregion
            #region LifeSpan-------------------------------
            // Two lifetime lines follow, the minimum before the maximum.
            x = inFile.ReadLine();
            fX = (float.Parse(x));
            MinimumLifetime = (fX);
            x = inFile.ReadLine();
            fX = (float.Parse(x));
            MaximumLifetime = (fX);
            #endregion
            #region Size Start end-------------------------------
            // The four size lines come as minimum start, minimum end, maximum start and maximum
            // end, which differs from the order in which the fields are declared.
            x = inFile.ReadLine();
            fX = (float.Parse(x));
            MinimumStartSize = (fX);
            x = inFile.ReadLine();
            fX = (float.Parse(x));
            MinimumEndSize = (fX);

            x = inFile.ReadLine();
            fX = (float.Parse(x));
            MaximumStartSize = (fX);
            x = inFile.ReadLine();
            fX = (float.Parse(x));
            MaximumEndSize = fX;
            #endregion
            #region Emit per frame-------------------------------
            // The count is parsed as an int, held in the float temporary and cast back. It is then
            // clamped, so a file asking for 600 per frame with NUM_PARTICLES at 500 gets 500.
            x = inFile.ReadLine();
            fX = (Int32.Parse(x));

            EmitPerFrame = (int)fX;
            if (EmitPerFrame > NUM_PARTICLES)
                EmitPerFrame = NUM_PARTICLES;
            #endregion
            #region Texture-------------------------------
            // fileName is cut at its last backslash to get the folder of the .part file. The
            // texture is looked for in a Textures subfolder there, with .dds swapped for .xnb, so
            // folder Effects and the line smoke.dds give Effects\Textures\smoke.xnb.
            int index = fileName.LastIndexOf("\\");
            fileName = fileName.Remove(index, fileName.Length - index);
            string textureName = inFile.ReadLine();
            textureName = textureName.Replace(".dds", ".xnb");
            string texPath = fileName + "\\Textures\\" + textureName;
            // If that file is absent, the default texture is loaded instead. Its Name is still set
            // to the name from the file, so Name does not show which texture was actually loaded.
            if (File.Exists(texPath))
            {
                AlphaLookUpTexture =
                Asset_Handler.getTextureFromFilePath(texPath);
            }
            else
            {
                AlphaLookUpTexture = Asset_Handler.getTextureFromFilePath(".\\Content\\Defaults\\default.dds");
            }
                AlphaLookUpTexture.Name = textureName;


            #endregion
            #region Colors
            // The color block is a count line, then four lines per color: red, green, blue and
            // alpha. Red, green and blue are parsed as floats and cast to byte, which drops the
            // fraction (200.7 becomes 200); alpha must be written as an integer.
            s = inFile.ReadLine();
            i = Int32.Parse(s);
            NumColors = i;
            Colors = new Color[NumColors];
            for (int j = 0; j < NumColors; j++)
            {
                #region R-------------------------------
                string xr, yr, zr, a;
                xr = inFile.ReadLine();
                yr = inFile.ReadLine();
                zr = inFile.ReadLine();
                a = inFile.ReadLine();
                float fXr, fYr, fZr;
                int alpha;
                fXr = float.Parse(xr);
                fYr = float.Parse(yr);
                fZr = float.Parse(zr);
                alpha = Int32.Parse(a);
                Colors[j] = new Color((byte)fXr,(byte)fYr,(byte)fZr,(byte)alpha);
                #endregion
            }

            // The format has no line for display order, so every file-loaded system shows its
            // colors in order.
            DisplayColorsInOrder = true;
            #endregion
            #region extra-------------------------------
            // The rotation speed and the blend line come last. Only the exact text
            // InverseSourceAlpha selects that mode; anything else, including a different letter
            // case, gives Blend.One.
            x = inFile.ReadLine();
            roatationSpeed = (float.Parse(x));
            x = inFile.ReadLine();
            if (x == "InverseSourceAlpha")
            {
                blendOption = Blend.InverseSourceAlpha;
            }
            else
            {
                blendOption = Blend.One;
            }
            #endregion
            #endregion

            inFile.Close();

        }

        /// <summary>
        /// Grows Colors by one entry: the old array is kept in holder, a new array of the
        /// incremented size is allocated, the old entries are copied and col is placed last. For
        /// example, [Red, Green] plus Blue gives three entries with Blue at index 2.
        /// </summary>
        public void addColor(Color col)
        {
            NumColors++;
            Color[] holder = Colors;
            Colors = new Color[NumColors];

            for (int i = 0; i < NumColors - 1; i++)
            {
                Colors[i] = holder[i];
            }

            Colors[NumColors - 1] = col;

        }

        /// <summary>
        /// Removes the last color by copying all entries but the final one into a smaller array. At
        /// NumColors 0 the decrement gives -1, and allocating the array throws.
        /// </summary>
        public void deleteColor()
        {
            NumColors--;
            Color[] holder = Colors;
            Colors = new Color[NumColors];

            for (int i = 0; i < NumColors; i++)
            {
                Colors[i] = holder[i];
            }
        }

        /// <summary>
        /// Copies the settings into CopyTO. The texture is shared, not duplicated, so renaming it
        /// on either side renames both. Colors is copied element by element, so the two arrays are
        /// independent.
        /// </summary>
        public void copyObject(ParticleSystemSettings CopyTO)
        {
            //Sets all the bools
            {
                // Copies in one direction, from this object into CopyTO, and overwrites every
                // instance field there. CopyTO must already exist.
                CopyTO.RunOnce = this.RunOnce;
                CopyTO.doOnce = this.doOnce;
            }
            //Sets all the ints
            {
                CopyTO.NUM_PARTICLES = NUM_PARTICLES;
            }
            //sets all the Vector3's
            {
                // Vector2 and Vector3 are structs, so these assignments copy the values and the
                // two objects do not share them.
                CopyTO.ExternalForce = this.ExternalForce;
                CopyTO.EmitPosition = this.EmitPosition;
                CopyTO.EmitRadius = this.EmitRadius;
                CopyTO.EmitRange = this.EmitRange;
                CopyTO.MinimumVelocity = this.MinimumVelocity;
                CopyTO.MaximumVelocity = this.MaximumVelocity;
                CopyTO.MinimumAcceleration = this.MinimumAcceleration;
                CopyTO.MaximumAcceleration = this.MaximumAcceleration;
            }
            //sets all the Flaots
            {
                CopyTO.MinimumLifetime = this.MinimumLifetime;
                CopyTO.MaximumLifetime = this.MaximumLifetime;
                CopyTO.EmitRadius = this.EmitRadius;
                CopyTO.MinimumStartSize = this.MinimumStartSize;
                CopyTO.MinimumEndSize = this.MinimumEndSize;
                CopyTO.MaximumStartSize = this.MaximumStartSize;
                CopyTO.MaximumEndSize = this.MaximumEndSize;
                CopyTO.roatationSpeed = this.roatationSpeed;
            }
            //Misc
            {
                CopyTO.EmitPerFrame = this.EmitPerFrame;
                CopyTO.AlphaLookUpTexture = this.AlphaLookUpTexture;
                CopyTO.AlphaLookUpTexture.Name = this.AlphaLookUpTexture.Name;
                CopyTO.Name = this.Name;
                CopyTO.DisplayColorsInOrder = this.DisplayColorsInOrder;
                CopyTO.blendOption = this.blendOption;
            }
            //arrays
            {
                CopyTO.NumColors = this.NumColors;
                CopyTO.Colors = new Color[NumColors];
                for (int i = 0; i < NumColors; i++)
                    CopyTO.Colors[i] = this.Colors[i];
            }
        }
    }
}
