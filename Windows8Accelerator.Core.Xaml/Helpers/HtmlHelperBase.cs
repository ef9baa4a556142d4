/*
 * Supplies a lazily created shared HTML helper built by AssemblyHelper, plus a static URL
 * resolver; subclasses implement text conversion and image preloading.
 */
using System;
using System.Threading.Tasks;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public abstract class HtmlHelperBase
    {
        private static HtmlHelperBase _Instance = null;
        public static HtmlHelperBase Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Created on first access only; later reads return the same object.
                    _Instance = AssemblyHelper.CreateInstanceOfAccelerator<HtmlHelperBase>();
                }

                return _Instance;
            }
        }

        public static string AdjustUrl(string url, Uri baseUri)
        {
            // A well-formed absolute URL is returned unchanged; anything else is resolved as
            // relative to baseUri.
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return url;
            }

            return new Uri(baseUri, url).OriginalString;
        }

        public abstract string ConvertToText(string html);
        public abstract Task PreLoadHtmlImagesAsync(string html);
    }
}
