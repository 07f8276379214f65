/*
 * Plays a skinned model's animation clips in sequence and exposes two of its bones as a camera
 * position and a look-at target. All state is static. LoadCameras loads the first XNB in a folder,
 * lists its clip names, starts clip 0 and loads an optional texture for each clip. Update is
 * called every frame to advance time, move to the next clip when the current one runs out, and
 * copy the world transforms of bones 1 and 2 into CameraPositionRef and TargetPositionRef.
 * resetCam, draw, setCurrentAnimation and getCurrentTexture expect a load that found a model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using PhantasmLib;
using SkinnedModel;

namespace PhantasmLib
{
  public class Imported_Camera
  {
    private static Model Model;
    private static SkinningData skinningData;
    private static AnimationPlayer AnimPlayer;
    private static int NumAnimations;
    private static string[] AnimationName;
    private static string ModelName;
    private static Texture2D[] UITextures;
    private static TimeSpan currentTime = TimeSpan.Zero;
    private static int currentAnimation;
    public static Matrix CameraPositionRef = new Matrix();
    public static Matrix TargetPositionRef = new Matrix();

    public static void LoadCameras(GraphicsDevice device, ContentManager Content, Matrix View, Matrix projection, string rootFolder)
    {
      string folder = rootFolder;

      string[] tempCameraName = Directory.GetFiles(folder, "*.XNB");
      if (tempCameraName.Length > 0)
      {
        // The path loses its last four characters, then eight characters starting at index 1, and
        // the result is passed to Content.Load as the asset name.
        string assetName = tempCameraName[0];
        assetName = assetName.Remove(assetName.Length - 4, 4);
        assetName = assetName.Remove(1, 8);

        Model = Content.Load<Model>(assetName);
        skinningData = Model.Tag as SkinningData;
        AnimPlayer = new AnimationPlayer(skinningData);
        ModelName = tempCameraName[0];

        NumAnimations = skinningData.AnimationClips.Count;
        AnimationName = new string[NumAnimations];
        int counter = 0;
        // Names are kept in the dictionary's enumeration order, which sets the order in which
        // Update plays the clips.
        foreach (KeyValuePair<string, AnimationClip> animationClip in skinningData.AnimationClips)
        {
          AnimationName[counter] = animationClip.Key;
          counter++;
        }
        currentTime = TimeSpan.Zero;
        currentAnimation = 0;

        string CurrentAnimation = AnimationName[currentAnimation];
        AnimationClip clip = skinningData.AnimationClips[CurrentAnimation];

        AnimPlayer.StartClip(clip);

        UITextures = new Texture2D[NumAnimations];


        // Texture i belongs to clip i; a missing file leaves a null slot, so getCurrentTexture can
        // return null.
        folder = folder + "\\tutorials\\";
        for (int i = 0; i < NumAnimations; i++)
        {
          string texturePath = folder + i.ToString() + ".xnb";

          if (File.Exists(texturePath))
          {
            UITextures[i] = Asset_Handler.getTextureFromFilePath(texturePath);
          }
          else
          {
            UITextures[i] = null;
          }
        }
      }
      else
      {
        // With no model, Update returns true at once, while ModelName and the two position
        // matrices keep their earlier values.
        Model = null;
        skinningData = null;
        AnimPlayer = null;
        NumAnimations = 0;
        AnimationName = null;
        UITextures = null;
      }

    }

    public static void resetCam()
    {
      currentAnimation = 0;
      currentTime = TimeSpan.Zero;
      string CurrentAnimation = AnimationName[currentAnimation];
      AnimationClip clip = skinningData.AnimationClips[CurrentAnimation];

      AnimPlayer.StartClip(clip);
    }

    public static bool Update(GameTime gameTime)
    {
 
      if (AnimPlayer == null)
      {
        return true;
      }
      bool doneFlag = false;

      currentTime += gameTime.ElapsedGameTime;

      // currentTime tracks the current clip apart from the player. Once it passes the clip's
      // duration, the next clip starts; after the last clip, the player stops advancing and holds
      // its final pose.
      if (currentTime > AnimPlayer.CurrentClip.Duration)
      {
        if (currentAnimation < NumAnimations - 1)
        {
          currentAnimation++;
          // Set to this frame's elapsed time rather than zero, because the AnimPlayer.Update call
          // below advances the new clip by that same amount.
          currentTime = gameTime.ElapsedGameTime;

          string CurrentAnimation = AnimationName[currentAnimation];
          AnimationClip clip = skinningData.AnimationClips[CurrentAnimation];

          AnimPlayer.StartClip(clip);
        }
        else
        {
          doneFlag = true;
        }

      }

      if (!doneFlag)
        AnimPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
      // World transforms are read even when done, so the camera and target stay at the last pose;
      // the model must have at least three bones.
      Matrix[] allTransforms = AnimPlayer.GetWorldTransforms();

      CameraPositionRef = allTransforms[1];
      TargetPositionRef = allTransforms[2];


      // Stays true every frame after the last clip ends, until resetCam or setCurrentAnimation
      // starts a clip again.
      return doneFlag;
    }

    public static void draw(GraphicsDevice dev, Matrix ProjectionMatrix, Matrix view, String TechName)
    {
      Matrix[] CameraAnimationTransforms = AnimPlayer.GetSkinTransforms();
      Matrix[] allTransforms = AnimPlayer.GetWorldTransforms();

      foreach (ModelMesh mesh in Model.Meshes)
      {
        foreach (Effect effect in mesh.Effects)
        {
          // Each mesh effect must define the named technique and the Bones, View, Projection,
          // lightDir1 and lightColor1 parameters.
          effect.CurrentTechnique = effect.Techniques[TechName];
          effect.Parameters["Bones"].SetValue(CameraAnimationTransforms);
          effect.Parameters["View"].SetValue(view);
          effect.Parameters["Projection"].SetValue(ProjectionMatrix);
          Vector3 lightDirection1 = new Vector3(-1f, -1f, -1f);
          lightDirection1.Normalize();
          effect.Parameters["lightDir1"].SetValue(lightDirection1);
          Vector4 lightColor1 = new Vector4(255.0f, 255.0f, 255.0f, 255.0f);
          effect.Parameters["lightColor1"].SetValue(lightColor1);
        }
        mesh.Draw();
      }
      
    }

    public static void setCurrentAnimation()
    {

      // Unlike Update, this wraps from the last clip back to the first; like it, the new clip's
      // time starts again.
      if (currentAnimation < NumAnimations - 1)
      {
        currentAnimation++;
      }
      else
      {
        currentAnimation = 0;
      }
      currentTime = TimeSpan.Zero;


      string CurrentAnimation = AnimationName[currentAnimation];
      AnimationClip clip = skinningData.AnimationClips[CurrentAnimation];

      AnimPlayer.StartClip(clip);
    }

    public static string getModelName()
    {

      return ModelName;
    }

    public static string getAnimationName()
    {
      return "";
    }

    public static Texture2D getCurrentTexture()
    {
      return UITextures[currentAnimation];
    }

  }
}
