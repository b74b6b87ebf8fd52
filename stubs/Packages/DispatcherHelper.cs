// Stands in for the platform part of MvvmLight (GalaSoft.MvvmLight.Threading): the namespace that ParseServices names; no code calls into it.
namespace GalaSoft.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
    }
}
