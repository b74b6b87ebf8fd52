// Stands in for the platform part of MvvmLight (GalaSoft.MvvmLight.Threading): runs work on the Xamarin.Forms main thread.
using System;
using Xamarin.Forms;

namespace GalaSoft.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }
    }
}
