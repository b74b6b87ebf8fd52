/*
 * Classifies a finished pan gesture on a view as a left, right, up or down swipe, or none, and
 * reports the result to an ISwipeCallBack. The constructor adds a separate PanGestureRecognizer to
 * the view and sends its updates here. Running updates record the total offset, and Completed uses
 * that last offset to pick the direction.
 */
using System;
using Xamarin.Forms;

namespace ElneRen.Swipe
{
    public class SwipeListener : PanGestureRecognizer
    {
        private ISwipeCallBack mISwipeCallback;
        private double translatedX;
        private double translatedY;

        public SwipeListener(View view, ISwipeCallBack iSwipeCallBack)
        {
            mISwipeCallback = iSwipeCallBack;
            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            view.GestureRecognizers.Add(panGesture);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            View view = (View)sender;

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    try
                    {
                        translatedX = e.TotalX;
                        translatedY = e.TotalY;
                    }
                    catch (Exception)
                    {
                    }
                    break;

                case GestureStatus.Completed:
                    // The larger absolute offset picks the axis and its sign picks the direction;
                    // for example TotalX −80 with TotalY 30 is a left swipe. Equal sizes or no
                    // movement reach onNothingSwiped.
                    if (translatedX < 0 && Math.Abs(translatedX) > Math.Abs(translatedY))
                    {
                        mISwipeCallback.onLeftSwipe(view);
                    }
                    else if (translatedX > 0 && translatedX > Math.Abs(translatedY))
                    {
                        mISwipeCallback.onRightSwipe(view);
                    }
                    else if (translatedY < 0 && Math.Abs(translatedY) > Math.Abs(translatedX))
                    {
                        mISwipeCallback.onTopSwipe(view);
                    }
                    else if (translatedY > 0 && translatedY > Math.Abs(translatedX))
                    {
                        mISwipeCallback.onBottomSwipe(view);
                    }
                    else
                    {
                        mISwipeCallback.onNothingSwiped(view);
                    }
                    break;
            }
        }
    }
}
