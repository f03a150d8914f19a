// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: loading, showing and hiding
// a native ad print its unit, size and place.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public readonly int Width, Height;
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string id) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class NativeExpressAdView
    {
        readonly string _text;
        public NativeExpressAdView(string unit, AdSize size, int x, int y) { _text = $"{unit} {size.Width}x{size.Height} at ({x}, {y})"; }
        public void LoadAd(AdRequest request) { Debug.Log("[ads] load native " + _text); }
        public void Show() { Debug.Log("[ads] show native " + _text); }
        public void Hide() { Debug.Log("[ads] hide native " + _text); }
    }
}
