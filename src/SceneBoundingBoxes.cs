using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PhantasmLib
{
    public static class SceneBoundingBoxes
    {
        public static uint NumBoxes;
        public static BoundingBox[] Boxes;
        public static ContainmentType[] containmentFlag;
        public static BoundingBox LevelEndBox;
        public static bool levelEndBoxExists;

        public static void LoadBoundingBoxes(string FilePath)
        {
            // Initiate Boundingboxes and open a Bounding box File from a given filepath
            string Content = ".\\Content\\Levels";
            // The path is ".\Content\Levels" + FilePath + "\LevelBBoxes.txt", so FilePath must
            // begin with a backslash, e.g. "\Level1" reads
            // ".\Content\Levels\Level1\LevelBBoxes.txt".
            StreamReader filestream = new StreamReader(Content + FilePath + "\\LevelBBoxes.txt");

            // Read the first line, parse it from a string to an unsigned integer
            NumBoxes = uint.Parse(filestream.ReadLine());

            // Set fixed sized arrays based on the NumBoxes
            Boxes = new BoundingBox[NumBoxes];
            // Both arrays are sized from the count line; a short file makes ReadLine return null
            // and float.Parse throw partway through.
            containmentFlag = new ContainmentType[NumBoxes];

            // Create the boundingboxes in the Boundingboxes array
            for (int i = 0; i < NumBoxes; i++)
            {
                // skip one line
                filestream.ReadLine();

                // skip the next line
                filestream.ReadLine();

                // Assign the float values from the next 3 lines
                float x = float.Parse(filestream.ReadLine());
                float y = float.Parse(filestream.ReadLine());
                float z = float.Parse(filestream.ReadLine());

                // Put the Assigned XYZ values into the MIN Vector
                Vector3 tempVecMin = new Vector3(x, y, z);

                // Assign the float values from the next 3 lines
                x = float.Parse(filestream.ReadLine());
                y = float.Parse(filestream.ReadLine());
                z = float.Parse(filestream.ReadLine());

                // Put the Assigned XYZ values into the MAX Vector
                Vector3 tempVecMax = new Vector3(x, y, z);


                // Using the temp Vectors, assign them to a BoundingBox in the Boxes array
                Boxes[i] = new BoundingBox(tempVecMin, tempVecMax);
                // Every box starts Disjoint so the flags are valid before the first Update call.
                containmentFlag[i] = ContainmentType.Disjoint;
            }
            filestream.Close();

            string FinishBoxFilePath = Content + FilePath + "\\finishbox.txt";
            if (File.Exists(FinishBoxFilePath))
            {
                filestream = new StreamReader(FinishBoxFilePath);

                float x = float.Parse(filestream.ReadLine());
                float y = float.Parse(filestream.ReadLine());
                float z = float.Parse(filestream.ReadLine());

                // Put the Assigned XYZ values into the MIN Vector
                Vector3 tempVecMin = new Vector3(x, y, z);

                // Assign the float values from the next 3 lines
                x = float.Parse(filestream.ReadLine());
                y = float.Parse(filestream.ReadLine());
                z = float.Parse(filestream.ReadLine());

                // Put the Assigned XYZ values into the MAX Vector
                Vector3 tempVecMax = new Vector3(x, y, z);

                // Same (min, max) order as the level boxes; the finish file has no header or
                // skipped lines, only six floats.
                LevelEndBox = new BoundingBox(tempVecMin, tempVecMax);
                levelEndBoxExists = true;
                filestream.Close();
            }
            else { LevelEndBox = new BoundingBox(); levelEndBoxExists = false; }
        }

        public static bool Update()
        {
                // Cycle through all Bounding boxes in the Boundingboxes collection
            bool isHit = false;
            for (int j = 0; j < NumBoxes; j++)
            {
                // Get the player's global boundingbox
                BoundingBox PlayerBB = Player.getGlobalBoundingBox();
                // Store the Contains() BB info into the containmentFlag array for checking
                    containmentFlag[j] = Boxes[j].Contains(PlayerBB);

                    // If the player contains/intersects with the Bounding Box, then set a translation for the player
                    if (containmentFlag[j] != ContainmentType.Disjoint)
                    {
                        // Add a translation based on the collision
                        seperatePlayer(j);
                    isHit = true;
                    }
            }
            // True if the player touched at least one box this frame; several boxes can each push
            // the player in one call.
            return isHit;
        }



        public static ContainmentType CollisionLevelEndBox(BoundingBox box)
        {
            // Returns Disjoint when no finish file was loaded only if the box passed lies away
            // from the origin.
            return LevelEndBox.Contains(box);
        }

        private static void seperatePlayer(int ArrayIndex)
        {
            /*
             * Strategy:
             * 
             * Find the distance and direction each side of the player box intersects with the boundingbox
             * 
             * Pass the Vector translation to Player so it can translate to its seperated position
             * 
            */

            BoundingBox playerBB = Player.getGlobalBoundingBox();

            // A degenerate player box with Min equal to Max gets no push.
            if (playerBB.Min != playerBB.Max)
            {
                Vector3 translation = Vector3.Zero;

                // Z push: if the player's low face is inside the box, move up to the box's high
                // face; otherwise if the high face is inside, move down to the low face.
                if (playerBB.Min.Z > Boxes[ArrayIndex].Min.Z && playerBB.Min.Z < Boxes[ArrayIndex].Max.Z)
                {
                    //player is intersecting
                    translation.Z = Boxes[ArrayIndex].Max.Z - playerBB.Min.Z;
                }
                else if (playerBB.Max.Z > Boxes[ArrayIndex].Min.Z && playerBB.Max.Z < Boxes[ArrayIndex].Max.Z)
                {
                    //player is intersecting
                    translation.Z = Boxes[ArrayIndex].Min.Z - playerBB.Max.Z;
                }

                if (playerBB.Min.X > Boxes[ArrayIndex].Min.X && playerBB.Min.X < Boxes[ArrayIndex].Max.X)
                {
                    //player is intersecting
                    translation.X = Boxes[ArrayIndex].Max.X - playerBB.Min.X;
                }
                else if (playerBB.Max.X > Boxes[ArrayIndex].Min.X && playerBB.Max.X < Boxes[ArrayIndex].Max.X)
                {
                    //player is intersecting
                    translation.X = Boxes[ArrayIndex].Min.X - playerBB.Max.X;
                }

                // Only one axis is kept, the smaller push by size; e.g. Z = 0.5, X = -2 keeps Z
                // and drops X. Y is never pushed.
                if (Math.Abs(translation.Z) > Math.Abs(translation.X))
                {
                    translation.Z = 0;
                }
                else
                {
                    translation.X = 0;
                }

                Player.SetTraslate(translation);
            }
        }

        public static void Draw(GraphicsDevice dev, Matrix view, Matrix projection)
        {
            for (int i = 0; i < NumBoxes; i++)
            {
                DrawCube(dev, view, projection, Boxes[i].GetCorners());
            }
            // The finish box is drawn after the level boxes whether or not it exists.
            DrawCube(dev, view, projection, LevelEndBox.GetCorners());
        }

        private static void DrawCube(GraphicsDevice dev, Matrix view, Matrix projection, Vector3[] corners)
        {
            // A new BasicEffect is made on every cube and disposed at its end, and each line also
            // creates and disposes its own VertexDeclaration.
            BasicEffect effect = new BasicEffect(dev, null);

            //top
            DrawLine(dev, corners[0], corners[1], Microsoft.Xna.Framework.Graphics.Color.Red, view, projection, effect);
            DrawLine(dev, corners[0], corners[3], Microsoft.Xna.Framework.Graphics.Color.Red, view, projection, effect);
            DrawLine(dev, corners[2], corners[1], Microsoft.Xna.Framework.Graphics.Color.Red, view, projection, effect);
            DrawLine(dev, corners[2], corners[3], Microsoft.Xna.Framework.Graphics.Color.Red, view, projection, effect);

            //bottom
            DrawLine(dev, corners[4], corners[5], Microsoft.Xna.Framework.Graphics.Color.Blue, view, projection, effect);
            DrawLine(dev, corners[4], corners[7], Microsoft.Xna.Framework.Graphics.Color.Blue, view, projection, effect);
            DrawLine(dev, corners[6], corners[5], Microsoft.Xna.Framework.Graphics.Color.Blue, view, projection, effect);
            DrawLine(dev, corners[6], corners[7], Microsoft.Xna.Framework.Graphics.Color.Blue, view, projection, effect);

            //side
            DrawLine(dev, corners[4], corners[0], Microsoft.Xna.Framework.Graphics.Color.Green, view, projection, effect);
            DrawLine(dev, corners[5], corners[1], Microsoft.Xna.Framework.Graphics.Color.Green, view, projection, effect);
            DrawLine(dev, corners[3], corners[7], Microsoft.Xna.Framework.Graphics.Color.Green, view, projection, effect);
            DrawLine(dev, corners[2], corners[6], Microsoft.Xna.Framework.Graphics.Color.Green, view, projection, effect);
            effect.Dispose();
        }

        private static void DrawLine(GraphicsDevice dev, Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection, BasicEffect effect)
        {
            VertexPositionColor[] vertices = new[]{
                new VertexPositionColor(point1, color),
                new VertexPositionColor(point2, color),
            };

            // the effect tells the graphics device how to render, like what shader to use
            effect.VertexColorEnabled = true;
            effect.View = view;
            effect.Projection = projection;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            dev.VertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);
            // One line primitive from the two vertices.
            dev.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 1);
            dev.VertexDeclaration.Dispose();

            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }
    }
}
