using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Loads assets from Resources. There are no asset bundles, so a bundle load reads the same
    /// assets. A High load finishes on the next Update, a Normal one over FramesNormal updates.
    /// </summary>
    public class AssetManager
    {
        public static int FramesNormal = 4;

        private class Load
        {
            public string Path;
            public int Frames;
            public int Elapsed;
            public AsyncRequest Request;
            public Action<UnityEngine.Object> OnLoaded;
        }

        private List<Load> _loads = new List<Load>();

        public AsyncRequest LoadResourcesAsync(AssetPriorityLevel level, string path, Action<LoadObjectResult> onCompleted, object state)
        {
            return Enqueue(level, path, (obj) =>
            {
                if (obj == null) Debug.LogError("[AssetManager] Can't load " + path);
                if (onCompleted != null) onCompleted(new LoadObjectResult() { Obj = obj, AsyncState = state, ResponseCode = obj != null ? 0 : 1 });
            });
        }

        public AsyncRequest LoadBundleAsync(AssetPriorityLevel level, string path, Action<LoadObjectResult> onCompleted, object state)
        {
            return LoadResourcesAsync(level, path, onCompleted, state);
        }

        /// <summary>
        /// Instantiates the scene's root prefab, named after the path's last segment, and calls back
        /// with that name.
        /// </summary>
        public AsyncRequest LoadSceneAsync(string path, bool additive, Action<string> onCompleted, object state)
        {
            return Enqueue(AssetPriorityLevel.Normal, path, (obj) =>
            {
                string sceneName = path.Substring(path.LastIndexOf('/') + 1);
                GameObject scene = (GameObject)UnityEngine.Object.Instantiate(obj);
                scene.name = sceneName;
                if (onCompleted != null) onCompleted(sceneName);
            });
        }

        private AsyncRequest Enqueue(AssetPriorityLevel level, string path, Action<UnityEngine.Object> onLoaded)
        {
            Load load = new Load() { Path = path, Request = new AsyncRequest(), OnLoaded = onLoaded };
            load.Frames = level == AssetPriorityLevel.Normal ? FramesNormal : 1;
            if (level == AssetPriorityLevel.Instant)
            {
                Finish(load);
            }
            else
            {
                _loads.Add(load);
            }
            return load.Request;
        }

        private void Finish(Load load)
        {
            load.Request.Progress = 1f;
            load.Request.IsDone = true;
            load.OnLoaded(Resources.Load(load.Path));
        }

        public void Update()
        {
            // Loads queued by a callback wait for the next update.
            List<Load> loads = new List<Load>(_loads);
            for (int i = 0; i < loads.Count; i++)
            {
                Load load = loads[i];
                load.Elapsed++;
                if (load.Elapsed >= load.Frames)
                {
                    _loads.Remove(load);
                    Finish(load);
                }
                else
                {
                    load.Request.Progress = (float)load.Elapsed / load.Frames;
                }
            }
        }
    }
}
