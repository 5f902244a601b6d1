/*
 * Static helpers for saving strings in PlayerPrefs, converting objects to and from UTF-8 JSON with
 * LitJson, creating GameObjects under a parent, setting a layer across a hierarchy, and running
 * callbacks after a number of frames. WaitForFrames only queues a Wait in the shared static list.
 * Only UpdateWaits counts the queued waits down and fires them, so it has to be called once per
 * frame for any wait to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Base
{
    public static class Utility
    {
        /// <summary>
        /// Each Wait is itself the IAsyncResult handed to its callback, so the callback reads its
        /// state back from AsyncState. ResponseCode is never set here and stays 0.
        /// </summary>
        private class Wait : IAsyncResult
        {
            public int ResponseCode { get; set; }
            public object AsyncState { get; set; }
            public int Frames;
            public Action<IAsyncResult> Callback;
        }

        private static List<Wait> _waits = new List<Wait>();

        /// <summary>
        /// The StreamingAssets folder, ending in a separator.
        /// </summary>
        public static string AppDataScriptUrl
        {
            get { return Application.streamingAssetsPath + Path.DirectorySeparatorChar; }
        }

        public static string LoadDataString(string key)
        {
            return PlayerPrefs.GetString(key, string.Empty);
        }

        public static void SaveDataString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            // Saving at once means the value is not lost if the app quits before Unity would save
            // on its own.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// UTF-8 JSON text, so App.SaveArchive can keep the bytes as a string.
        /// </summary>
        public static byte[] Serialize<T>(T instance)
        {
            return Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(instance));
        }

        public static T UnSerialize<T>(byte[] bytes)
        {
            return LitJson.JsonMapper.ToObject<T>(Encoding.UTF8.GetString(bytes));
        }

        public static GameObject CreateGameObject(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps the new object's local position, rotation and scale relative
                // to the parent, instead of its world pose.
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>
        /// Puts the object and its whole hierarchy on the layer.
        /// </summary>
        public static void SetLayer(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                SetLayer(gameObject.transform.GetChild(i).gameObject, layer);
            }
        }

        /// <summary>
        /// Calls back with the state after that many Core.Update calls.
        /// </summary>
        public static void WaitForFrames(int frames, Action<IAsyncResult> callback, object state)
        {
            _waits.Add(new Wait() { Frames = frames, Callback = callback, AsyncState = state });
        }

        public static void UpdateWaits()
        {
            // The loop runs over a snapshot, so removing entries, or a callback queuing a new
            // wait, does not disturb it. A wait added during a callback first counts down on the
            // next call.
            List<Wait> waits = new List<Wait>(_waits);
            for (int i = 0; i < waits.Count; i++)
            {
                // The count drops before the test. Frames 3 fires on the third call, and 1, 0 or a
                // negative value fires on the first.
                if (--waits[i].Frames <= 0)
                {
                    _waits.Remove(waits[i]);
                    if (waits[i].Callback != null) waits[i].Callback(waits[i]);
                }
            }
        }
    }
}
