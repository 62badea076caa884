using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using TeltaNex.Droid;
using TeltaNex.Interfaces;
using TeltaNex.ViewModel;

[assembly: Xamarin.Forms.Dependency(typeof(OtherSettings))]

namespace TeltaNex.Droid
{
	public class OtherSettings : IOtherSettings
	{

		public OtherSettings()
		{
		}

        /// <summary>
        /// Dimming first saves the current window brightness so undimming can restore it.
        /// </summary>
        public void SetScreenDim(ScreenDim screenDimVal)
        {
			if (screenDimVal == ScreenDim.Dimmed)
            {
                HomeViewModel.ScreenDimmedOriginalValue = MainActivity.Instance.Window.Attributes.ScreenBrightness;
                // Window brightness runs 0 to 1, and a negative value such as -1 means follow the
                // system setting.
                SetScreenDim(App.StaticValues.DimmedBrightness);
            }
            else
            {
                SetScreenDim(HomeViewModel.ScreenDimmedOriginalValue);
            }
        }

        private void SetScreenDim(float value)
        {
			//By default, our app has no value for brigness
			//but we can set a default with value min of =-1 and 
			//max value of =1
			//so we get the WindowManagerLayoutParams of the window
			var attributes = MainActivity.Instance.Window.Attributes;

			//then we set the screen brightness to the value of our use keep 
			//in mind maximum brightness is 1
            attributes.ScreenBrightness = value;

			//Finally we reset the windows attributes 
			//and reference as the created attributes object.
			MainActivity.Instance.Window.Attributes = attributes;
        }
    }
}
