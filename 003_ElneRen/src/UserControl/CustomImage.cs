/*
 * Cached image that answers one tap through two recognizers: one raises Click, vibrating first
 * when the device can, and the other plays a shrink-and-restore animation before running the
 * bindable Command with CommandParameter. Tag, Command and CommandParameter are bindable
 * properties.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Forms;
using static ElneRen.Common.Global;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class CustomImage : CachedImage, MyBaseControl
    {
        public delegate void ClickHandler(object sender, EventArgs e);
        public event ClickHandler Click;

        public static readonly BindableProperty TagProperty = BindableProperty.Create(propertyName: "Tag", returnType: typeof(object), declaringType: typeof(CustomImage), defaultValue: null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(propertyName: "Command", returnType: typeof(ICommand), declaringType: typeof(ImageButton), defaultValue: null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(propertyName: "CommandParameter", returnType: typeof(object), declaringType: typeof(ImageButton), defaultValue: null);

        public CustomImage()
        {
            var LogoTapGestureRecognizer = new TapGestureRecognizer();
            LogoTapGestureRecognizer.Tapped += Btn_Clicked;
            this.GestureRecognizers.Add(LogoTapGestureRecognizer);
            // TransitionCommand is read once here, so this recognizer keeps that single Command
            // instance for the life of the control.
            var commandTapGestureRecognizer = new TapGestureRecognizer() 
            { Command = TransitionCommand };
            this.GestureRecognizers.Add(commandTapGestureRecognizer);

        }
        void Btn_Clicked(object sender, EventArgs e)
        {
            if (Click != null)
            {
                if (VibrationService.CanVibrate)
                {
                    VibrationService.Vibrate();
                }
                Click(sender, e);
            }
        }
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Each read builds a new Command; its animation lasts about 200 ms (50 ms shrink, 100 ms
        /// pause, 50 ms restore), so the bound Command runs well after the Click handlers.
        /// </summary>
        ICommand TransitionCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // this will trigger the touch effect animation, 
                    // shrink (0.8) -> restore (1), then execute the command
                    AnchorX = 0.48;
                    AnchorY = 0.48;

                    await this.ScaleTo(0.8, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.ScaleTo(1, 50, Easing.Linear);

                    // Command and CommandParameter are read after the animation, so values changed
                    // during it are the ones used; with a null Command the tap only animates.
                    if (Command != null) Command.Execute(CommandParameter);
                });
            }
        }
    }
}
