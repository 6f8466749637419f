/*
 * Wraps Unity Ads rewarded video through a singleton found in the scene. On Start it initializes
 * the ad service once, if the platform supports it. It then reports whether the "rewardedVideo"
 * placement is ready and shows it, calling the caller's callback with the item only when the video
 * finishes. While ads are disabled, readiness reads as true and the callback fires at once, so
 * callers grant the reward without an ad.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

namespace Dordevel.Advertisement
{
    public class UnityAdvertisments : MonoBehaviour
    {
        private bool isInited;

        private string item;

        private Action<string> callback;

        private static UnityAdvertisments m_Instance;

        /// <summary>
        /// Lazily finds the first instance in the scene; while none exists it stays null and the
        /// search repeats on every access.
        /// </summary>
        public static UnityAdvertisments instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<UnityAdvertisments>();
                }
                return m_Instance;
            }
        }

        public bool testMode = false;

        public bool isEnabled = true;

        void Start()
        {
            SetEnabledAd(true);
        }

        public void SetEnabledAd(bool enabled)
        {
            isEnabled = enabled;

            // isInited latches, so only the first enable calls reInit; disabling and re-enabling
            // later does not initialize again.
            if (isInited == false && enabled)
            {
                isInited = true;
                reInit();
            }
        }

        public void reInit()
        {
            if (isEnabled)
            {
                if (UnityEngine.Advertisements.Advertisement.isSupported)
                {
                    UnityEngine.Advertisements.Advertisement.Initialize(Constants.UNITY_ADS_KEY, testMode);
                    UnityEngine.Advertisements.Advertisement.debugLevel = UnityEngine.Advertisements.Advertisement.DebugLevel.Info;
                } else
                {
                    Debug.Log("Platform not supported");
                }
            }
        }

        public bool isReady()
        {
            // A disabled ad system counts as ready, so callers go straight on to PlayVideoAd,
            // which then rewards without showing anything.
            return !isEnabled || UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo");
        }

        public void PlayVideoAd(string item, Action<string> callback)
        {
            this.item = item;
            this.callback = callback;

            if (isEnabled)
            {
                // If the placement is not ready, nothing is shown and the callback is never
                // called.
                if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
                {
                    // The lambda captures the parameters rather than the fields, so each show
                    // rewards the item passed to that call; skipped or failed results give
                    // nothing.
                    var options = new ShowOptions { resultCallback = result =>
                        {
                            if (result == ShowResult.Finished && callback != null)
                            {
                                callback(item);
                            }
                        }
                    };
 
                    UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
                }
            } else
            {
                callback(item);
            }
        }
    }
}
