// Stands in for Plugin.DeviceOrientation: tracks the host's screen orientation, raises OrientationChanged when it
// changes, and locks the orientation it is told. The host calls NotifyOrientationChange and listens to LockRequested.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations { Undefined, Portrait, Landscape, PortraitFlipped, LandscapeFlipped }

    public class OrientationChangedEventArgs : EventArgs
    {
        public DeviceOrientations Orientation { get; set; }
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations CurrentOrientation { get; }
        event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        void LockOrientation(DeviceOrientations orientation);
        void UnlockOrientation();
    }
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static IDeviceOrientation Current => DeviceOrientationImplementation.Instance;
    }

    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        internal static readonly DeviceOrientationImplementation Instance = new DeviceOrientationImplementation();
        DeviceOrientations? locked;

        /// <summary>Host hook: the host reports its screen orientation here whenever it changes.</summary>
        public static void NotifyOrientationChange(DeviceOrientations orientation)
        {
            if (Instance.locked == null)
                Instance.Set(orientation);
        }

        /// <summary>Host hook: raised with the orientation to hold, or null when the lock is released.</summary>
        public static event Action<DeviceOrientations?> LockRequested;

        public DeviceOrientations CurrentOrientation { get; private set; } = DeviceOrientations.Portrait;

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public void LockOrientation(DeviceOrientations orientation)
        {
            locked = orientation;
            LockRequested?.Invoke(orientation);
            Set(orientation);
        }

        public void UnlockOrientation()
        {
            locked = null;
            LockRequested?.Invoke(null);
        }

        void Set(DeviceOrientations orientation)
        {
            if (orientation == CurrentOrientation)
                return;
            CurrentOrientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs { Orientation = orientation });
        }
    }
}
