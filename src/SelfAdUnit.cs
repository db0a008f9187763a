/*
 * Serializable record holding an asset name, a URL and a texture string.
 */
using UnityEngine;

[System.Serializable]
    public class SelfAdUnit
    {
        public string assetName;
        public string url;
        public string texutre;
        public SelfAdUnit()
        {

        }
    }
