/*
 * Base for ad providers. By default no ad is ever ready and playing does nothing. Registration
 * stores the manager, unregistering clears it, and PlayRewardedVideoAd only stores the callback
 * for a subclass to call.
 */
using System;

namespace Base
{
    /// <summary>
    /// An ad provider, registered with the ADSManager under its ID.
    /// </summary>
    public class ADS
    {
        public int ID { get; private set; }

        protected ADSManager _adsMgr;
        /// <summary>
        /// Set by each PlayRewardedVideoAd call, replacing any earlier callback.
        /// </summary>
        protected Action<int> _rewardedVideoAdPlayCallback;

        public ADS(int id)
        {
            ID = id;
        }

        public virtual void OnRegister(ADSManager adsMgr)
        {
            _adsMgr = adsMgr;
        }

        public virtual void OnUnregister()
        {
            _adsMgr = null;
        }

        public virtual bool IsVideoAdReady { get { return false; } }

        public virtual void PlayVideoAd() { }

        public virtual bool IsRewardedVideoAdReady { get { return false; } }

        public virtual void PlayRewardedVideoAd(Action<int> callback)
        {
            _rewardedVideoAdPlayCallback = callback;
        }

        public virtual void Update() { }
    }
}
