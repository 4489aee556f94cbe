/*
 * A scene-wide audio component found through a tag. On Awake it loads .ogg and .wav files from the
 * Sounds and Ambient folders under persistentDataPath, each file in its own coroutine. A sound
 * file replaces the built-in clip of any AudioElement whose clip name equals the file name without
 * extension. Once as many sound files have finished as were found, every CallerSetter in
 * audioCallers is told to set itself. getClip then serves the file clip if there is one, and the
 * built-in clip otherwise. Ambient files are played on the ambient source.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
namespace mivoza
{
    public class AudioController : MonoBehaviour
    {
        public List<AudioClip> loadedClips = new List<AudioClip>();
        private static AudioController instance;
        public AudioSource ambient;
        public AudioSource specialAmbient;
        public List<AudioElement> audioElements;
        public List<CallerSetter> audioCallers;
        private List<string> validExtensions = new List<string>
            (new string[] { ".ogg", ".wav" });
        private FileInfo[] soundFiles;
        private FileInfo[] soundFilesAmbient;
        private int loadedCount;
        private AudioListener listener;

        public static AudioController Instance
        {
            get
            {
                // The first access looks the component up on the object tagged "AudioController"
                // and caches it. Later calls return the cached reference.
                if (instance == null)
                {
                    instance = GameObject.FindGameObjectWithTag
                        ("AudioController").GetComponent<AudioController>();

                    if (instance == null)
                    {
                        instance = null;
                    }
                }
                return instance;
            }
        }

        private bool IsValidFileType(string fileName)
        {
            // GetExtension keeps the dot and List.Contains compares case by case, so "hit.ogg" is
            // accepted and "hit.OGG" is not.
            return validExtensions.Contains(Path.GetExtension(fileName));
        }

        private void Awake()
        {
            // The ambient source then ignores AudioListener.volume, so global volume changes don't
            // affect it.
            ambient.ignoreListenerVolume = true;
            init();
        }

        public void setAmbientPlay(bool play_)
        {
            if (play_)
            {
                ambient.UnPause();
            }
            else
            {
                ambient.Pause();
            }
        }

        public void setSoundsPlay(bool play_)
        {
            if (play_)
            {
                AudioListener.pause = true;
            }
            else
            {
                AudioListener.pause = false;
            }
        }

        private void init()
        {
            soundFiles = getValidFiles("Sounds");
            soundFilesAmbient = getValidFiles("Ambient");
            // All loads start at once, and the order they finish in is not fixed. LoadFile counts
            // finishes in loadedCount.
            foreach (FileInfo file in soundFiles)
                StartCoroutine(LoadFile(file.FullName, file.Name));
            foreach (FileInfo file in soundFilesAmbient)
                StartCoroutine(LoadAmbient(file.FullName));
        }

        /// <summary>
        /// The sound files of a folder under persistentDataPath; a missing folder has none.
        /// </summary>
        private FileInfo[] getValidFiles(string folder)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Application.persistentDataPath, folder));
            if (!dir.Exists)
            {
                return new FileInfo[0];
            }
            return Array.FindAll(dir.GetFiles(), file => IsValidFileType(file.Name));
        }

        private IEnumerator LoadAmbient(string path)
        {
            WWW www = new WWW("file://" + path);
            print("loading " + path);
            AudioClip clip = www.GetAudioClip(false);
            // Each ambient file sets and plays the same source, so with several files the one that
            // finishes last is the one heard.
            while (clip.loadState != AudioDataLoadState.Loaded)
                yield return www;
            ambient.clip = clip;
            ambient.Play();
        }

        private IEnumerator LoadFile(string path, string name)
        {
            WWW www = new WWW("file://" + path);
            print("loading " + path);
            AudioClip clip = www.GetAudioClip(false);
            // A file that fails to load still counts, so the callers are called; its clip is kept
            // nowhere.
            while (clip.loadState != AudioDataLoadState.Loaded && clip.loadState != AudioDataLoadState.Failed)
                yield return www;
            print("done loading: " + path);

            bool loaded = clip.loadState == AudioDataLoadState.Loaded;
            if (loaded)
                loadedClips.Add(clip);

            // Files only pass the extension filter if their name has a dot, so index is never -1.
            // For example, "jump.ogg" becomes "jump".
            int index = name.LastIndexOf('.');
            string normalName = name.Substring(0, index);
            clip.name = normalName;

            foreach (AudioElement a in audioElements)
            {
                // Matching is by name only, so an element's built-in clip must be named exactly
                // like the file without extension.
                if (a.clip.name == clip.name && loaded)
                {
                    Console.Log("Clip set to a new type: " + clip.name + " elem name: " + a.clip.name);
                    a.clipFromFile = clip;
                    a.clipLoaded = true;
                }
            }

            ++loadedCount;
            // soundFiles is read at finish time and stays as init set it. With an empty Sounds
            // folder no LoadFile runs, so the callers are not invoked from here.
            if (loadedCount >= soundFiles.Length) // All files loaded
            {
                Debug.Log(audioCallers.Count + " elements to call.");
                foreach (CallerSetter o in audioCallers)
                {
                    o.set();
                }
                Console.Log("All files loaded!");
            }
        }

        public AudioClip getClip(string name, AudioSource source)
        {
            foreach (AudioElement a in audioElements)
            {
                if (a.clip.name == name)
                {

                }

                // An element counts only after its file has loaded. Before that, and for unknown
                // names, the method returns null rather than the built-in clip.
                if (a.clip.name == name && a.clipLoaded)
                {
                    if (a.clipFromFile != null)
                        return a.clipFromFile;
                    else
                        return a.clip;
                }
            }
            return null;
        }

        public void setAudioNames()
        {
        }

        /// <summary>
        /// Both ambient sources start and stop together.
        /// </summary>
        public void playAmbient()
        {
            ambient.Play();
            specialAmbient.Play();
        }

        public void stopAmbient()
        {
            ambient.Stop();
            specialAmbient.Stop();
        }
    }
}
