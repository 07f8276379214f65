/*
 * Plays XACT cues and keeps a list of the cues it started, each tagged with what emits it.
 * Initialize must run before anything else, because it builds the engine, the banks and the list.
 * Play adds cues, and update, called every frame, drops finished cues and repositions the rest in
 * 3D from the player or an enemy through one shared emitter and listener, then updates the engine.
 * The pause, stop and volume methods act on that list or on engine categories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;

namespace PhantasmLib
{
    public static class Sound_Handler
    {
        /// <summary>
        /// One tracked cue: its name for lookups, the cue itself, and which object and index supply
        /// its 3D position.
        /// </summary>
        private struct CueInfo
        {
            public string CueName;
            public Cue cue;

            public SoundEmitterType emitterType;
            public int emitterIndex;    // character index 
        }


        static AudioEngine engine;
        static WaveBank waveBank;
        static SoundBank soundBank;

        /// <summary>
        /// One emitter and one listener are reused for every cue; Apply3D reads their values at the
        /// moment of each call, so they are reset before each use.
        /// </summary>
        static AudioEmitter emitter;
        static AudioListener listener;

        static IList<CueInfo> cueinfo;     //reference: http://creators.xna.com/en-US/sample/soundemitter

        static float BGvolume = 0.5f;
        static float FXvolume = 0.5f;

        /// <summary>
        /// Created once here; Initialize does not replace them.
        /// </summary>
        static Sound_Handler()
        {
            emitter = new AudioEmitter();
            listener = new AudioListener();
        }
        /// <summary>
        /// Uses the first .xgs settings file found in Content\Sounds, with wave and sound banks of
        /// fixed names beside it. Without an .xgs file, fileName stays null and the Replace call
        /// throws.
        /// </summary>
        public static void Initialize()
        {
            string[] soundFiles = Directory.GetFiles(@".\Content\Sounds");
            string fileName = null;

            for (int i = 0; i < soundFiles.Length; i++)
            {
                if (Path.GetExtension(soundFiles[i]) == ".xgs")
                {
                    // Separators are turned into backslashes so the folder prefix removed below
                    // matches; the prefix is put back when the files are opened.
                    fileName = soundFiles[i].Replace("/", "\\");
                    break;
                }
            }

            fileName = fileName.Replace(@".\Content\Sounds\", "");
            string filep = @".\Content\Sounds\";
            engine = new AudioEngine(filep + fileName);
            waveBank = new WaveBank(engine, filep + "Wave Bank.xwb");
            soundBank = new SoundBank(engine, filep + "Sound Bank.xsb");


            cueinfo = new List<CueInfo>();
            StopAll();
        }

        public static void update()
        {
            listener.Position = Player.translate;

            // Finished cues are disposed and dropped first so the 3D pass below only touches live
            // cues; the index steps back after RemoveAt so the item shifted into slot i is not skipped.
            for (int i = 0; i < cueinfo.Count; i++)
            {
                if (!cueinfo[i].cue.IsPlaying)
                {
                    cueinfo[i].cue.Dispose();
                    cueinfo.RemoveAt(i);
                    i--;
                }
            }

            // Background cues get no 3D positioning and keep their authored output.
            for (int i = 0; i < cueinfo.Count; i++)
            {
                if (cueinfo[i].emitterType != SoundEmitterType.BackGround)
                {
                    listener.Position = Player.translate;
                    listener.Velocity = Player.getVelocity();

                    switch (cueinfo[i].emitterType)
                    {
                        case SoundEmitterType.Player:
                            emitter.Position = Player.translate;
                            emitter.Velocity = Player.getVelocity();
                            break;
                        case SoundEmitterType.Character:
                            emitter.Position = EnemyManager.getPosition(EnemyType.CHARACTER, cueinfo[i].emitterIndex);
                            emitter.Velocity = EnemyManager.getVelocity(EnemyType.CHARACTER, cueinfo[i].emitterIndex);
                            break;
                        case SoundEmitterType.Robot:
                            emitter.Position = EnemyManager.getPosition(EnemyType.ROBOT, cueinfo[i].emitterIndex);
                            emitter.Velocity = EnemyManager.getVelocity(EnemyType.ROBOT, cueinfo[i].emitterIndex);
                            break;
                    }



                    cueinfo[i].cue.Apply3D(listener, emitter);
                }
            }

            // AudioEngine.Update runs once per frame, after all cue changes.
            engine.Update();

        }
        /// <summary>
        /// Unknown names are reported on the console and ignored. The cue is added to the list
        /// before it plays, so a cue that fails to start is still tracked until update finds it not
        /// playing and disposes it.
        /// </summary>
        public static void Play(string cueName, SoundEmitterType emitType, int emitIndex)
        {
            try
            {
                // This cue is only a probe for a missing name and is never played, so it is disposed
                // at once; a second cue is fetched below for actual use.
                var currCue = soundBank.GetCue(cueName);
                currCue.Dispose();
            }
            catch
            {
                Console.WriteLine("Cue not Found!!!");
                return;
            }

            CueInfo cInfo = new CueInfo();
            cInfo.cue = soundBank.GetCue(cueName);
            cInfo.CueName = cueName;
            cInfo.emitterIndex = emitIndex;
            cInfo.emitterType = emitType;

            cueinfo.Add(cInfo);

            try
            {
                if (cInfo.emitterType != SoundEmitterType.BackGround)
                {
                    listener.Position = Player.translate;
                    listener.Velocity = Player.getVelocity();

                    switch (cInfo.emitterType)
                    {
                        case SoundEmitterType.Player:
                            emitter.Position = Player.translate;
                            emitter.Velocity = Player.getVelocity();
                            // The Doppler scale stays on the shared emitter, so it also applies in
                            // later update calls for every cue.
                            emitter.DopplerScale = 50;
                            break;

                        case SoundEmitterType.Character:
                            emitter.Position = EnemyManager.getPosition(EnemyType.CHARACTER, cInfo.emitterIndex);
                            emitter.Velocity = EnemyManager.getVelocity(EnemyType.CHARACTER, cInfo.emitterIndex);
                            emitter.DopplerScale = 50;
                            break;
                        case SoundEmitterType.Robot:
                            emitter.Position = EnemyManager.getPosition(EnemyType.ROBOT, cInfo.emitterIndex);
                            emitter.Velocity = EnemyManager.getVelocity(EnemyType.ROBOT, cInfo.emitterIndex);
                            emitter.DopplerScale = 50;
                            break;

                    }


                    cInfo.cue.Apply3D(listener, emitter);
                }
                cInfo.cue.Play();
            }
            catch (InstancePlayLimitException)
            {
                if (cInfo.cue.IsPlaying)
                    cInfo.cue.Stop(AudioStopOptions.AsAuthored);
            }



        }

        /// <summary>
        /// "Music" here and "Default" in setFXVolume must be category names in the XACT project;
        /// the value is stored so the getters report the last setting.
        /// </summary>
        public static void setBackgroundVolume(float Volume)
        {
            var cat = engine.GetCategory("Music");
            
            BGvolume = Volume;
            cat.SetVolume(BGvolume);
        }

        public static float getBGVolume()
        {
            return BGvolume;
        }

        public static void setFXVolume(float Volume)
        {
            var cat = engine.GetCategory("Default");
           
            FXvolume = Volume;
            cat.SetVolume(FXvolume);
        }

        public static float getFXVolume()
        {
            return FXvolume;
        }

        /// <summary>
        /// Only the first list entry with this name is checked, even if several cues share it.
        /// </summary>
        public static bool IsPlaying(string CueName)
        {
            for (int i = 0; i < cueinfo.Count; i++)
            {
                if (cueinfo[i].CueName == CueName)
                    return cueinfo[i].cue.IsPlaying;
            }
            return false;
        }

        /// <summary>
        /// Stops background cues immediately but leaves them in the list; update disposes and
        /// removes them once they report not playing.
        /// </summary>
        public static void stopALLBackgroundSounds()
        {
            IList<int> removeList = new List<int>();
            foreach (CueInfo cinfo in cueinfo)
            {
                if (cinfo.emitterType == SoundEmitterType.BackGround)
                {
                    cinfo.cue.Stop(AudioStopOptions.Immediate);
                    continue;
                }
            }
            removeList.Clear();
        }

        /// <summary>
        /// Only playing cues are paused, while UnPauseALL calls Resume on every tracked cue.
        /// </summary>
        public static void PauseALL()
        {
            for (int i = 0; i < cueinfo.Count; i++)
            {
                if (cueinfo[i].cue.IsPlaying)
                    cueinfo[i].cue.Pause();
            }
        }

        public static void UnPauseALL()
        {

            for (int i = 0; i < cueinfo.Count; i++)
            {
                cueinfo[i].cue.Resume();
            }
        }

        public static void StopAll()
        {
            for (int i = 0; i < cueinfo.Count; i++)
            {
                cueinfo[i].cue.Stop(AudioStopOptions.Immediate);
                cueinfo[i].cue.Dispose();
            }
            // Clearing right after an immediate stop and dispose drops all tracking at once instead
            // of waiting for update().
            cueinfo.Clear();

        }

        /// <summary>
        /// Stops every entry that matches name, emitter type and index, so the same cue on other
        /// emitters keeps playing; update removes the stopped entries later.
        /// </summary>
        public static void Stop(string cueName, AudioStopOptions stopOptions, int emitterIndex, SoundEmitterType emitterType)
        {
            for (int i = 0; i < cueinfo.Count; i++)
            {
                if (cueinfo[i].emitterType == emitterType && cueinfo[i].emitterIndex == emitterIndex && cueinfo[i].CueName == cueName)
                {
                    cueinfo[i].cue.Stop(stopOptions);
                }
            }
        }
    }
}
