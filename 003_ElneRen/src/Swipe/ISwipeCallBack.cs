/*
 * Callback contract with one method per swipe direction plus a no-swipe case, each receiving the
 * Xamarin.Forms View involved.
 */
using Xamarin.Forms;

namespace ElneRen.Swipe
{
    public interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onTopSwipe(View view);
        void onBottomSwipe(View view);
        void onNothingSwiped(View view);
    }
}
