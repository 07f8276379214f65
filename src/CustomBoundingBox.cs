/*
 * Keeps one bounding box per mesh of an imported model, moves each box's eight corners by a
 * per-mesh scale and a bone transform, and grows a single axis-aligned box around every stored
 * corner. The constructor stores the untransformed corners and the scales. Each Update call
 * replaces one mesh's corners and then recomputes globalBB from all meshes, so meshes not yet
 * updated still count with their constructor corners. setScale and getScale edit or read the scale
 * that the next Update uses. draw renders either the per-mesh corners or globalBB as coloured wire
 * boxes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PhantasmLib
{
  //BoundingBox which is used on models which are imported. 
  //It uses an array of BoundingBoxes to create a global BB that encompasses every mesh.

  public class CustomBoundingBox
  {
    /// <summary>
    /// Rebuilt on each Update from the corners of every mesh; until the first Update it keeps its
    /// default value.
    /// </summary>
    public BoundingBox globalBB;

    /// <summary>
    /// The source boxes, held by reference; Update always starts from these untransformed corners,
    /// so transforms never build up across calls.
    /// </summary>
    BoundingBox[] boundBox;

    //a value is needed to determine how much we need to scale this bounding box to meet the needs of the global bounding box
    Vector3[] scaleFactor;

    //to alow for incredibly flexiable bounding boxes
    Vector3[][] transformedMeshCorners;

    //debuging mesh
    private static BasicEffect effect;

    public CustomBoundingBox() { }
    /// <summary>
    /// scales must have at least as many entries as meshBoxes, or the loop throws when it indexes
    /// scales.
    /// </summary>
    public CustomBoundingBox(GraphicsDevice dev, BoundingBox[] meshBoxes, Vector3[] scales)
    {

      boundBox = meshBoxes;
      transformedMeshCorners = new Vector3[boundBox.Length][];
      scaleFactor = new Vector3[boundBox.Length];

      for (int i = 0; i < boundBox.Length; i++)
      {
        transformedMeshCorners[i] = boundBox[i].GetCorners();
        scaleFactor[i] = scales[i];

      }
      // The effect is static and shared by all instances; the first instance makes it.
      if (effect == null)
        effect = new BasicEffect(dev, null);
    }

    /// <summary>
    /// Only mesh BoxNumber is re-transformed, but the min/max pass below reads the stored corners
    /// of all meshes.
    /// </summary>
    public void Update(int BoxNumber, Matrix absoluteBoneTransforms)
    {
      transformedMeshCorners[BoxNumber] = boundBox[BoxNumber].GetCorners();

      Vector3[] corner = boundBox[BoxNumber].GetCorners();
      // The scale is applied before the bone transform, because XNA multiplies row vectors from
      // left to right: a corner at (1,1,1) with scale (2,1,1) and a bone translation of (0,5,0)
      // lands at (2,6,1).
      Matrix transform = (Matrix.CreateScale(scaleFactor[BoxNumber]) * absoluteBoneTransforms);

      for (int i = 0; i < transformedMeshCorners[BoxNumber].Length; i++)
      {
        transformedMeshCorners[BoxNumber][i] = Vector3.Transform(corner[i], transform);
      }


      // The extremes start at the opposite limits so that the first corner seen sets each one.
      float maxx = float.MinValue;
      float maxy = float.MinValue;
      float maxz = float.MinValue;

      float minx = float.MaxValue;
      float miny = float.MaxValue;
      float minz = float.MaxValue;



      for (int i = 0; i < boundBox.Length; i++)
      {
        for (int j = 0; j < transformedMeshCorners[i].Length; j++)
        {
          if (minx > transformedMeshCorners[i][j].X)
          {
            minx = transformedMeshCorners[i][j].X;
          }
          if (miny > transformedMeshCorners[i][j].Y)
          {
            miny = transformedMeshCorners[i][j].Y;
          }
          if (minz > transformedMeshCorners[i][j].Z)
          {
            minz = transformedMeshCorners[i][j].Z;
          }
          if (maxx < transformedMeshCorners[i][j].X)
          {
            maxx = transformedMeshCorners[i][j].X;
          }
          if (maxy < transformedMeshCorners[i][j].Y)
          {
            maxy = transformedMeshCorners[i][j].Y;
          }
          if (maxz < transformedMeshCorners[i][j].Z)
          {
            maxz = transformedMeshCorners[i][j].Z;
          }
        }
      }

      Vector3 max = new Vector3(maxx, maxy, maxz);
      Vector3 min = new Vector3(minx, miny, minz);
      globalBB = new BoundingBox(min, max);

    }
    /// <summary>
    /// The arrays are copied by reference, so both instances then share boxes, scales and corners,
    /// and a later Update or setScale on either one changes both. globalBB is a struct and is
    /// copied by value.
    /// </summary>
    public void copybject(CustomBoundingBox toCopy)
    {
      this.globalBB = toCopy.globalBB;
      this.boundBox = toCopy.boundBox;
      this.scaleFactor = toCopy.scaleFactor;
      this.transformedMeshCorners = toCopy.transformedMeshCorners;
    }
    public Vector3 getScale(int boxNumber)
    {
      return scaleFactor[boxNumber];

    }
    /// <summary>
    /// flag picks the axis as in the notes below, and any other value leaves the scale unchanged.
    /// The new scale takes effect on the next Update for that box.
    /// </summary>
    public void setScale(int BoxNumber, float ScaleFactor, int flag)
    {
      //2 x
      //3 y
      //4 z
      if (flag == 2)
      {
        this.scaleFactor[BoxNumber].X = ScaleFactor;
      }
      if (flag == 3)
      {
        this.scaleFactor[BoxNumber].Y = ScaleFactor;
      }
      if (flag == 4)
      {
        this.scaleFactor[BoxNumber].Z = ScaleFactor;
      }
    }

    /// <summary>
    /// true draws each mesh's transformed corners, false draws the eight corners of globalBB.
    /// </summary>
    public void draw(GraphicsDevice dev, Matrix view, Matrix projection, bool flag)
    {

      if (flag)
      {
        for (int i = 0; i < boundBox.Length; i++)
        {
          DrawCube(dev, view, projection, transformedMeshCorners[i]);
        }
      }
      else
      {
        DrawCube(dev, view, projection, globalBB.GetCorners());
      }
    }

    /// <summary>
    /// corners must hold at least eight points in GetCorners order; each green line joins corner i
    /// of one face to corner i+4 of the other.
    /// </summary>
    void DrawCube(GraphicsDevice dev, Matrix view, Matrix projection, Vector3[] corners)
    {

      //front
      DrawLine(dev, corners[0], corners[1], Color.Red, view, projection);
      DrawLine(dev, corners[0], corners[3], Color.Red, view, projection);
      DrawLine(dev, corners[2], corners[1], Color.Red, view, projection);
      DrawLine(dev, corners[2], corners[3], Color.Red, view, projection);
      //back
      DrawLine(dev, corners[4], corners[5], Color.Blue, view, projection);
      DrawLine(dev, corners[4], corners[7], Color.Blue, view, projection);
      DrawLine(dev, corners[6], corners[5], Color.Blue, view, projection);
      DrawLine(dev, corners[6], corners[7], Color.Blue, view, projection);
      //sides
      DrawLine(dev, corners[4], corners[0], Color.Green, view, projection);
      DrawLine(dev, corners[5], corners[1], Color.Green, view, projection);
      DrawLine(dev, corners[3], corners[7], Color.Green, view, projection);
      DrawLine(dev, corners[2], corners[6], Color.Green, view, projection);
    }

    /// <summary>
    /// Uses the static effect, so some instance must first have been built with the device
    /// constructor. Each call draws one two-vertex LineList primitive inside its own effect and
    /// pass Begin/End.
    /// </summary>
    void DrawLine(GraphicsDevice dev, Vector3 point1, Vector3 point2, Color color, Matrix view, Matrix projection)
    {

      VertexPositionColor[] l = new VertexPositionColor[]{
        new VertexPositionColor(point1, color),
        new VertexPositionColor(point2, color)
      };

      effect.VertexColorEnabled = true;

      effect.View = view;
      effect.Projection = projection;
      effect.Begin();
      effect.CurrentTechnique.Passes[0].Begin();

      // A new vertex declaration is created for every line and disposed once the line is drawn.
      dev.VertexDeclaration = new VertexDeclaration(dev, VertexPositionColor.VertexElements);
      dev.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, l, 0, 1);
      dev.VertexDeclaration.Dispose();

      effect.CurrentTechnique.Passes[0].End();
      effect.End();
    }
  }
}
