/*
 * Keeps ad providers by ID and calls each provider's Update when its own Update runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Keeps one provider an id and updates them once a frame.
    /// </summary>
    public class ADSManager
    {
        private Dictionary<int, ADS> _adsList = new Dictionary<int, ADS>();

        public void RegisterADS(ADS ads)
        {
            // A second provider with an ID already taken is ignored: it is neither stored nor
            // given OnRegister.
            if (_adsList.ContainsKey(ads.ID)) return;
            _adsList[ads.ID] = ads;
            ads.OnRegister(this);
            Debug.Log("[ADSManager] registered " + ads.GetType().Name + " (" + ads.ID + ")");
        }

        public ADS GetADS(int id)
        {
            ADS ads;
            _adsList.TryGetValue(id, out ads);
            return ads;
        }

        public void Update()
        {
            foreach (ADS ads in _adsList.Values)
            {
                ads.Update();
            }
        }
    }
}
