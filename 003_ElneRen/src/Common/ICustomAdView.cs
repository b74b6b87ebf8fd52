/*
 * Declares what a custom ad view exposes: settable size and unit strings, a click event and a
 * visibility flag.
 */
using System;
using Xamarin.Forms;

namespace ElneRen.Common
{
    public interface ICustomAdView
    {
        string AdUnitSize { get; set; }
        string AdUnitId { get; set; }
        event EventHandler<EventArgs> AdClicked;

        bool SetIsVisible { get; set; }
    }
}
